using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// The obesity ("Heart Attack") cutscene; its own GameObject is the cutscene root.
/// </summary>
public class ObesityEnding : MonoBehaviour
{
	public GameObject textBubble;
	public string[] speech;

	public void startAnimation (GameOverController controller)
	{
		controller.gameOverUNJudge.root.SetActive (false);
		controller.gameOverNoMan.root.SetActive (false);
		controller.gameOverVault.root.SetActive (false);
		gameObject.SetActive (true);
		StartCoroutine (play (controller));
	}

	// Each line waits up to 4 real-time seconds or a tap, as in the other endings.
	private IEnumerator play (GameOverController controller)
	{
		textBubble.SetActive (false);
		yield return new WaitForSeconds (1f);

		textBubble.SetActive (true);
		foreach (string item in speech) {
			MusicSoundController.playSound (controller.soundLibrary.talk);
			textBubble.GetComponentInChildren<Text> ().text = item;

			float timer = Time.realtimeSinceStartup;
			while (Time.realtimeSinceStartup - timer < 4f && !Input.GetMouseButtonDown (0)) {
				yield return null;
			}
			yield return null;
		}

		textBubble.SetActive (false);
		controller.showResult ();
	}
}

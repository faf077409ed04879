using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Speech bubble between the two top-panel balls. Its tail points at the player's ball (right) or
/// at the partner (left); it hides itself once the given seconds have passed.
/// </summary>
public class UpperPanelTextBubble : MonoBehaviour {
	public Text text;
	public GameObject leftTail;
	public GameObject rightTail;
	float hideTime;

	/// <summary>
	/// A negative duration keeps the text until the next showText.
	/// </summary>
	public void showText(string message, bool isPlayer = false, float seconds = 4f) {
		text.text = message;
		leftTail.SetActive(!isPlayer);
		rightTail.SetActive(isPlayer);
		hideTime = seconds < 0 ? float.MaxValue : Time.time + seconds;
		gameObject.SetActive(true);
	}

	public bool isShowingText() {
		return gameObject.activeSelf;
	}

	void Update() {
		if (Time.time >= hideTime) {
			gameObject.SetActive(false);
		}
	}
}

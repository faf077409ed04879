using UnityEngine;

/// <summary>
/// Pause overlay: time stands still while it is active. GameController shows it with a banner ad.
/// </summary>
public class PausePanel : MonoBehaviour {

	void OnEnable() {
		Time.timeScale = 0f;
	}

	void OnDisable() {
		Time.timeScale = 1f;
	}

	public void onExitTap() {
		AdManager.clearAdRequest();
		gameObject.SetActive(false);
	}
}

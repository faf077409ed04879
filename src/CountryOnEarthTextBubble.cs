using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One spoken line on the game screen (a copy per line): it follows the speaking ball on screen, or
/// shows the speaker's icon where it was placed, and removes itself after duration.
/// </summary>
public class CountryOnEarthTextBubble : MonoBehaviour {
	public Text text;
	public RawImage icon;
	public float duration = 3f;
	Transform target;

	public void speak(CountryBall ball, string message) {
		target = ball.transform;
		icon.gameObject.SetActive(false);
		show(message);
	}

	public void speak(Texture texture, string message) {
		icon.texture = texture;
		icon.gameObject.SetActive(true);
		show(message);
	}

	void show(string message) {
		text.text = message;
		gameObject.SetActive(true);
		LateUpdate();
		Destroy(gameObject, duration);
	}

	void LateUpdate() {
		if (target) {
			transform.position = Camera.main.WorldToScreenPoint(target.position);
		}
	}
}

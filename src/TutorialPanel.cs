using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Instruction comic of a crisis type, paged with onNextTap; the game stands still while it shows.
/// </summary>
public class TutorialPanel : MonoBehaviour {

	[System.Serializable]
	public class Data {
		public string title;
		public Sprite[] images = new Sprite[0];
	}

	public Text title;
	public Image image;
	Data data;
	int currentImage;

	public void show(Data data) {
		if (data == null) {
			return;
		}
		this.data = data;
		currentImage = 0;
		gameObject.SetActive(true);
		updateDisplay();
	}

	/// <summary>
	/// Past the last image the panel closes.
	/// </summary>
	public void onNextTap() {
		currentImage++;
		if (currentImage < data.images.Length) {
			updateDisplay();
		} else {
			gameObject.SetActive(false);
		}
	}

	void updateDisplay() {
		title.text = data.title;
		image.sprite = data.images.Length > 0 ? data.images[currentImage] : null;
	}

	void OnEnable() {
		Time.timeScale = 0f;
	}

	void OnDisable() {
		Time.timeScale = 1f;
	}
}

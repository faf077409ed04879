/*
 * Keeps a UI Text filled by LocalisationManager. On enable or inspector change it falls back to
 * the Text on its own GameObject, registers, and asks the manager to set the text; it unregisters
 * on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalisedText : MonoBehaviour {
	public Text text;
	public string textKey = string.Empty;
	
	protected void OnEnable() {
		refresh();
	}

	protected void OnValidate() {
		refresh();
	}

	protected virtual void refresh() {
		if(text == null)
			text = GetComponent<Text>();

		LocalisationManager.Instance.RegisterText(this);
		LocalisationManager.Instance.SetText(this);
	}

	protected void OnDestroy() {
		LocalisationManager.Instance.UnregisterText(this);
	}
}

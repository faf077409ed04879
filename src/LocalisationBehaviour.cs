/*
 * Sets LocalisationManager's language to Language. This happens on load, unless editorOnly skips
 * it in play mode, and on each inspector change outside play mode.
 */
using UnityEngine;

public class LocalisationBehaviour : MonoBehaviour {
	public bool editorOnly = false;

	public string Language = "en";

	void Awake() {
		if(!editorOnly || !Application.isPlaying)
			LocalisationManager.Instance.SwitchLanguage(Language);
	}

	void OnValidate() {
		if(!Application.isPlaying)
			LocalisationManager.Instance.SwitchLanguage(Language);
	}
}

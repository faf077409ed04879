using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Texts by key for the current language, from Resources/localisation/&lt;language&gt; ("key=text"
/// lines, "\n" for a line break). Registered texts and elements follow a language switch. Works in
/// the editor too, so it is a plain object.
/// </summary>
public class LocalisationManager {
	static LocalisationManager instance;

	public static LocalisationManager Instance {
		get {
			if (instance == null) {
				instance = new LocalisationManager();
			}
			return instance;
		}
	}

	string language = "en";
	Dictionary<string, string> table;
	List<LocalisedText> texts = new List<LocalisedText>();
	List<LocalisedElement> elements = new List<LocalisedElement>();

	public void RegisterText(LocalisedText text) {
		if (!texts.Contains(text)) {
			texts.Add(text);
		}
	}

	public void UnregisterText(LocalisedText text) {
		texts.Remove(text);
	}

	public void RegisterElement(LocalisedElement element) {
		if (!elements.Contains(element)) {
			elements.Add(element);
		}
	}

	public void UnregisterElement(LocalisedElement element) {
		elements.Remove(element);
	}

	/// <summary>
	/// An unknown key leaves the text as it is.
	/// </summary>
	public void SetText(LocalisedText text) {
		if (table == null) {
			load();
		}
		string value;
		if (text.text != null && table.TryGetValue(text.textKey, out value)) {
			text.text.text = value;
		}
	}

	public void SwitchLanguage(string language) {
		this.language = language;
		load();
		foreach (var text in texts) {
			SetText(text);
		}
		foreach (var element in elements) {
			element.update();
		}
	}

	void load() {
		table = new Dictionary<string, string>();
		TextAsset asset = Resources.Load<TextAsset>("localisation/" + language);
		if (asset == null) {
			return;
		}
		foreach (string line in asset.text.Split('\n')) {
			int i = line.IndexOf('=');
			if (i > 0) {
				table[line.Substring(0, i).Trim()] = line.Substring(i + 1).Trim().Replace("\\n", "\n");
			}
		}
	}
}

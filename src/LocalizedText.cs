using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the localized value of its key on the Text beside it, optionally followed by a plain text,
/// and shows it again whenever the language changes.
/// </summary>
public class LocalizedText : MonoBehaviour {

	// the localization key whose value this Text shows
	public string key;

	string suffix = string.Empty;
	// false until there is something to show: a Text without a key keeps its own text
	bool keySet;
	Text label;

	void Start () {
		// Fields set after the component woke (as a scene does) are shown here.
		Refresh ();
	}

	void OnEnable () {
		LocalizationManager.OnLanguageChanged += Refresh;
		Refresh ();
	}

	void OnDisable () {
		LocalizationManager.OnLanguageChanged -= Refresh;
	}

	/// <summary>
	/// Shows the value of _key followed by _text; an empty _key shows _text alone.
	/// </summary>
	public void ChangeKey (string _key, string _text) {
		key = _key;
		suffix = _text ?? string.Empty;
		keySet = true;
		Refresh ();
	}

	void Refresh () {
		if (label == null) label = GetComponent<Text> ();
		if (label == null) return;
		bool hasKey = !string.IsNullOrEmpty (key);
		if (!hasKey && !keySet) return;
		string value = string.Empty;
		if (hasKey)
			value = LocalizationManager.instance != null ? LocalizationManager.instance.GetLocalizedValue (key) : key;
		label.text = value + suffix;
	}
}

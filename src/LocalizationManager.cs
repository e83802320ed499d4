using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the text table of the current language and lives across scenes. The first instance is
/// kept (static instance, DontDestroyOnLoad) and any later copy destroys its object.
/// Tables are Resources/Localization/&lt;lang&gt; text assets: one "key=value" a line, split at the
/// first '=', where the two characters \n in a value stand for a newline; empty lines are skipped.
/// </summary>
public class LocalizationManager : MonoBehaviour {

	public static LocalizationManager instance;

	/// <summary>
	/// The current language: "ru" or "en". PlayerController saves it with the profile.
	/// </summary>
	public static string Localization = "en";

	/// <summary>
	/// Raised each time a table is loaded through LoadLocalizedText.
	/// </summary>
	public static event Action OnLanguageChanged;

	Dictionary<string, string> localizedText;
	string loadedLanguage;
	HashSet<string> reportedMissing = new HashSet<string>();

	void Awake () {
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad (gameObject);
			LoadLocalizedText ();
		} else if (instance != this) {
			Destroy (gameObject);
		}
	}

	void OnDestroy () {
		if (instance == this) instance = null;
	}

	/// <summary>
	/// Loads the table of the current language and tells every listener that the texts changed.
	/// </summary>
	public void LoadLocalizedText () {
		ReadTable ();
		if (OnLanguageChanged != null) OnLanguageChanged ();
	}

	/// <summary>
	/// The value of key in the current language; a missing key is logged and returned as it is.
	/// </summary>
	public string GetLocalizedValue (string key) {
		if (key == null) return string.Empty;
		// Loaded lazily, so the manager answers even before its own Awake has run.
		if (localizedText == null || loadedLanguage != Localization) ReadTable ();
		string value;
		if (localizedText.TryGetValue (key, out value)) return value;
		if (reportedMissing.Add (Localization + ":" + key))
			Debug.LogWarning ("Localization: no key \"" + key + "\" in \"" + Localization + "\"");
		return key;
	}

	void ReadTable () {
		Dictionary<string, string> table = new Dictionary<string, string> ();
		string language = Localization;
		TextAsset asset = Resources.Load<TextAsset> ("Localization/" + language);
		if (asset == null) {
			Debug.LogError ("Localization: table \"Localization/" + language + "\" not found");
		} else {
			string text = asset.text ?? string.Empty;
			if (text.Length > 0 && text[0] == '\uFEFF') text = text.Substring (1);
			string[] lines = text.Split ('\n');
			for (int i = 0; i < lines.Length; i++) {
				string line = lines[i].TrimEnd ('\r');
				if (line.Trim ().Length == 0) continue;
				int split = line.IndexOf ('=');
				if (split <= 0) {
					Debug.LogWarning ("Localization: line " + (i + 1) + " of \"" + language + "\" is not key=value");
					continue;
				}
				string key = line.Substring (0, split).Trim ();
				string value = line.Substring (split + 1).Replace ("\\n", "\n");
				table[key] = value;
			}
		}
		localizedText = table;
		loadedLanguage = language;
	}
}

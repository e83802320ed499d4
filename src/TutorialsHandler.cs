using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Shows each tutorial once, in the main menu, when the game has made it ready. Which tutorials are
/// ready and which were shown is kept in PlayerPrefs ("tutorial_state_&lt;name&gt;": 1 ready, 2
/// shown), so a shown one never comes back after the game is started again; a new profile (its
/// "welcome" made ready) starts them all over. One is shown at a time, as an info panel with the
/// localized text "tutorial_&lt;name&gt;".
/// </summary>
public class TutorialsHandler : MonoBehaviour {

	const string prefsPrefix = "tutorial_state_";
	const int stateReady = 1;
	const int stateShown = 2;

	/// <summary>
	/// The known tutorials, in the order they are shown when several are ready.
	/// </summary>
	static readonly string[] tutorialNames = { "welcome", "polygon", "dailycs", "upgrades" };

	// State lives in initializers: PlayerController calls LoadTutorials before this Awake may run.
	List<string> order = new List<string> (tutorialNames);
	Dictionary<string, int> states = new Dictionary<string, int> ();
	bool loaded;
	ConfirmationPanelScript openPanel;

	void Update () {
		// Waits for the open tutorial panel to close, then shows the next ready one.
		if (openPanel == null && HasReady ()) Check ();
	}

	/// <summary>
	/// Reads from PlayerPrefs which tutorials are ready and which were shown.
	/// </summary>
	public void LoadTutorials () {
		states.Clear ();
		for (int i = 0; i < order.Count; i++)
			states[order[i]] = PlayerPrefs.GetInt (prefsPrefix + order[i], 0);
		loaded = true;
	}

	/// <summary>
	/// Marks the tutorial ready to be shown (unless it was shown already) and tries to show it.
	/// "welcome" comes with a new profile, so it first clears which tutorials were shown.
	/// </summary>
	public void TutorialReady (string _name) {
		if (string.IsNullOrEmpty (_name)) return;
		if (!loaded) LoadTutorials ();
		if (!order.Contains (_name)) {
			order.Add (_name);
			states[_name] = PlayerPrefs.GetInt (prefsPrefix + _name, 0);
		}
		if (_name == "welcome") foreach (string tutorial in order) SetState (tutorial, 0);
		if (states[_name] == 0) {
			SetState (_name, stateReady);
		}
		Check ();
	}

	/// <summary>
	/// Shows the next ready tutorial if the main menu is up and no tutorial panel is open;
	/// otherwise does nothing (in a battle it waits for the Bridge).
	/// </summary>
	public void Check () {
		if (!loaded) LoadTutorials ();
		if (openPanel != null) return;
		if (SceneManager.GetActiveScene ().name != "Bridge") return;
		if (MainMenuController.Instance == null || LocalizationManager.instance == null) return;
		string next = NextReady ();
		if (next == null) return;

		openPanel = MainMenuController.Instance.CallConfirmationWindow ();
		openPanel.infoInit (LocalizationManager.instance.GetLocalizedValue ("tutorial_" + next), -1);
		SetState (next, stateShown);
		SoundControl.Instance.PlayUISounds (SoundsType.TutorInfo);
	}

	bool HasReady () {
		return loaded && NextReady () != null;
	}

	string NextReady () {
		for (int i = 0; i < order.Count; i++) {
			int state;
			if (states.TryGetValue (order[i], out state) && state == stateReady) return order[i];
		}
		return null;
	}

	void SetState (string _name, int _state) {
		states[_name] = _state;
		PlayerPrefs.SetInt (prefsPrefix + _name, _state);
		PlayerPrefs.Save ();
	}
}

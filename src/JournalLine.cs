/*
 * Shows one JournalInfo.info entry in a UI Text. The entry's body is a localization key, and its
 * args, when present, fill the localized template. Achievement and rank entries turn their first
 * argument into a display name before it is inserted.
 */
using UnityEngine;
using UnityEngine.UI;

public class JournalLine : MonoBehaviour {

	public Text textToDisplay;

	void Start () {
	
	}
	
	void Update () {
	
	}

	/// <summary>
	/// Inits text for log. Input [0] - localisation name. [1] - args for following insertions.
	/// </summary>
	public void Init(JournalInfo.info entry) {
		// With no args, the localized text is shown unformatted.
		if (entry.args == null) {
			textToDisplay.text = LocalizationManager.instance.GetLocalizedValue (entry.body);
		} else {
			switch (entry.body) {
			case "JournalNewAchieve":
				// An achievement id in args[0] is looked up under the key "ach_name_" plus that
				// id.
				textToDisplay.text = string.Format (LocalizationManager.instance.GetLocalizedValue (entry.body), LocalizationManager.instance.GetLocalizedValue ("ach_name_" + entry.args [0]));
				break;
			case "JournalNewRank":
				textToDisplay.text = string.Format (LocalizationManager.instance.GetLocalizedValue (entry.body), PlayerController.Instance.ReturnRankName(entry.args[0]));
				break;
			default:
				// The whole args array is passed as the format arguments, so args[0] fills {0} and
				// args[1] fills {1}.
				textToDisplay.text = string.Format (LocalizationManager.instance.GetLocalizedValue (entry.body), entry.args);
				break;
			}
		}
	}

}

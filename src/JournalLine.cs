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
	public void Init(JournalInfo.info text) {
		// Entries without args show the localized key as is.
		if (text.args == null) {
			textToDisplay.text = LocalizationManager.instance.GetLocalizedValue (text.body);
		} else {
			switch (text.body) {
			// These keys localize their first argument before insertion; other keys pass args
			// straight to Format, whose placeholders must match the array length.
			case "JournalNewAchieve":
				textToDisplay.text = string.Format (LocalizationManager.instance.GetLocalizedValue (text.body), LocalizationManager.instance.GetLocalizedValue ("ach_name_" + text.args [0]));
				break;
			case "JournalNewRank":
				textToDisplay.text = string.Format (LocalizationManager.instance.GetLocalizedValue (text.body), PlayerController.Instance.ReturnRankName(text.args[0]));
				break;
			default:
				textToDisplay.text = string.Format (LocalizationManager.instance.GetLocalizedValue (text.body), text.args);
				break;
			}
		}
	}

}

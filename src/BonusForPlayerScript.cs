/*
 * Offers a one-time balance reward for visiting a store page. On each physics step, while the
 * player's current level is 4 and a linked object is active, it fills localized texts and shows
 * the offer button. Both accept and decline disable this component, which stops that check.
 */
using UnityEngine;
using UnityEngine.UI;

public class BonusForPlayerScript : MonoBehaviour 
{
	public GameObject commercialButton;
	public GameObject ifThisTrue;
	public Text acceptText,rejectText,lookGameOnPlayStore;
	public Button btnAccept, btnDecline;
	public static string bundleIdentifier = "com.examplestudio.Invasion";
	bool isCheckForOnce;
	void Start () 
	{
		btnAccept.onClick.AddListener(referenceOnPlayStore);
		btnDecline.onClick.AddListener(referenceOnPlayStoreDecline);
	}

	void FixedUpdate() 
	{
		referenceActive();
	}

	void referenceActive()
	{
		if(PlayerController.Instance.CurrentLevel == 4 && ifThisTrue.activeSelf == true)
		{
			lookGameOnPlayStore.text = LocalizationManager.instance.GetLocalizedValue("lookPlayStoreAfter5lvl");
			acceptText.text = LocalizationManager.instance.GetLocalizedValue("accept");
			rejectText.text = LocalizationManager.instance.GetLocalizedValue("decline");
			commercialButton.SetActive(true);
		}
	}
	
    void referenceOnPlayStore()
    {
		// The reward is given only while the stars at index 4 are zero or less. The flag limits it
		// to a single grant.
		bool testRez = PlayerController.Instance.localPlayer.levelEndStars[4] <= 0 ? true : false;

		if(!isCheckForOnce && testRez)
		{
			isCheckForOnce = true;
			PlayerController.Instance.localPlayer.Balance += 1000;
			try
			{
			// If opening the market link throws, the web store address is opened instead.
			Application.OpenURL ("market://details?id=" + bundleIdentifier );
			}
			catch
			{
				Application.OpenURL ("https://play.google.com/store/apps/details?id="+bundleIdentifier);
			}
		}
		gameObject.GetComponent<BonusForPlayerScript>().enabled = false;
    }

	void referenceOnPlayStoreDecline()
	{
		gameObject.GetComponent<BonusForPlayerScript>().enabled = false;
	}
}

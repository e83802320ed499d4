/*
 * Runs a single modal confirmation or information panel. One of the Init methods sets the message,
 * the button layout and an integer confirmation type, and stores what that action needs: a menu or
 * constructor script, the level, the product id or the next window. When a button calls
 * PressedAcceptButton, the stored type picks the action to run. Both buttons then destroy the
 * panel and set Time.timeScale back to 1. Start raises the root canvas sorting order, and
 * OnDestroy lowers it again.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfirmationPanelScript : MonoBehaviour {
	public Text confirmationText;
	public GameObject acceptButton;
	public GameObject declineButton;
	public Text acceptText, rejectText;
	MainMenuController menuScript;
	SmokConstructor constructorScript;
	/// <summary>
	/// Selects the action run on accept: -3 wear exit, -2 quit, -1 plain info, 0 turret, 1 battle,
	/// 2 wear purchase, 3 restart, 99 store purchase; any other value only closes the panel.
	/// </summary>
	int typeOfConfirmation;
	int levelToFight;
	public Toggle ShowAd;
	/// <summary>
	/// Set only by BattleStartInit; a battle starts on accept only when this is true.
	/// </summary>
	bool battleAllowed;
	PurchaseManager PM;
	string productID;
	Canvas canvas;
	/// <summary>
	/// Window opened after the cart is discarded; set by WearExitConfirmation.
	/// </summary>
	int nextWindow;

	/// <summary>
	/// Captions are localized here, before any Init runs, so infoInit and BattleStartInit can still
	/// replace the accept caption. The ad toggle starts hidden; only BattleStartInit shows it.
	/// </summary>
	void Awake () {
		PM = PurchaseManager.Instance;
		acceptText.text = LocalizationManager.instance.GetLocalizedValue ("accept");
		rejectText.text = LocalizationManager.instance.GetLocalizedValue ("decline");
		ShowAd.gameObject.SetActive (false);
	}

	void Start () {
		canvas = transform.root.GetComponent<Canvas> ();
		// Keeps this canvas drawn above canvases with lower orders until OnDestroy sets it back to
		// 0.
		canvas.sortingOrder = 1000;
	}

	void Update () {
		// Escape closes the panel without running the action and without resetting Time.timeScale.
		if(Input.GetKeyDown(KeyCode.Escape)){ Destroy(this.gameObject);}
	}

	/// <summary>
	/// Wired to both buttons: true runs the action for the stored type, false only closes the
	/// panel.
	/// </summary>
	public void PressedAcceptButton(bool _accept){
		Debug.Log ("Pressed " + _accept);
		if (_accept) {
			switch (typeOfConfirmation) {
			case -3:
				SmokConstructor.Instance.discardCartWear ();
				MainMenuController.Instance.ReleasedFrameButton (nextWindow);
				break;
			case -2:
				Application.Quit ();
				break;
			// Information panels end up here by default, so OK only closes them.
			case -1:
				break;
			case 0:
				menuScript.PlayerPressedTurretPurchaise ();
				break;
			case 1:
				// False for level 666 below rank 15, so that panel's OK only closes it.
				if (battleAllowed) {
					DBLevel.currentLevelID = levelToFight;
					PlayerController.Instance.State = GameState.Battle;
					PlayerController.Instance.CurrentLevel = levelToFight;
					// Reads the background from the SystemSelector on the menu object passed to
					// BattleStartInit.
					PlayerController.Instance.gameBackground = menuScript.GetComponent<SystemSelector> ().getBackground (levelToFight);
					MainMenuController.Instance.DestroyIt ();
					MainMenuController.Instance.LevelLoadPreloadImage.SetActive (true);
					// Passes the ad toggle choice to the next scene through a static field.
					GameController.ShowMeAds = ShowAd.isOn;
					ResourceManager.Instance.LoadScene ("StartGame");
				}
				break;
			case 2:
				constructorScript.PlayerBoughtWear ();
				break;
			case 3:
				PlayerController.Instance.ReceivedGameRestart ();
				break;
			case 99:
				SoundControl.Instance.PlayUISounds (SoundsType.ShopBuy);
				PM.BuyProductID (productID);
				break;
			}
		}
		Destroy(this.gameObject);
		Time.timeScale = 1;
	}

	/// <summary>
	/// Turret buy confirmation initiation window.
	/// </summary>
	public void TurretUpInit(string _text, bool _possibleBuy = false, MainMenuController _script = null){
		typeOfConfirmation = 0;
		menuScript = _script;
		acceptButton.SetActive (_possibleBuy);
		confirmationText.text = _text;
		ShowAd.gameObject.SetActive (false);
	}

	/// <summary>
	/// Battle menu selection confirmation init and last level check up.
	/// </summary>
	public void BattleStartInit(MainMenuController mmc, int _levelToFight = -1){
		menuScript = mmc;
		typeOfConfirmation = 1;
		levelToFight = _levelToFight;
		var P = PlayerController.Instance.localPlayer;
		// The default level -1 keeps the ad toggle hidden; it appears only for a level of 0 or
		// more once AdManager is initialised.
		if (levelToFight >= 0 && AdManager.initialised) {
			ShowAd.gameObject.SetActive (true);
			battleAllowed = true;
		} 
		// Every level except 666 passes; 666 passes only from rank 15. For example, level 666 at
		// rank 14 takes the else branch.
		if ((levelToFight != 666) || (levelToFight == 666 && P.rank >= 15)) {
			// обычный бой, 666 с рангом ранг 15
			confirmationText.text = LocalizationManager.instance.GetLocalizedValue ("ConfirmBattle");
			battleAllowed = true;
		}
		else if (levelToFight == 666 && P.rank < 15) {
			//можно только с рангом 15
			confirmationText.text = LocalizationManager.instance.GetLocalizedValue ("survive15");
			acceptText.text = "OK";
			declineButton.SetActive (false);
			ShowAd.gameObject.SetActive (false);
			battleAllowed = false;
		}
	}

	public void WearExitConfirmation(int toWindow){
		nextWindow = toWindow;
		confirmationText.text = LocalizationManager.instance.GetLocalizedValue ("lWearCardNotify");
		typeOfConfirmation = -3;
		ShowAd.gameObject.SetActive (false);
	}

	/// <summary>
	/// Wear Purchaise confirm initiation.
	/// </summary>
	public void WearPurchaiseInit(int buySumm, SmokConstructor _constructorScript){
		typeOfConfirmation = 2;
		constructorScript = _constructorScript;
		int PlayerBalance = PlayerController.Instance.localPlayer.Balance;
		// Example: balance 100 and price 150 give needMore 50, so the info panel is shown instead.
		if (PlayerBalance >= buySumm) {
			confirmationText.text = string.Format (LocalizationManager.instance.GetLocalizedValue ("ConfirmClothBuy"), string.Empty, buySumm);
		} else {
			int needMore = buySumm - PlayerBalance;
			// infoInit resets the type to -1, replacing the 2 set above, so OK buys nothing.
			infoInit (string.Format (LocalizationManager.instance.GetLocalizedValue ("RejectClothBuy"), " ", needMore));
		}
		ShowAd.gameObject.SetActive (false);
	}

	/// <summary>
	/// Game restart initiation.
	/// </summary>
	public void RestartInit(){
		typeOfConfirmation = 3;
		confirmationText.text = LocalizationManager.instance.GetLocalizedValue ("RESET_text");
		ShowAd.gameObject.SetActive (false);
	}
	/// <summary>
	/// Shoping the run specified product id.
	/// </summary>
	public void ShopInit(string id){
		productID = id;
		// The localized template gets the product name as {0} and the cost as {1}.
		confirmationText.text = string.Format (LocalizationManager.instance.GetLocalizedValue("ConfirmRealBuy"), PM.getProductName(id), PM.getProductCost(id));
		typeOfConfirmation = 99;
		ShowAd.gameObject.SetActive (false);
	}

	/// <summary>
	/// Informtation panel call.
	/// </summary>
	public void infoInit(string text, int panelCode = -1){
		// Builds a panel with one button; panelCode sets what OK does, and the default -1 only
		// closes it.
		confirmationText.text = text;
		declineButton.SetActive (false);
		acceptText.text = LocalizationManager.instance.GetLocalizedValue ("OK");
		typeOfConfirmation = panelCode;
		ShowAd.gameObject.SetActive (false);
	}

	/// <summary>
	/// Plays the same click sound for either button.
	/// </summary>
	public void PlaySoundAccept(bool accept){
		if (SoundControl.Instance != null) {
			SoundControl.Instance.PlayUISounds (SoundsType.BaseClick);
		}
	}

	public void InitQuit(){
		typeOfConfirmation = -2;
		confirmationText.text = LocalizationManager.instance.GetLocalizedValue ("quitConfirm");
		ShowAd.gameObject.SetActive (false);
	}

	void OnDestroy () {
		canvas.sortingOrder = 0;
	}

}

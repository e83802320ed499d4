/*
 * Drives the character dress-up screen. It takes the item list from PlayerController, shows worn
 * items in per-type slot images and fills a scrollable showcase with one ClothesButton per item of
 * the chosen category. Clicks come back through PressedSomeWear, which toggles an item, updates
 * PlayerController's worn list and cart total, and refreshes every showcase button. Init and
 * discardCartWear rebuild the outfit the same way: clear all slots, put on standard items, then
 * replay the saved worn IDs. Buying charges the balance before marking items bought and saving.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SmokConstructor : MonoBehaviour
{
	#region Singleton

	/// <summary>
	/// Set in Awake, so the last instance to wake is the one reachable here.
	/// </summary>
	public static SmokConstructor Instance;

	public void Awake()
	{
		Instance = this;
	}

	#endregion

	private PlayerController playerControllerScript;

	/// <summary>
	/// Resolved lazily from PlayerController.Instance on first access and cached.
	/// </summary>
	public PlayerController PlayerControllerScript
	{
		get
		{
			if(playerControllerScript == null)
			{
				playerControllerScript = PlayerController.Instance;
			}
			return playerControllerScript;
		}
	}

	private List<BaseWear> allWears = new List<BaseWear>();

	public GameObject wearButtonPrefab;

	[SerializeField]
	private BaseWear nullWear;

	public GameObject showcasePanel;
	public Scrollbar showcaseScrollBar;
	private int currentShowWindow;

	public GameObject summLabelVar;

	/// <summary>
	/// Bodypart button ovals switch between fully transparent (alpha 0) and opaque white to mark
	/// the selected category.
	/// </summary>
	private UnityEngine.Color disabledColor = new Color (1f, 1f, 1f, 0f);
	private UnityEngine.Color pressedColor = new Color(1f,1f,1f,1f);


	public GameObject[] wearParts;
	//1 – отдельный слот для головного убора;
	//2 – отдельный слот для основной одежды (свитер, шипы, банка и т.п.);
	//3 – отдельный слот для ботинок;
	//4 – отдельный слот для формы тела;
	//5 - отдельный слот для формы головы;
	//6 - отдельный слот для цвета век;
	//7 - отдельный слот для формы глаз;
	//8 - отдельный слот для формы пасти;
	//9 - отдельный слот для аксессуаров;

	public bool Init()
	{
		Debug.Log("Initialization 2");
		GetListOfWear();
		// Clears slots 0 to 10, matching the slot numbers PressedSomeWear assigns, so wearParts
		// needs at least 11 entries.
		for (int i = 0; i < 11; i++)
		{
			wearParts[i].GetComponent<SmokeWear>().ReceivedNewWear(null,false);
		}

		// The saved list is copied before clearing because PressedSomeWear edits WearedClothes
		// while replaying it.
		var temporaryWeaeredClothes = new List<int>(PlayerControllerScript.WearedClothes);
		PlayerControllerScript.WearedClothes.Clear();
		// Standard items go on first; replayed saved items of the same type then replace them
		// through RemoveSameTypeClothes.
		WearStandardClothes();
		for (int i = 0; i < temporaryWeaeredClothes.Count; i++)
		{
			PressedSomeWear(temporaryWeaeredClothes[i]);
		}

		MakeShowcase(1);

		discardCartWear();

		return true;
	}

	public GameObject[] bodyPartButtons;
	public GameObject leftArrow;
	public GameObject rightArrow;

	private void Update()
	{
	}

	private void GetListOfWear()
	{
		allWears = PlayerController.Instance.AllWears;
    }
	
	private void WearStandardClothes()
	{
		for(int i = 0; i < allWears.Count; i++)
		{
			if(allWears[i].standard)
			{
				PressedSomeWear(allWears[i].wearID);
			}
		}
	}
	public void MakeShowcase(int bodyPartButtonID) //case wearType
	{
		currentShowWindow = bodyPartButtonID;
		ChangeBodyPartButtonView(bodyPartButtonID);

		Debug.Log(bodyPartButtonID);


		// Button index n selects flag value 2^n; for example, button 1 gives WearType value 2,
		// button 3 gives 8.
		WearType currentWearType = (WearType) (int) Mathf.Pow (2f, bodyPartButtonID);

		Debug.Log(currentWearType);

		if(showcasePanel.transform.childCount > 0)
		foreach (Transform child in showcasePanel.transform)
		{
			// Destroy is deferred to the end of the frame, so old buttons stay in the hierarchy
			// until then.
			GameObject.Destroy(child.gameObject);
		}
		
		List<BaseWear> filteredByTypeList = new List<BaseWear>();

		foreach (BaseWear wear in allWears)
		{
			// Tested as a bit flag, so an item whose type combines several flags appears in each
			// matching category.
			if( (wear.typeOfWear & currentWearType) != 0)
			{
				filteredByTypeList.Add(wear);
			}
		}

		if(filteredByTypeList.Count>0)
		{
			// Buttons are laid out in ascending wearID order.
			filteredByTypeList = filteredByTypeList.OrderBy(x => x.wearID).ToList();

			for (int j = 0; j < filteredByTypeList.Count; j++)
			{
					GameObject newButtonforMenu = Instantiate(wearButtonPrefab);
					newButtonforMenu.transform.SetParent(showcasePanel.transform, false);
					newButtonforMenu.transform.SetAsLastSibling();
					if (newButtonforMenu.GetComponent<ClothesButton>() != null)
					{
						newButtonforMenu.GetComponent<ClothesButton>().Init(this, filteredByTypeList[j]);
					} else {
						Debug.Log("Mistake");
					}	
			}
		}
	}

	private void ChangeBodyPartButtonView(int _activeButt)
	{
		for(int i = 0; i < bodyPartButtons.Length; i++)
		{
			Image _ovalImage = bodyPartButtons[i].transform.Find("oval").GetComponent<Image>();
			// Highlights the button whose array index equals the category number passed to
			// MakeShowcase.
			if(_activeButt == i)
			{
				_ovalImage.color = pressedColor;
			} else {
				_ovalImage.color = disabledColor;
			}
		}
	}

	/// <summary>
	/// Linear search by ID; returns null when no item matches.
	/// </summary>
	private BaseWear ReturnWearByID(int _ID)
	{
		for(int i = 0; i < allWears.Count; i++)
		{
			if(allWears[i].wearID == _ID)
			{
				return allWears[i];
			}
		}

		return null;
	}

	public void PressedSomeWear(int pressedWearID)
	{
		bool shouldStay = false;

		BaseWear clothesToWear = ReturnWearByID(pressedWearID);
		Debug.Log("Wearing " + clothesToWear.name);
		Debug.Log("Wearing type " + clothesToWear.typeOfWear);
		int wearSlotNumber = -1;

		// Matches exact type values only; a combined-flag type hits the default case and the press
		// is ignored.
		switch (clothesToWear.typeOfWear) {
			case WearType.Hat:
				wearSlotNumber = 0;
				break;
			case WearType.Torso:
				wearSlotNumber = 1;
				break;
			case WearType.Boots:
				wearSlotNumber = 2;
				break;
			case WearType.Body:
				wearSlotNumber = 3;
				shouldStay = true;
				break;
			case WearType.Ear:
				wearSlotNumber = 4;
				shouldStay = true;
				break;
			case WearType.Horn:
				wearSlotNumber = 5;
				shouldStay = true;
				break;
			case WearType.Eyelids:
				wearSlotNumber = 6;
				shouldStay = true;
				break;
			case WearType.Eyes:
				wearSlotNumber = 7;
				shouldStay = true;
				break;
			case WearType.Mouth:
				wearSlotNumber = 8;
				shouldStay = true;
				break;
			case WearType.Accessories:
				wearSlotNumber = 9;
				break;
			case WearType.Neck:
				wearSlotNumber = 10;
				break;
			default:
			Debug.Log("Mistake");
			return;
		}

		// A press toggles the item. Mandatory types (body, ear, horn, eyelids, eyes, mouth) stay
		// on when pressed again, while others are taken off and their slot hidden.
		if (PlayerControllerScript.IsItWeared(pressedWearID)) {
			if (shouldStay) {
				Debug.Log("Невозможно снять обязательный элемент");
			} else {
				PlayerControllerScript.PlayerWearedSomeColthes(pressedWearID, false);
				wearParts [wearSlotNumber].GetComponent<SmokeWear> ().ReceivedNewWear (clothesToWear, false); 
			}
		} else {
			Debug.Log(wearSlotNumber);
			wearParts[wearSlotNumber].GetComponent<SmokeWear>().ReceivedNewWear(clothesToWear);

			// Runs before the new item is marked worn, so it drops only earlier items of the same
			// type.
			RemoveSameTypeClothes(clothesToWear);

			playerControllerScript.PlayerWearedSomeColthes(pressedWearID, true);
		}

		// Every showcase button re-reads worn and owned state, since one press can change several
		// of them.
		foreach (Transform child in showcasePanel.transform)
		{
			ClothesButton childButton = child.GetComponent<ClothesButton>();
			childButton.Refresh();
		}			

		summLabelVar.GetComponent<Text>().text = string.Empty + PlayerControllerScript.getWearCartSumm();		
	}

	public void PlayerBoughtWear()
	{
		int summ = PlayerControllerScript.getWearCartSumm();
		// The cart total is passed as a negative change, and the purchase goes through only when
		// ReturnBalanceChange returns true.
		if(PlayerControllerScript.ReturnBalanceChange(summ*(-1)))
		{		
			int numberBought = PlayerControllerScript.ClothesBoughtCart();
			summLabelVar.GetComponent<Text>().text = "0";
			// Rebuilds the current category so the bought items show as owned.
			MakeShowcase(currentShowWindow);
			
			DailyTask.Instance.TaskActionDone(TaskAction.BuyClothes, 0, numberBought);
            DailyTask.Instance.TaskActionDone(TaskAction.ChangeWear, 0, numberBought);
			//Add to journal
			JournalInfo journalInfo = PlayerController.Instance.gameObject.GetComponent<JournalInfo>();
			if(journalInfo != null) {
				journalInfo.AddJournalInfo("JournalWearBought", new string[] {summ.ToString()});
			}
			PlayerController.Instance.TryToSave();
		}
		
	}

	public void buySelectedWear()
	{
		// An empty cart opens no confirmation window.
		if(PlayerControllerScript.getWearCartSumm() == 0) {
			return;
		}
		
		ConfirmationPanelScript confirmation = gameObject.GetComponent<MainMenuController>().CallConfirmationWindow();
		if(confirmation != null) confirmation.WearPurchaiseInit(PlayerControllerScript.getWearCartSumm(), this);
	}

	public void discardCartWear()
	{
		// After the cart is emptied, the outfit is rebuilt from scratch like in Init so that slot
		// images match the remaining worn list.
		playerControllerScript.discardCartWear();
			for (int i = 0; i < 11; i++)
			{
				wearParts[i].GetComponent<SmokeWear>().ReceivedNewWear(null, false);
			}

			var temporaryWeaeredClothes = new List<int>(PlayerControllerScript.WearedClothes);
			PlayerControllerScript.WearedClothes.Clear();
			WearStandardClothes();
			for (int i = 0; i < temporaryWeaeredClothes.Count; i++)
			{
				PressedSomeWear(temporaryWeaeredClothes[i]);
			}
			MakeShowcase(currentShowWindow);
	}

	private void RemoveSameTypeClothes(BaseWear _clothesToWear)
	{
		List<int> wornIds = playerControllerScript.WearedClothes;

		if (wornIds.Count == 0)
		{
			return;
		}

		for (int i = 0; i < wornIds.Count; i++)
		{
			BaseWear _wearedCloth = ReturnWearByID(wornIds[i]);
			// Uses exact type equality, unlike the flag test in MakeShowcase.
			if(_wearedCloth.typeOfWear == _clothesToWear.typeOfWear)
			{
				playerControllerScript.PlayerWearedSomeColthes(wornIds[i],false);
			}
		}
	}

	public void PlayerBoughtSomeWear(BaseWear _wear)
	{
		if(PlayerControllerScript.ReturnBalanceChange(_wear.price * (-1)))
		{
			PlayerControllerScript.ClothesBought(_wear.wearID);
			PressedSomeWear(_wear.wearID);
			// Standard items count for neither the daily task nor the journal, but the balance is
			// still charged and the game saved.
			if(!_wear.standard) {
				DailyTask.Instance.TaskActionDone(TaskAction.BuyClothes, _wear.wearID, 1);
				//Add to journal
				JournalInfo journalInfo = PlayerController.Instance.gameObject.GetComponent<JournalInfo>();
				if(journalInfo != null) {
					journalInfo.AddJournalInfo("JournalWearBought", new string[] { _wear.price.ToString() });
				}
			}
			PlayerController.Instance.TryToSave();
		}
	}

	public void ArrowHider(Scrollbar bar)
    {
        // The arrows hide near the scroll ends: a value of 0.03 hides the left arrow, 0.97 hides
        // the right, and 0.5 shows both.
        leftArrow.SetActive(bar.value > 0.05);
        rightArrow.SetActive(bar.value < 0.95);
    }

	private void OnDisable()
	{
		// Leaving the screen drops unbought cart items.
		playerControllerScript.discardCartWear();		
	}
}

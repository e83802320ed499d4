/*
 * Renders one showcase entry for an item and forwards clicks on it to
 * SmokConstructor.PressedSomeWear. Init sets the icon, the worn/wear action label and the
 * owned-or-price label from PlayerController state. Refresh re-runs Init with the stored
 * constructor and item, so the labels follow every outfit change.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ClothesButton : MonoBehaviour, IPointerClickHandler 
{
	private BaseWear relatedWear;
	private SmokConstructor constructorScript;
	public Image wearImage;
	public GameObject owningPlank;
	public GameObject actionPlank;
	private Image actionPlankImage;
	private Image owningPlankImage;
	public LocalizedText owningText;
	public LocalizedText actionText;
	/// <summary>
	/// Used by index: 0 for a worn item's action plank, 1 for a not-worn one, 2 for an unowned
	/// item's owning plank, so it needs at least three entries.
	/// </summary>
	public Sprite[] owningButtonsSprite;

	private bool owned;
	private bool weared;

	public GameObject crystallImage;

	/// <summary>
	/// Caches both plank Images; Awake runs on Instantiate, before SmokConstructor calls Init on
	/// the new button.
	/// </summary>
	public void Awake()
	{
		owningPlankImage = owningPlank.GetComponent<Image>();
		actionPlankImage = actionPlank.GetComponent<Image>();
	}

    public void Init(SmokConstructor _script, BaseWear _wear)
	{
		constructorScript = _script;
		wearImage.sprite = _wear.wearIcon;
		relatedWear = _wear;


        // Standard items count as owned even if PlayerController has no ownership record for them.
        owned = relatedWear.standard || PlayerController.Instance.ReturnOwnedWearInfo(relatedWear.wearID);
		weared = PlayerController.Instance.IsItWeared(relatedWear.wearID);

		crystallImage.SetActive(false);

		if(weared)
		{
			actionPlankImage.sprite = owningButtonsSprite[0];

			bool canTakeOff;

			// These six types are mandatory slots that SmokConstructor.PressedSomeWear refuses to
			// remove, so their worn label offers no take-off action.
			switch (relatedWear.typeOfWear) {
				case WearType.Body:
				case WearType.Horn:
				case WearType.Ear:
				case WearType.Eyelids:
				case WearType.Eyes:
				case WearType.Mouth:
					canTakeOff = false;
					break;
				default:
					canTakeOff = true;
				break;
			}

			if(canTakeOff)
			{
				actionText.ChangeKey("ClothTakeOff",string.Empty);
			} else {
				actionText.ChangeKey("ClothWeared",string.Empty);
			}

		} else {
			actionPlankImage.sprite = owningButtonsSprite[1];
			actionText.ChangeKey("ClothWear",string.Empty);
		}
		
		// An unowned item shows its price with the crystal icon instead of the owned label.
		if(!owned)
		{
			owningPlankImage.sprite = owningButtonsSprite[2];
			owningText.ChangeKey(string.Empty, relatedWear.price.ToString());
			crystallImage.SetActive(true);
		} else {
			owningText.ChangeKey("lOwned", string.Empty);
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		// Clicks that end a drag are ignored, so scrolling the showcase does not toggle items.
		if(!eventData.dragging) constructorScript.PressedSomeWear(relatedWear.wearID);
	}

	public void Refresh()
	{
		Init(constructorScript,relatedWear);
	}

}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The upgrade window's info panel (this object): the chosen turret or upgrade with its picture,
/// name, price, the rank it needs and whether it is researched, and the buy button for it.
/// </summary>
public class TurretInfo : MonoBehaviour {

	// the picture of the chosen turret or upgrade
	public Image turretImage;
	// the localized name ("Turret_<type>", plus the upgrade number)
	public Text nameText;
	// the price in crystals
	public Text priceText;
	// the rank it needs
	public Text rankText;
	// whether it is researched
	public Text researchedText;
	// the ButtonTurretID on the panel's buy button (its onClick calls PressedBuyButton)
	public ButtonTurretID buyButton;

	/// <summary>
	/// Empties the panel and hides it; called each time the menu opens.
	/// </summary>
	public void FirstInit () {
		if (turretImage != null) turretImage.sprite = null;
		SetText (nameText, string.Empty);
		SetText (priceText, string.Empty);
		SetText (rankText, string.Empty);
		SetText (researchedText, string.Empty);
		gameObject.SetActive (false);
	}

	/// <summary>
	/// Shows the panel for _upgrade: a base turret (id n*10) or one of its upgrades (n*10+1..8).
	/// </summary>
	public void Init (BaseUpgrade _upgrade) {
		if (_upgrade == null) {
			FirstInit ();
			return;
		}
		gameObject.SetActive (true);
		int id = _upgrade.turretID;
		bool[] researchedList = PlayerController.Instance.turretIsResearched;
		bool researched = researchedList != null && id >= 0 && id < researchedList.Length && researchedList[id];

		if (turretImage != null) turretImage.sprite = researched ? _upgrade.activeSprite : _upgrade.inactiveSprite;
		string turretName = Localized ("Turret_" + id / 10);
		if (id % 10 != 0) turretName += " " + (id % 10);
		SetText (nameText, turretName);
		SetText (priceText, _upgrade.upgradePrice.ToString ());
		SetText (rankText, Localized ("rank") + " " + _upgrade.requestedLevel);
		SetText (researchedText, Localized (researched ? "researched" : "notResearched"));
		if (buyButton != null) buyButton.Init (MainMenuController.Instance, _upgrade);
	}

	static void SetText (Text _text, string _value) {
		if (_text != null) _text.text = _value;
	}

	static string Localized (string _key) {
		return LocalizationManager.instance != null ? LocalizationManager.instance.GetLocalizedValue (_key) : _key;
	}
}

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
		turretImage.sprite = null;
		nameText.text = string.Empty;
		priceText.text = string.Empty;
		rankText.text = string.Empty;
		researchedText.text = string.Empty;
		gameObject.SetActive (false);
	}

	/// <summary>
	/// Shows the panel for _upgrade: a base turret (id n*10) or one of its upgrades (n*10+1..8).
	/// </summary>
	public void Init (BaseUpgrade _upgrade) {
		gameObject.SetActive (true);
		int id = _upgrade.turretID;
		bool researched = PlayerController.Instance.turretIsResearched[id];

		turretImage.sprite = researched ? _upgrade.activeSprite : _upgrade.inactiveSprite;
		string turretName = Localized ("Turret_" + id / 10);
		if (id % 10 != 0) turretName += " " + (id % 10);
		nameText.text = turretName;
		priceText.text = _upgrade.upgradePrice.ToString ();
		rankText.text = Localized ("rank") + " " + _upgrade.requestedLevel;
		researchedText.text = Localized (researched ? "researched" : "notResearched");
		buyButton.Init (MainMenuController.Instance, _upgrade);
	}

	static string Localized (string _key) {
		return LocalizationManager.instance.GetLocalizedValue (_key);
	}
}

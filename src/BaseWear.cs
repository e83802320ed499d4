/*
 * Holds one wearable item's ID, icon, price, type and standard flag, and can show another item's
 * icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class BaseWear : MonoBehaviour {
	public int wearID;
	public Sprite wearIcon;
	public int price;
	public WearType typeOfWear;
    public bool standard;

	public void SwitchItemOnSmoke(BaseWear _newWear)
	{
		gameObject.GetComponent<Image>().sprite = _newWear.wearIcon;
	}
}

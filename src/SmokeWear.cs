/*
 * Shows or hides one outfit slot image for SmokConstructor.
 */
using UnityEngine;
using UnityEngine.UI;

public class SmokeWear : MonoBehaviour {

	public BaseWear currentWear;

	private void Start()
	{

	}

	private void Update()
	{
		
	}

	public void ReceivedNewWear(BaseWear _wear, bool toWear = true)
	{
		if(toWear)
		{
			gameObject.GetComponent<Image>().enabled = true;
			// When toWear is true, _wear must not be null; with false it is never read, so null is
			// fine.
			gameObject.GetComponent<Image>().sprite = _wear.wearIcon;
		} else {
			gameObject.GetComponent<Image>().enabled = false;
		}
	}
}

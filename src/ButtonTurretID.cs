/*
 * Binds a menu button to one BaseUpgrade and forwards its info and buy presses, with that upgrade,
 * to the MainMenuController; Init must run first, as both handlers use the stored controller.
 */
using UnityEngine;

public class ButtonTurretID : MonoBehaviour
{
    private BaseUpgrade relatedTuretUpgrade;
    private MainMenuController controlerScript;
	

    void Start()
    {
        
    }

    void Update()
    {

    }

    public void Init(MainMenuController _script, BaseUpgrade turretUp)
    {
        relatedTuretUpgrade = turretUp;
        controlerScript = _script;
    }

    public void PressedThisButton()
    {
        controlerScript.ShowTurretInfo(relatedTuretUpgrade);       
    }

    public void PressedBuyButton()
    {
        controlerScript.PlayerPressedUpgradeTurretButton(relatedTuretUpgrade);
    }
	
	public void PlayClick()
	{
		SoundControl.Instance.PlayUISounds(SoundsType.BaseClick);
	}
}

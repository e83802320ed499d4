/*
 * Runs one turret button in the battle shop: Init shows a Turret's sprite and price, a press asks
 * the input manager whether that turret is now selected and shows the border if so, and every
 * UpdateTurretButtons broadcast hides the border and grays the icon while the price exceeds the
 * energy passed in.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonAction : MonoBehaviour
{    
    [SerializeField]
    private Turret turret;
    [SerializeField]
    private GameObject border;
    [SerializeField]
    private Image pic;
    [SerializeField]
    private Text price;
    private GameInputManager GImanagerScript;
	
    void Start()
    {
        var inputTouches = GameObject.Find("InputTouches");
        if (inputTouches != null)
        {
            GImanagerScript = inputTouches.GetComponent<GameInputManager>();
        }
        // Removed again in OnDestroy, so the static event never calls a destroyed button.
        GameController.UpdateTurretButtons += UpdatePic;
    }

    void OnDestroy()
    {
        GameController.UpdateTurretButtons -= UpdatePic;
    }

    public void Init(Turret turret)
    {
        this.turret = turret;
        pic.sprite = turret.buttonSprite;
        price.text = string.Empty + turret.price;
    }

    public void PressedTurretButton()
    {        
        if (GImanagerScript.PressedSomeTurret(turret))
            border.SetActive(true);
        else
            border.SetActive(false);

    }


    private void UpdatePic(int energy)
    {
        border.SetActive(false);
        if (turret.price > energy)
        {            
            pic.color = Color.gray;
        }
        else
        {
            pic.color = Color.white;
        }
    }
    

}

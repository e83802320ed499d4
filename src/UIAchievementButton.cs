/*
 * Shows one achievement level as a menu icon: Init picks the sprite at index row. A click that is
 * not part of a drag sends the icon, the row and the achievement ID to the menu and plays a click
 * sound.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIAchievementButton : MonoBehaviour, IPointerClickHandler {
    MainMenuController menuScript;
    int row;
    Achievement thisAchieve;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void Init (MainMenuController _script, int _row, Achievement ach)
    {
        row = _row;
        thisAchieve = ach;
        menuScript = _script;
        GetComponent<UnityEngine.UI.Image>().sprite = ach.levelSprite[row];
        
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!eventData.dragging)
        {
            menuScript.PressedAchievementIcon(gameObject, row, thisAchieve.ID);
            SoundControl.Instance.PlayUISounds(SoundsType.BaseClick);
        }
    }


}

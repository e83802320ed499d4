/*
 * Toggles between the characteristics menu and the clothes panel, swapping the toggle button's
 * sprite to match.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClothesChange : MonoBehaviour {
	public GameObject clothesPanel;
	public Image constructorOnButton;
	public Sprite smorkConstructorOn;
	public Sprite smorkConstructorOff;
	private bool activeCharacteristicsMenu=true;

	private void Start()
	{
		
	}

	private void Update()
	{
		
	}

	public void PressedPanelChangeButton()
	{
		// The flag starts true, so the first press shows the clothes panel and sets the off
		// sprite.
		activeCharacteristicsMenu = !activeCharacteristicsMenu;
		clothesPanel.SetActive(!activeCharacteristicsMenu);
		if (!activeCharacteristicsMenu)
		{
			constructorOnButton.sprite = smorkConstructorOff;
		} else {
			constructorOnButton.sprite = smorkConstructorOn;
		}
	}

}

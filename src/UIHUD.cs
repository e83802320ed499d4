/*
 * Shows level, energy and health text in the battle HUD and can reload the current scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UIHUD : MonoBehaviour {

	public GameObject bigButton;

	[SerializeField]
	private Text energyDisplay;

	[SerializeField]
	private Text healthDisplay;

	[SerializeField]
	private Text LevelInfo;

	// Use this for initialization
	void Start () {

		string strLevel = LocalizationManager.instance.GetLocalizedValue("level");
		int levelToShow = PlayerController.Instance.CurrentLevel;

		// Level 666 shows the survival text and negative levels show the polygon text, each taken
		// from localization.
		if (levelToShow == 666)
		{
			LevelInfo.text = LocalizationManager.instance.GetLocalizedValue("survival");
			return;
		}

		if (levelToShow < 0)
		{
			LevelInfo.text = LocalizationManager.instance.GetLocalizedValue("polygon");
			return;
		}

		// Levels are shown as tens plus one and units plus one: level 23 becomes 3-4.
		LevelInfo.text = strLevel + "  " + ((levelToShow / 10) + 1).ToString () + "-" + ((levelToShow % 10) + 1).ToString ();

	}

	public void ReceivednewEnergy(int energyValue)
	{
		this.energyDisplay.text = string.Empty + energyValue;
	}

	public void ReceivePlayerCurrentHealth(int health)
	{
		this.healthDisplay.text = string.Empty + health;
	}

	/// <summary>
	/// Reloads by loading the active scene again under its own name.
	/// </summary>
	public void Reload()
	{
		SceneManager.LoadScene(SceneManager.GetActiveScene().name);
	}

}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level window of the main menu: the ten levels of one planet (level id planet * 10 + i) as
/// LevelChoice buttons, arrows to move between the planets that are open, and the polygon's levels
/// (ids -1, -2, ...). Also gives the battle background of a level.
/// </summary>
public class SystemSelector : MonoBehaviour {

	// the map id of each planet in campaign order (its background is Resources maps/<id>)
	public int[] planets;
	// the LevelChoice button prefab
	public GameObject levelChoicePrefab;
	// the panel the level buttons are put in
	public GameObject levelsPanel;
	// shows the planet's name and number, or the polygon's name
	public Text planetNameText;
	// the arrow to the previous planet
	public GameObject leftArrow;
	// the arrow to the next planet
	public GameObject rightArrow;
	// how many polygon levels there are (ids -1 to -polygonLevels)
	public int polygonLevels = 5;

	const int levelsPerPlanet = 10;
	const int survivalLevel = 666;
	const int survivalMap = 666;
	const int polygonMap = 99;

	int currentPlanet;

	/// <summary>
	/// Shows the levels of the planet the player last fought on (or chose).
	/// </summary>
	public void InitLevelSelectPanel () {
		currentPlanet = ClampPlanet (PlayerController.Instance.localPlayer.lastFightPlanet);
		ShowPlanet ();
	}

	/// <summary>
	/// Moves to the next planet (only when it is open) or the previous one, and redraws.
	/// </summary>
	public void RequestedSystemChange (bool _right) {
		if (planets.Length == 0) return;
		currentPlanet = ClampPlanet (currentPlanet);
		if (_right) {
			if (!PlayerController.Instance.NextPlanetAvailable (currentPlanet, planets.Length)) return;
			currentPlanet++;
		} else {
			if (currentPlanet <= 0) return;
			currentPlanet--;
		}
		PlayerController.Instance.localPlayer.lastFightPlanet = currentPlanet;
		ShowPlanet ();
	}

	/// <summary>
	/// Shows the polygon's levels: ids -1, -2, ... numbered from 1, without stars.
	/// </summary>
	public void PressedPolygon () {
		ClearButtons ();
		for (int i = 0; i < polygonLevels; i++)
			AddButton (i, -(i + 1), 0);
		planetNameText.text = Localized ("polygon");
		SetArrows (false, false);
	}

	public int[] ReturnAllPlanets () {
		return planets;
	}

	/// <summary>
	/// The battle background of a level: its planet's map, map 666 for survival (and levels past
	/// the last planet), map 99 for the polygon.
	/// </summary>
	public Sprite getBackground (int _levelId) {
		int mapId = survivalMap;
		if (_levelId < 0)
			mapId = polygonMap;
		else if (_levelId != survivalLevel && _levelId < planets.Length * levelsPerPlanet)
			mapId = planets[_levelId / levelsPerPlanet];
		return PlayerController.Instance.getBackground (mapId);
	}

	void ShowPlanet () {
		ClearButtons ();
		if (planets.Length == 0) {
			SetArrows (false, false);
			return;
		}
		int[] stars = PlayerController.Instance.localPlayer.levelEndStars;
		for (int i = 0; i < levelsPerPlanet; i++) {
			int levelId = currentPlanet * levelsPerPlanet + i;
			int levelStars = levelId < stars.Length ? stars[levelId] : 0;
			AddButton (i, levelId, levelStars);
		}
		planetNameText.text = Localized ("planet") + " " + (currentPlanet + 1);
		SetArrows (currentPlanet > 0, PlayerController.Instance.NextPlanetAvailable (currentPlanet, planets.Length));
	}

	void AddButton (int _buttonID, int _levelId, int _stars) {
		GameObject button = Instantiate (levelChoicePrefab, levelsPanel.transform, false);
		button.transform.SetAsLastSibling ();
		button.GetComponent<LevelChoice> ().Init (MainMenuController.Instance, _buttonID, _levelId, true, _stars);
	}

	void ClearButtons () {
		foreach (Transform child in levelsPanel.transform) {
			Destroy (child.gameObject);
		}
	}

	void SetArrows (bool _left, bool _right) {
		leftArrow.SetActive (_left);
		rightArrow.SetActive (_right);
	}

	int ClampPlanet (int _planet) {
		if (planets.Length == 0) return 0;
		return Mathf.Clamp (_planet, 0, planets.Length - 1);
	}

	static string Localized (string _key) {
		return LocalizationManager.instance.GetLocalizedValue (_key);
	}
}

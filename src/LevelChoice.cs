/*
 * A level list button: Init sets its label, star count and level ID, and a press plays a click and
 * asks the main menu to confirm that level.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelChoice : MonoBehaviour
{
    private int relateLevelID;
    public Text levelNumberText;
    public GameObject[] stars;

    private MainMenuController canvasController;

    private void Start()
    {
    }

    private void Update()
    {
    }

    public void Init(MainMenuController _controllerScript, int _buttonID, int _relatedLevelID, bool _interactive = false, int _stars = 0)
    {
        canvasController = _controllerScript;
        levelNumberText.text = string.Empty + (_buttonID + 1);
        relateLevelID = _relatedLevelID;
        for (int i = 0; i < stars.Length; i++)
        {
            // Star i is lit when i < _stars, so with _stars 2 and three stars, stars 0 and 1 light
            // and star 2 stays off.
            if (i <= _stars - 1)
            {
                stars[i].SetActive(true);
            }
            else
            {
                stars[i].SetActive(false);
            }
        }
    }

    public void PressedButton()
    {
        SoundControl.Instance.PlayUISounds(SoundsType.BaseClick);
        MainMenuController.Instance.PlayerChoosedLevelToAttack(relateLevelID);
    }
}

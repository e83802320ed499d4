/*
 * Runs the battle's overlay screens: start, pause, wait and end of battle. Pausing sets
 * Time.timeScale to 0 and pauses sound, and the close, restart and next-level handlers set it back
 * to 1 first. Escape resumes while paused, leaves the end screen once it is shown, and pauses
 * otherwise. The end screen fills reward texts, unlock notices and stars, and its crystal bonus is
 * granted either after a rewarded video or at once for premium players.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIMajorScreensDisplay : MonoBehaviour
{
    public GameObject starterScreen;
    public GameObject battleEndScreen;
    public GameObject victoryLogo;
    public GameObject looseLogo;
    public GameObject wintText;
    public GameObject rewardPanel;

    public Text receivedExperienceText;
    public GameObject rewardCrystalPanel;
    public Text receivedCrystalsText;
    public GameObject rewardAchivePanel;
    public GameObject rewardUpgradePanel;
    public GameObject rewardLevelPanel;
    public Button nextLevelButton;

    public GameObject starsPanel;
    public GameObject starsPrefab;
    public GameObject WaitScreenPanel;


    public GameObject PausePanel;
    public bool isPause;
    /// <summary>
    /// Set once the end screen is shown and never cleared here, so after that Escape and
    /// application pauses no longer open the pause panel.
    /// </summary>
    private bool isEndGame;
    private int crystals;

    public static bool GameStartAdPause = false;
    public Button displayVideoButton;

    public void Awake()
    {
        PausePanel.SetActive(false);
        WaitScreenPanel.SetActive(false);
        battleEndScreen.SetActive(false);
    }
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (isPause)
            {
                // While paused, PressedNextLevel only resumes; it does not change level.
                PressedNextLevel();
            }
            else
            {
                if (isEndGame)
                {
                    PressedCloseEndBattleWindow();
                }
                else
                {
                    DisplayPauseScreen();
                }
            }
        }
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        Debug.Log("Application on pause, status - " + pauseStatus);
        // pauseStatus is true when the application is being paused; the pause panel is skipped
        // once the battle has ended.
        if (pauseStatus == false || isEndGame)
            return;

        DisplayPauseScreen();
    }

    public void DisplayStartScreen(bool _saveExists)
    { 
        starterScreen.SetActive(true);
        battleEndScreen.SetActive(false);
    }

    public void DisplayEndBattleScreen(bool _isWin, int _exper, int _crystals, int stars, bool displayNewRank, int newTurretOpen, int newUpgradeOpen)
    {
        // Set first so Escape closes this window rather than pausing.
        isEndGame = true;
        battleEndScreen.SetActive(true);
        // Stars from an earlier showing are removed before new ones are added.
        foreach (Transform child in starsPanel.transform)
            Destroy(child.gameObject);

        if (_exper == 0)
        {
            rewardPanel.SetActive(false);
        }
        else
        {
            receivedExperienceText.text = string.Format(LocalizationManager.instance.GetLocalizedValue("gotEXP"), _exper);
        }

        if (_crystals == 0)
        {
            rewardCrystalPanel.SetActive(false);
            displayVideoButton.gameObject.SetActive(false);
        }
        else
        {
            rewardCrystalPanel.SetActive(true);
            receivedCrystalsText.text = string.Format(LocalizationManager.instance.GetLocalizedValue("gotCrystals"), _crystals);
            displayVideoButton.gameObject.SetActive(true);
            displayVideoButton.interactable = true;
            crystals = _crystals;
            // Premium adds half the experience as a bonus, rounded down by integer division (25
            // gives 12), and calls DisplayedEndBattleAds(true) at once; this only happens when
            // crystals were earned.
            if (PlayerController.Instance.premium)
            {
                receivedExperienceText.text += string.Format(LocalizationManager.instance.GetLocalizedValue("gotBonus"), _exper / 2);
                PlayerController.Instance.localPlayer.Experience += _exper / 2;
                DisplayedEndBattleAds(true);
            }
        }

        

        // The unlock notices live under rewardPanel's rewards child, which is hidden along with
        // rewardPanel when no experience was earned.
        GameObject rewToDisp = rewardPanel.transform.Find("rewards").gameObject;
        GameObject newReword;

        if (displayNewRank)
        {            
            newReword = rewToDisp.transform.Find("RewardLevel").gameObject;
            newReword.SetActive(displayNewRank);
            newReword.GetComponentInChildren<Text>().text = string.Format(LocalizationManager.instance.GetLocalizedValue("JournalNewRank"), PlayerController.Instance.ReturnRankName()); 
        }
        if (newTurretOpen != 0)
        {            
            newReword = rewToDisp.transform.Find("RewardNewTurret").gameObject;
            newReword.SetActive(true);

            newReword.GetComponentInChildren<Text>().text = string.Format(LocalizationManager.instance.GetLocalizedValue("JournalNewTurret"), LocalizationManager.instance.GetLocalizedValue("Turret_" + newTurretOpen));
        }
        if (newUpgradeOpen != 0)
        {            
            newReword = rewToDisp.transform.Find("RewardUpgrade").gameObject;
            newReword.SetActive(true);

            // The upgrade code is split by ten: 32 fills the text with the Turret_3 name and 2.
            newReword.GetComponentInChildren<Text>().text = string.Format(LocalizationManager.instance.GetLocalizedValue("JournalNewUpgrade"), LocalizationManager.instance.GetLocalizedValue("Turret_" + newUpgradeOpen / 10), newUpgradeOpen - (newUpgradeOpen / 10) * 10);
        }
    

        if (stars > 0)
        {
            for (int i = 0; i < stars; i++)
            {
                Instantiate(starsPrefab, starsPanel.transform, false);
            }
        }
        victoryLogo.SetActive(_isWin);
        looseLogo.SetActive(!_isWin);
        nextLevelButton.interactable = PlayerController.Instance.NextLevelAvailable();
    }

    public void DisplayPauseScreen()
    {
        // A zero time scale means the game is already paused, so a second call does nothing.
        if (Time.timeScale == 0)
            return;

        PausePanel.SetActive(true);
        isPause = true;
        Time.timeScale = 0;
        SoundControl.Pause();
    }

    public void DisplaySoundPanelScreen()
    {
        ClearData();
    }

    public void PressedCloseEndBattleWindow()
    {
        // Time.timeScale is global and survives scene loads, so it is reset before loading.
        Time.timeScale = 1;
        WaitScreenPanel.SetActive(true);
        ResourceManager.Instance.LoadScene("Bridge");
    }

    public void PressedRestartLevel()
    {
        Time.timeScale = 1;
        WaitScreenPanel.SetActive(true);
        ResourceManager.Instance.LoadScene("StartGame");
    }

    public void PressedNextLevel()
    {        
        Time.timeScale = 1;
        if (isPause)
        {
            isPause = false;
            PausePanel.SetActive(false);
            SoundControl.UnPause();
        }
        else
        {
            int currLvl = PlayerController.Instance.CurrentLevel;
            // Negative level IDs count downward and others upward: -3 becomes -4, 5 becomes 6.
            if (currLvl < 0)
                currLvl--;
            else
                currLvl++;
            // The new ID is stored in both DBLevel and PlayerController before StartGame is
            // loaded.
            DBLevel.currentLevelID = currLvl;
            PlayerController.Instance.State = GameState.Battle;
            PlayerController.Instance.CurrentLevel = currLvl;
            ResourceManager.Instance.LoadScene("StartGame");
        }
    }

    public void DestroyWaitScreen()
    {
        // Frees the wait screen's sprite and drops the reference so it is not used again.
        Resources.UnloadAsset(WaitScreenPanel.GetComponent<Image>().sprite);
        WaitScreenPanel.GetComponent<Image>().sprite = null;
    }

    public void DestroyLoadingScreen()
    {
        StartCoroutine(FaderStartScreen(false));
    }

    IEnumerator FaderStartScreen(bool _loadLoader)
    {
        // Both the wait and the fade use scaled time, so they stall while Time.timeScale is 0.
        CanvasGroup canvasGroup = gameObject.GetComponent<CanvasGroup>();
        canvasGroup.alpha = 1;
        float delay;
        if (_loadLoader)
        {
            delay = 0;
        }
        else
        {
            delay = 1.5f;
        }
        yield return new WaitForSeconds(delay);
        while (canvasGroup.alpha > 0)
        {
            // Alpha falls by 1.5 per second, so the fade from 1 takes about 0.67 seconds after the
            // delay.
            canvasGroup.alpha -= Time.deltaTime * 1.5f;
            yield return null;
        }
        // Destroy acts at the end of the frame, so the unloading below still runs in this step.
        Destroy(gameObject);
        Resources.UnloadAsset(starterScreen.transform.Find("Back").gameObject.GetComponent<Image>().sprite);

        Resources.UnloadAsset(starterScreen.transform.Find("Back").gameObject.GetComponent<LocalizedImage>().sprites[0]);
        Resources.UnloadAsset(starterScreen.transform.Find("Back").gameObject.GetComponent<LocalizedImage>().sprites[1]);
        starterScreen.transform.Find("Back").gameObject.GetComponent<LocalizedImage>().sprites[0] = null;
        starterScreen.transform.Find("Back").gameObject.GetComponent<LocalizedImage>().sprites[1] = null;

        // Unloads assets no longer referenced, now that the background sprites have been cleared.
        Resources.UnloadUnusedAssets();
    }

    private void ClearData()
    {
        starterScreen.SetActive(false);
        battleEndScreen.SetActive(false);
    }

    public void PressedDisplayVideo()
    {
        // DisplayedEndBattleAds is passed as the callback.
        AdManager.Instance.RequestedBattleEndVideo(DisplayedEndBattleAds);

        
    }

    public void DisplayedEndBattleAds(bool fullAdd)
    {
        // Only a true argument grants anything: the stored crystal count is passed to
        // ReturnBalanceChange, the bonus is appended to the text and journal, the video button is
        // hidden so it cannot be used twice, and the anchors of rewardUpgradePanel's parent are
        // set to 0.15 and 0.85.
        if (fullAdd)
        {
            displayVideoButton.gameObject.SetActive(false);
            displayVideoButton.interactable = false;
            PlayerController.Instance.ReturnBalanceChange(crystals);
            receivedCrystalsText.text += string.Format(LocalizationManager.instance.GetLocalizedValue("gotBonus"), crystals);
            PlayerController.Instance.JournalInfoScript.AddJournalInfo("crystalBonus", new string[] { crystals.ToString() });
            RectTransform rectTrans = rewardUpgradePanel.transform.parent.GetComponent<RectTransform>();
            rectTrans.anchorMax = new Vector2(0.85f, 0.85f);
            rectTrans.anchorMin = new Vector2(0.15f, 0.15f);
        }
    }
}

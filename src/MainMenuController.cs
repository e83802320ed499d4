/*
 * Runs the main menu canvas as a singleton: Init picks the starting window, and each frame-button
 * press through PressedFrameBautton shows one window from menuWindows by the MenuWindows index and
 * refreshes what that window displays. The upgrade window builds two rows of turret buttons from
 * UpgradeData, checks research, rank and balance through CanTurretBeResearched, and buys through
 * PlayerPressedTurretPurchaise after a confirmation panel. Achievements are compared with a static
 * snapshot of earlier levels to record new ones in daily tasks and the journal. Confirmation
 * panels for quitting, upgrades, shop items and battles are spawned on the root canvas and tracked
 * in confirmationScript.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuController : MonoBehaviour
{
    //static var referrers
    public static MainMenuController Instance;

    //refferers for images
    public Sprite inactiveMainMenuButton;
    /// <summary>
    /// Sprite for the highlighted main menu button; setButtonsState gives it to the pressed button
    /// and inactiveMainMenuButton to all others.
    /// </summary>
    public Sprite activeMainMenuButton;

    //all images
    public GameObject[] mainMenuButtons;
    /// <summary>
    /// Indexed by the integer value of MenuWindows: PressedFrameBautton activates only the entry at
    /// (int)Window and deactivates the rest.
    /// </summary>
    public GameObject[] menuWindows;

    /// <summary>
    /// MoveSmorkPanel reparents smorkPanel under the bridge placement for the Basic window and
    /// under the character placement for the Character window.
    /// </summary>
    [Header("SmorkPlacement")]
    public GameObject smorkBridgePlacement;
    public GameObject smorkCharacterPlacement;
    public GameObject smorkPanel;

    /// <summary>
    /// Hidden at the end of every Init.
    /// </summary>
    public GameObject restorePurchaseButton;
    //script referance
    private PlayerController playerControllerScript;
    /// <summary>
    /// Reassigned in Init from the UpgradeData on this object when SmokConstructor.Init succeeds;
    /// UpdateUpgradeData reads every turret row from it.
    /// </summary>
    public UpgradeData basicUpgradeDataScript;

    public GameObject confirmationpanelPrefab;
    /// <summary>
    /// Last confirmation panel spawned from this menu; Update opens the quit panel only while it is
    /// null, and Unity's equality treats a destroyed component as null, so Escape works again once
    /// that panel is destroyed.
    /// </summary>
    private ConfirmationPanelScript confirmationScript;

    //script var
    [SerializeField]
    private MenuWindows window;
    public GameObject newRankPrefab;

    //UI
    [SerializeField]
    private Text balanceText;
    public GameObject LevelLoadPreloadImage;

    /// <summary>
    /// AchievementSection
    /// </summary>

    //Achievement Name
    [Header("NameDisplay")]
    public Text characterPanelNameDisplay;
    //referrer to button prefab
    [Header("Achievements")]
    public GameObject achievementIconprefab;
    //referrer to script
    public AchievementsInfo AI;
    // 0 - bronze; 1 - srebrny ; 2 - gold
    public GameObject[] achivementsGrid;
    //canvas ref
    public Canvas canvas;

    public GameObject achievementDisplayPrefab;
    public GameObject framePrefab;

    //ref to current frame/panel on screen
    private GameObject savedPanel;
    /// <summary>
    /// PressedAchievementIcon stores its spawned info panel and highlight frame in savedPanel and
    /// savedFrame so RemoveUnnecessaryPanels can destroy them before the next one is shown or when
    /// a window changes.
    /// </summary>
    private GameObject savedFrame;

    /// <summary>
    /// Upgrade section
    /// </summary>

    [Header("Upgrade")]
    public GameObject turretInfo;
    public GameObject[] topUpgradeButtons;

    public GameObject upgradeButtonPrefab;

    public GameObject upgradeTopLine;
    public GameObject upgradeBottomLine;
    public GameObject BaseTurret;

    /// <summary>
    /// One background per upgrade tab, indexed with the one-based tab id minus one.
    /// </summary>
    public Sprite[] backSprites;
    public Image backSprite;

    /// <summary>
    /// One-based upgrade tab id; reopening the Upgrade window or finishing a purchase redraws this
    /// tab.
    /// </summary>
    private int lastPressedUpgradesWindow = 1;

    /// <summary>
    /// Rebuilt by UpdateUpgradeData as the top row entries followed by the bottom row entries.
    /// </summary>
    private List<BaseUpgrade> currentTurretsUpgrade = new List<BaseUpgrade>();

    /// <summary>
    /// Replaced by the arrays from UpgradeData for the chosen tab; only a tab id outside 1 to 7
    /// leaves these five-slot empty arrays in place.
    /// </summary>
    private BaseUpgrade[] topUpgradeData = new BaseUpgrade[5];
    private BaseUpgrade[] downUpgradeData = new BaseUpgrade[5];
    // Static: the canvas is made anew each time the Bridge loads, the levels seen before a battle
    // must outlive it.
    private static Dictionary<Achieve, int> previousLevelOfAchieves;

    /// <summary>
    /// Set when an upgrade button is pressed and read by PlayerPressedTurretPurchaise, so a
    /// purchase acts on the last pressed upgrade.
    /// </summary>
    private BaseUpgrade turretToUpgrade;

    /// <summary>
    /// RankDisplay
    /// </summary>

    [Header("Rank display")]
    public Image topRankDisplayIcon;

    /// <summary>
    /// Indexed directly by the player's zero-based rank in UpdateRankIcons.
    /// </summary>
    [SerializeField]
    private Sprite[] rankIcons;

    /// <summary>
    /// Tasks variables
    /// </summary>
    private DailyTask taskScript;

    /// <summary>
    /// Last task list fetched from DailyTask by UpdateDailyTasks.
    /// </summary>
    private TaskDaily[] currentTasks;

    [Header("Task display")]
    public GameObject tasksPanel;

    public GameObject taskUIPrefab;

    /// <summary>
    /// Journal display
    /// </summary>
    [Header("Journal display")]
    public GameObject journalPanel;

    public GameObject journalLinePrefab;
    /// <summary>
    /// Filled lazily by JournalInfoScript from the PlayerController object.
    /// </summary>
    private JournalInfo journalInfoScript;

    public MenuWindows Window
    {
        get { return window; }
        set { window = value; }
    }

    /// <summary>
    /// Write-only: setting it shows the balance as plain text.
    /// </summary>
    public int BalanceToDisplay
    {
        set { balanceText.text = string.Empty + value; }
    }

    // Use this for initialization
    void Awake()
    {
        //Ustawienie zmiennej statycznej
        Instance = this;
        //Pobranie skryptu od systemu achievementy
        AI = GetComponent<AchievementsInfo>();
    }

    /// <summary>
    /// Only when SmokConstructor.Init returns true does it open the window with index scene,
    /// highlight its main button and refresh the rank name, upgrade data and rank icon; the balance
    /// text and the hidden restore button are set either way.
    /// </summary>
    public void Init(int scene = 0)
    {
        turretInfo.GetComponent<TurretInfo>().FirstInit();
        playerControllerScript = PlayerController.Instance;
        if (gameObject.GetComponent<SmokConstructor>().Init())
        {
            ReleasedFrameButton(scene);
            setButtonsState(mainMenuButtons[scene]);
            UpdateRankDisplay();
            basicUpgradeDataScript = gameObject.GetComponent<UpgradeData>();
            UpdateRankIcons();
        }
        BalanceToDisplay = playerControllerScript.localPlayer.Balance;
        restorePurchaseButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Drops the references to the upgrade backgrounds: the Image field and every slot of
    /// backSprites become null, while the array itself stays.
    /// </summary>
    public void DestroyIt()
    {
        backSprite = null;
        for (int i = 0; i < backSprites.Length; i++)
        {
            backSprites[i] = null;
        }
    }

    private void Update()
    {
        // Escape opens a quit confirmation only when no confirmation panel is tracked, so repeated
        // presses do not stack panels.
        if (Input.GetKeyDown(KeyCode.Escape) && confirmationScript == null)
        {
            confirmationScript = CallConfirmationWindow();
            confirmationScript.InitQuit();
        }
    }

    private void UpdateRankDisplay()
    {
        // rank is zero-based: rank 0 shows as "1 - " followed by the text for key rankname_0.
        int _id = playerControllerScript.localPlayer.rank;
        string _name = LocalizationManager.instance.GetLocalizedValue("rankname_" + _id);
        characterPanelNameDisplay.text = (1 + _id) + " - " + _name;
    }

    public void PlayUISound(int _id = 0)
    {
        // Any non-zero id plays the main button click; 0, the default, plays the base click.
        if (_id != 0)
            SoundControl.Instance.PlayUISounds(SoundsType.MainButtonsClick);
        else
            SoundControl.Instance.PlayUISounds(SoundsType.BaseClick);
    }

    public void PressedFrameBautton(int buttonID = -1)
    {
        // Any open achievement panel and frame are destroyed first, whatever the id.
        RemoveUnnecessaryPanels();
        if (buttonID > -1 && buttonID <= menuWindows.Length)
        {
            // While getWearCartSumm is above zero, any id but 2 (Character) shows a confirmation
            // panel and returns without switching windows; the panel is given the requested id.
            if (buttonID != 2 && PlayerController.Instance.getWearCartSumm() > 0)
            {
                ConfirmationPanelScript temp = gameObject.GetComponent<MainMenuController>().CallConfirmationWindow();
                if (temp != null)
                    temp.WearExitConfirmation(buttonID);
                return;
            }
            else
                switch (buttonID)
                {
                    case 0:
                        Window = MenuWindows.Basic;
                        // The Basic window hosts the smork panel and refreshes daily tasks, the
                        // first three journal lines and the rank name.
                        MoveSmorkPanel(true);
                        UpdateDailyTasks();
                        UpdateJournalDisplay();
                        UpdateRankDisplay();
                        break;

                    case 1:
                        Window = MenuWindows.Play;
                        break;

                    case 2:
                        Window = MenuWindows.Character;
                        MoveSmorkPanel(false);
                        break;

                    case 3:
                        Window = MenuWindows.Upgrade;
                        // Reopens the upgrade tab last chosen, starting with tab 1.
                        PressedTopUpgradeButton(lastPressedUpgradesWindow);
                        break;

                    case 4:
                        Window = MenuWindows.Market;
                        break;

                    case 5:
                        Window = MenuWindows.Achievements;
                        InitAchievements();
                        break;

                    // Ids 6 and 7 both open the Level window; 6 goes straight to the polygon only
                    // during a battle whose CurrentLevel is negative and otherwise shows the level
                    // select panel, while 7 always goes to the polygon.
                    case 6:
                        Window = MenuWindows.Level;
                        if (PlayerController.Instance.State == GameState.Battle && PlayerController.Instance.CurrentLevel < 0)
                            gameObject.GetComponent<SystemSelector>().PressedPolygon();
                        else
                            gameObject.GetComponent<SystemSelector>().InitLevelSelectPanel();
                        break;

                    case 7:
                        Window = MenuWindows.Level;
                        gameObject.GetComponent<SystemSelector>().PressedPolygon();
                        break;

                    case 8:
                        Window = MenuWindows.Help;
                        break;

                    case 9:
                        Window = MenuWindows.Top;
                        break;

                    default:
                        break;
                }

            // Window keeps its previous value for an id the switch does not handle, so that
            // earlier window is shown again.
            for (int i = 0; i < menuWindows.Length; i++)
            {
                if (i == (int)Window)
                {
                    menuWindows[i].SetActive(true);
                }
                else
                {
                    menuWindows[i].SetActive(false);
                }
            }
        }
        else
        {
            // An id of -1 or one failing the range check shows only the Basic window without
            // changing Window.
            for (int i = 0; i < menuWindows.Length; i++)
            {
                if (i == (int)MenuWindows.Basic)
                {
                    menuWindows[i].SetActive(true);
                }
                else
                {
                    menuWindows[i].SetActive(false);
                }
            }
        }
    }

    public void ReleasedFrameButton(int id)
    {
        PressedFrameBautton(id);
    }

    public void setButtonsState(GameObject btn)
    {
        // All buttons are reset first, so a null btn leaves every button inactive.
        for (int i = 0; i < mainMenuButtons.Length; i++)
        {
            mainMenuButtons[i].GetComponent<Image>().sprite = inactiveMainMenuButton;
        }
        if (btn)
            btn.GetComponent<Image>().sprite = activeMainMenuButton;
    }

    private void MoveSmorkPanel(bool mainPanel)
    {
        GameObject panel = mainPanel ? smorkBridgePlacement : smorkCharacterPlacement;
        // worldPositionStays false keeps the panel's local layout under the new parent.
        smorkPanel.transform.SetParent(panel.transform, false);
    }

    private void InitAchievements()
    {
        // Layout depends on width over height: below 1.5 (1024x768 gives 1.33) each grid gets 3
        // columns, otherwise (1920x1080 gives 1.78) 4 columns.
        float aspectRatio = (float)Screen.width / (float)Screen.height;
        foreach (GameObject item in achivementsGrid)
        {
            foreach (Transform item2 in item.transform)
            {
                // Destroy runs at the end of the frame, so removing old icons inside the loop does
                // not disturb the iteration.
                Destroy(item2.gameObject);
            }

            GridLayoutGroup glg = item.GetComponent<GridLayoutGroup>();
            // Cell size comes from 30% of the root canvas width: at 1920 that is 576, divided by
            // 3.1 gives about 186 with a vertical spacing of about -52, or divided by 4.1 about
            // 140 with the spacing left as it was.
            float buttonSize = item.transform.root.GetComponent<RectTransform>().rect.width * 0.3f;
            if (aspectRatio < 1.5)
            {
                buttonSize /= 3.1f;
                glg.cellSize = new Vector2(buttonSize, buttonSize);
                glg.constraintCount = 3;
                glg.spacing = new Vector2(0, -buttonSize * 0.28f);
            }
            else
            {
                buttonSize /= 4.1f;
                glg.cellSize = new Vector2(buttonSize, buttonSize);
                glg.constraintCount = 4;
            }
        }
        // CheckForNewAchieve runs first so the snapshot exists and already holds the current
        // levels, which the lit or dim tint below reads.
        CheckForNewAchieve();
        Color litColor = Color.white;
        Color dimColor = Color.grey;
        dimColor.a = 0.4f;
        foreach (Achievement item in AI.Achievements)
        {
            // Each achievement gets one icon in each of the three grids; grid i is lit when the
            // level exceeds i, so level 2 lights grids 0 and 1, and an achievement missing from
            // the snapshot reads 0 and stays dim.
            for (int i = 0; i < 3; i++)
            {
                GameObject ik = Instantiate(achievementIconprefab, achivementsGrid[i].transform, false);
                ik.GetComponent<UIAchievementButton>().Init(this, i, item);
                ik.transform.SetAsLastSibling();
                int tmp;
                previousLevelOfAchieves.TryGetValue(item.ID, out tmp);
                if (tmp > i)
                {
                    ik.GetComponent<Image>().color = litColor;
                }
                else
                {
                    ik.GetComponent<Image>().color = dimColor;
                }
            }
        }
    }

    public void CheckForNewAchieve()
    {
        Dictionary<Achieve, int> _now = playerControllerScript.AchievementsLevel();
        bool check = false;
        // On the first call of a run of the game there is no snapshot, so nothing counts as new;
        // the current levels only become the baseline.
        if (previousLevelOfAchieves != null)
        {
            foreach (KeyValuePair<Achieve, int> item in _now)
            {
                int outValue;
                // Only keys present in both the snapshot and the current levels are compared, and
                // a rise of any size counts once per achievement per call.
                if (previousLevelOfAchieves.TryGetValue(item.Key, out outValue))
                {
                    if (item.Value > outValue)
                    {
                        DailyTask.Instance.TaskActionDone(TaskAction.GetAchievement, 0, 1);
                        check = true;
                        string name = AI.GetAchievement(item.Key).name;
                        JournalInfoScript.AddJournalInfo("JournalNewAchieve", new string[] { name });
                    }
                }
            }
        }
        // The current levels become the snapshot for the next call, whether or not anything rose.
        previousLevelOfAchieves = _now;
        if (check)
        {
            // Results are sent once per call, however many achievements rose.
            WebManager.Instance.SendResults(1);
        }
    }

    public void RemoveUnnecessaryPanels()
    {
        if (savedPanel != null)
        {
            Destroy(savedPanel);
        }
        if (savedFrame != null)
        {
            Destroy(savedFrame);
        }
    }

    public void PressedAchievementIcon(GameObject pressedIcon, int _row, Achieve _type)
    {
        RemoveUnnecessaryPanels();
        // The info panel is halved in scale before its size is read below, so its half width
        // counts at 0.5.
        GameObject TMPPanel = Instantiate(achievementDisplayPrefab, gameObject.transform, false);
        TMPPanel.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        savedPanel = TMPPanel;

        GameObject TMPFrame = Instantiate(framePrefab, gameObject.transform, false);
        savedFrame = TMPFrame;
        TMPFrame.transform.SetAsLastSibling();
        // The frame sits on the pressed icon in world space and draws above its siblings.
        TMPFrame.GetComponent<RectTransform>().position = pressedIcon.GetComponent<RectTransform>().position;

        RectTransform RTFrame = TMPFrame.GetComponent<RectTransform>();
        Vector2 valuesFrame = RTFrame.sizeDelta;
        float xScalingFrame = RTFrame.localScale.x;

        RectTransform RTPanel = TMPPanel.GetComponent<RectTransform>();
        Vector2 valuesPanel = RTPanel.sizeDelta;
        float xScalingPanel = RTPanel.localScale.x;

        RectTransform pressedIconRT = pressedIcon.GetComponent<RectTransform>();
        // Icons right of 65% of the screen width get the panel on their left (side -1), others on
        // their right.
        float side = pressedIconRT.position.x > (Screen.width * 0.65f) ? -1f : 1f;
        // Offset is half the scaled frame width plus half the scaled panel width plus 40: a
        // 200-wide frame at scale 1 and a 600-wide panel at 0.5 give 100 + 150 + 40 = 290 units.
        Vector3 _offset = new Vector3((((valuesFrame.x / 2) * xScalingFrame) + ((valuesPanel.x / 2) * xScalingPanel) + 40f) * side, 0f, 0f);

        Vector3 framePosition = TMPFrame.GetComponent<RectTransform>().localPosition;

        TMPPanel.GetComponent<RectTransform>().localPosition = framePosition + _offset;
        Achievement achievement = AI.GetAchievement(_type);
        int progress = playerControllerScript.ReturnAchieveProgress(achievement.ID);
        // The last argument tells the display whether it was placed on the left.
        TMPPanel.GetComponent<UIAchievementDisplay>().Init(achievement, progress, _row, side < 0f);
    }

    /// <summary>
    /// Upgrade
    /// </summary>

    public void PressedTopUpgradeButton(int _id)
    {
        // Turret info is hidden whenever an upgrade tab is chosen.
        turretInfo.SetActive(false);
        lastPressedUpgradesWindow = _id;
        // _id is one-based: tab 3 uses backSprites[2] and top button 2.
        backSprite.sprite = backSprites[_id - 1];
        for (int i = 0; i < topUpgradeButtons.Length; i++)
        {
            GameObject act = topUpgradeButtons[i].transform.Find("ImageTray").gameObject;
            GameObject inactive = topUpgradeButtons[i].transform.Find("ImageInact").gameObject;
            if (i == (_id - 1))
            {
                act.SetActive(true);
                inactive.SetActive(false);
                // Upgrade rows are rebuilt only inside the matching button's branch, so an _id
                // that matches no button leaves the rows as they were.
                UpdateUpgradeData(_id);
            }
            else
            {
                act.SetActive(false);
                inactive.SetActive(true);
            }
        }
    }

    private void UpdateUpgradeData(int _windowId)
    {
        // Previous rows are cleared and their buttons destroyed before the tab's arrays are
        // loaded.
        topUpgradeData = new BaseUpgrade[5];
        downUpgradeData = new BaseUpgrade[5];
        currentTurretsUpgrade.Clear();
        foreach (Transform item2 in upgradeTopLine.transform)
        {
            Destroy(item2.gameObject);
        }

        foreach (Transform item2 in upgradeBottomLine.transform)
        {
            Destroy(item2.gameObject);
        }

        // Ids 1 to 7 pick one turret family's top and bottom arrays from UpgradeData; any other id
        // keeps the empty five-slot arrays.
        switch (_windowId)
        {
            case 1:
                //1 2 3 4 5 Machinegun
                topUpgradeData = basicUpgradeDataScript.machinegunTop;
                downUpgradeData = basicUpgradeDataScript.machinegunDown;
                break;

            case 2:
                //11 12 13 14 15 Generator
                topUpgradeData = basicUpgradeDataScript.generatorTop;
                downUpgradeData = basicUpgradeDataScript.generatorDown;
                break;

            case 3:
                //21 22 23 24 25 Rocket
                topUpgradeData = basicUpgradeDataScript.rocketTop;
                downUpgradeData = basicUpgradeDataScript.rocketDown;
                break;

            case 4:
                //31 32 33 34 35 Anti-air
                topUpgradeData = basicUpgradeDataScript.antiAirTop;
                downUpgradeData = basicUpgradeDataScript.antiAirDown;
                break;

            case 5:
                //41 42 43 44 45 Slower
                topUpgradeData = basicUpgradeDataScript.slowerTop;
                downUpgradeData = basicUpgradeDataScript.slowertDown;
                break;

            case 6:
                //51 52 53 54 55 Energo
                topUpgradeData = basicUpgradeDataScript.energoTop;
                downUpgradeData = basicUpgradeDataScript.energoDown;
                break;

            case 7:
                //61 62 63 64 65 Psycho
                topUpgradeData = basicUpgradeDataScript.psychoTop;
                downUpgradeData = basicUpgradeDataScript.psychoDown;
                break;

            default:
                break;
        }
        foreach (BaseUpgrade item in topUpgradeData)
        {
            currentTurretsUpgrade.Add(item);
        }
        foreach (BaseUpgrade item in downUpgradeData)
        {
            currentTurretsUpgrade.Add(item);
        }
        // baseTurrets is indexed with the tab id itself, not the id minus one as backSprites is.
        BaseTurret.transform.Find("TurretImage").GetComponent<Image>().sprite = basicUpgradeDataScript.baseTurrets[_windowId].activeSprite;
        GameObject lockTMP = BaseTurret.transform.Find("lock").gameObject;
        // The base turret's research flag sits at tab id times ten, so tab 3 checks entry 30; the
        // lock shows until that entry is researched.
        if (ReturnResearchUpgradeInfo(_windowId * 10))
        {
            lockTMP.SetActive(false);
        }
        else
        {
            lockTMP.SetActive(true);
        }

        BaseTurret.GetComponent<ButtonTurretID>().Init(this, basicUpgradeDataScript.baseTurrets[_windowId]);

        AssignUpgradeLine(topUpgradeData, true);
        AssignUpgradeLine(downUpgradeData, false);
    }

    /// <summary>
    /// Adds one button per entry to the chosen row: researched entries show their active sprite and
    /// no price, others show their inactive sprite and price.
    /// </summary>
    private void AssignUpgradeLine(BaseUpgrade[] _upgradeDataArray, bool _top)
    {
        GameObject line;
        if (_top)
        {
            line = upgradeTopLine;
        }
        else
        {
            line = upgradeBottomLine;
        }

        foreach (BaseUpgrade item in _upgradeDataArray)
        {
            GameObject Craft = Instantiate(upgradeButtonPrefab);
            Craft.transform.SetParent(line.transform, false);
            GameObject image = Craft.transform.Find("TurretImage").gameObject;
            Sprite craftSprite = null;
            GameObject priceBack = Craft.transform.Find("ImagePriceBack").gameObject;
            if (ReturnResearchUpgradeInfo(item.turretID))
            {
                priceBack.SetActive(false);
                craftSprite = item.activeSprite;
            }
            else
            {
                craftSprite = item.inactiveSprite;
                priceBack.SetActive(true);
                GameObject price = priceBack.transform.Find("UpgradePrice").gameObject;
                if (price != null)
                {
                    price.GetComponent<Text>().text = string.Empty + item.upgradePrice;
                }
            }
            if (image != null)
            {
                image.GetComponent<Image>().sprite = craftSprite;
            }
            GameObject lockObject = Craft.transform.Find("lock").gameObject;
            // The lock hides only when the displayed rank (rank + 1) reaches requestedLevel and
            // the family's base turret, turretID / 10 * 10, is researched; for turret 34 that is
            // entry 30.
            if ((PlayerController.Instance.localPlayer.rank + 1) >= item.requestedLevel && ReturnResearchUpgradeInfo(item.turretID / 10 * 10))
            {
                lockObject.SetActive(false);
            }
            else
            {
                lockObject.SetActive(true);
            }
            Craft.GetComponent<ButtonTurretID>().Init(this, item);
        }
    }

    private bool ReturnResearchUpgradeInfo(int _requestedID)
    {
        // Turret ids index turretIsResearched directly.
        return playerControllerScript.turretIsResearched[_requestedID];
    }

    public void ShowTurretInfo(BaseUpgrade _turret)
    {
        turretInfo.GetComponent<TurretInfo>().Init(_turret);
    }

    public void PlayerPressedUpgradeTurretButton(BaseUpgrade _turret)
    {
        turretToUpgrade = _turret;
        confirmationScript = CallConfirmationWindow();
        // Code 0 asks the player to confirm the price; codes 1 to 4 only show an information
        // panel.
        switch (CanTurretBeResearched(_turret))
        {
            case 0:
                confirmationScript.TurretUpInit(string.Format(LocalizationManager.instance.GetLocalizedValue("upConfirmText"), _turret.upgradePrice), true, this);
                break;

            case 1:
                confirmationScript.infoInit(LocalizationManager.instance.GetLocalizedValue("upReject_1"), -1);
                break;

            case 2:
                confirmationScript.infoInit(LocalizationManager.instance.GetLocalizedValue("upReject_2"), -1);
                break;

            case 3:
                // Shows the shortfall: price 500 with balance 320 gives 180.
                confirmationScript.infoInit(string.Format(LocalizationManager.instance.GetLocalizedValue("upReject_3"), _turret.upgradePrice - PlayerController.Instance.localPlayer.Balance), -1);
                break;

            case 4:
                // Shows the ranks still missing: requestedLevel 5 at zero-based rank 2 gives 5 - 2
                // - 1 = 2.
                confirmationScript.infoInit(string.Format(LocalizationManager.instance.GetLocalizedValue("upReject_4"), _turret.requestedLevel - PlayerController.Instance.localPlayer.rank - 1), -1);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Checks run in a fixed order and the first failure wins, so a turret whose requested level is
    /// too high returns 4 even if it is already researched.
    /// </summary>
    public int CanTurretBeResearched(BaseUpgrade _turret)
    {
        //4 if level is too low
        if ((PlayerController.Instance.localPlayer.rank + 1) < _turret.requestedLevel)
        {
            return 4;
        }
        //1 if turret is already researched
        if (ReturnResearchUpgradeInfo(_turret.turretID))
        {
            return 1;
        }
        //2 if previous turret is not researched
        if (!DoesPreviousTurretSearched(_turret.turretID))
        {
            return 2;
        }
        //3 if player doesnt have money
        if (PlayerController.Instance.localPlayer.Balance < _turret.upgradePrice)
        {
            return 3;
        }
        //0 if player can buy turret
        return 0;
    }

    public ConfirmationPanelScript CallConfirmationWindow()
    {
        // The panel is parented to the root transform without keeping world position and made last
        // sibling so it draws above the menu; it also becomes the tracked confirmationScript and
        // shows its ShowAd object.
        GameObject TMPObj = Instantiate(confirmationpanelPrefab);
        TMPObj.transform.SetParent(gameObject.transform.root, false);
        TMPObj.transform.SetAsLastSibling();
        confirmationScript = TMPObj.GetComponent<ConfirmationPanelScript>();
        confirmationScript.ShowAd.gameObject.SetActive(true);
        return confirmationScript;
    }

    /// <summary>
    /// Base turrets, ids ending in 0, return false, so an unresearched base turret gets code 2 from
    /// CanTurretBeResearched.
    /// </summary>
    private bool DoesPreviousTurretSearched(int _pressedTurret)
    {
        //check if base turret button
        if (_pressedTurret % 10 == 0)
        {
            return false;
        }

        int _previousTurretId = (_pressedTurret - 1);
        // The previous id is one less, so 23 needs 22 and 21 needs 20, but an id ending in 5 maps
        // its 4 back to the base, so 25 needs 20.
        if (_previousTurretId % 10 == 4)
        {
            _previousTurretId -= 4;
        }

        if (ReturnResearchUpgradeInfo(_previousTurretId))
        {
            return true;
        }
        return false;
    }

    public void PlayerPressedTurretPurchaise()
    {
        // Money is taken through ReturnBalanceChange with a negative amount; nothing else happens
        // when that returns false.
        if (playerControllerScript.ReturnBalanceChange(-turretToUpgrade.upgradePrice))
        {
            if (playerControllerScript.PlayerBoughtTurretUpgrade(turretToUpgrade.turretID))
            {
                // Records the chosen step for the family: turret 23 sets choosenTurets[1] = 3.
                PlayerController.Instance.choosenTurets[turretToUpgrade.turretID / 10 - 1] = turretToUpgrade.turretID % 10;
                DailyTask.Instance.TaskActionDone(TaskAction.BuyUpgrade, turretToUpgrade.turretID, 1);
                PlayerController.Instance.TryToSave();
                // Redraws the current tab so the bought entry shows as researched.
                PressedTopUpgradeButton(lastPressedUpgradesWindow);
                JournalInfoScript.AddJournalInfo("JournalTurretUp", new string[] { LocalizationManager.instance.GetLocalizedValue("Turret_" + turretToUpgrade.turretID / 10), turretToUpgrade.upgradePrice.ToString() });
            }
        }
    }

    /// <summary>
    /// Level
    /// </summary>

    //referrer to levelchoice methods

    public void PlayerChoosedLevelToAttack(int _levID)
    {
        CreateConfirmationWindow(_levID);
    }

    private void CreateConfirmationWindow(int levelToAttack = -1)
    {
        // Spawns the same way as CallConfirmationWindow, but the panel is set up to start a battle
        // on the given level and its ShowAd object is left as the prefab has it.
        GameObject TMPObj = Instantiate(confirmationpanelPrefab);
        TMPObj.transform.SetParent(gameObject.transform.root, false);
        TMPObj.transform.SetAsLastSibling();
        confirmationScript = TMPObj.GetComponent<ConfirmationPanelScript>();
        confirmationScript.BattleStartInit(this, levelToAttack);
    }

    public void UpdateRankIcons()
    {
        int _rank = playerControllerScript.localPlayer.rank;
        topRankDisplayIcon.sprite = rankIcons[_rank];
    }

    public void UpdateDailyTasks()
    {
        // DailyTask is fetched lazily from the PlayerController object; if it is missing, the
        // panel stays empty.
        if (taskScript == null)
        {
            taskScript = PlayerController.Instance.gameObject.GetComponent<DailyTask>();
        }
        foreach (Transform item2 in tasksPanel.transform)
        {
            Destroy(item2.gameObject);
        }
        if (taskScript != null)
        {
            currentTasks = taskScript.ReturnPlayerTasks();
            if (currentTasks != null)
            {
                foreach (TaskDaily item in currentTasks)
                {
                    // Null entries in the task list are skipped.
                    if (item != null)
                    {
                        AddNewTask(item);
                    }
                }
            }
        }
    }

    private void AddNewTask(TaskDaily _task)
    {
        GameObject TMPObj = Instantiate(taskUIPrefab, tasksPanel.transform, false);
        TMPObj.transform.SetAsLastSibling();
        TaskLine tl = TMPObj.GetComponent<TaskLine>();
        // ChangeAvailable is read again for each line as it is built.
        tl.Init(_task, DailyTask.Instance.ChangeAvailable(), taskScript);
    }

    //Journal
    public JournalInfo JournalInfoScript
    {
        get
        {
            if (journalInfoScript == null)
            {
                journalInfoScript = PlayerController.Instance.gameObject.GetComponent<JournalInfo>();
            }

            return journalInfoScript;
        }
    }

    public void UpdateJournalDisplay()
    {
        foreach (Transform item2 in journalPanel.transform)
        {
            Destroy(item2.gameObject);
        }
        if (JournalInfoScript.JournalLines.Count == 0)
        {
            return;
        }
        // Only the first three journal lines get a row.
        for (int i = 0; i < JournalInfoScript.JournalLines.Count; i++)
        {
            if (i < 3)
            {
                GameObject TMPObj = Instantiate(journalLinePrefab, journalPanel.transform, false);
                TMPObj.transform.SetAsLastSibling();
                JournalLine jl = TMPObj.GetComponent<JournalLine>();
                if (jl != null)
                {
                    jl.Init(JournalInfoScript.JournalLines[i]);
                }
            }
        }
    }

    //swipe support
    public void DetecedSwipe(bool _right)
    {
        // Swipes change the star system only while the Level window is open.
        if (Window == MenuWindows.Level)
        {
            GetComponent<SystemSelector>().RequestedSystemChange(_right);
        }
    }

    public void DisplayNewRankLogo(string _rName)
    {
        // The new rank panel is added under this object as last sibling so it covers the menu.
        GameObject TMPObj = Instantiate(newRankPrefab, gameObject.transform, false);
        TMPObj.transform.SetAsLastSibling();

        TMPObj.GetComponent<NewLevelPanelDisplay>().Init(_rName);
    }

    //Store
    public void ConfirmBuyFromStore(string id)
    {
        CallConfirmationWindow().ShopInit(id);
    }

    //Save
    public void SaveGameProgress()
    {
        PlayerController.Instance.TryToSave();
    }
}

// Part of the player: scene "Bridge", the main menu. It holds the per-scene WebManager and
// SoundControl, the PlayerController object (whose first copy lives on across scenes; a later copy
// destroys itself in Awake), and the menu canvas "Canvas" with MainMenuController and its windows.
// The windows of the other jobs are built in the BridgeScene.*.cs files.
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>What the Bridge's builders share.</summary>
    sealed class Bridge
    {
        /// <summary>
        /// The canvas every window builder hangs its panels on; BuildCharacterWindow also fetches
        /// the SmokConstructor from it, so Build adds that component before calling any builder.
        /// </summary>
        public GameObject canvas;
        /// <summary>
        /// The MainMenuController on the canvas, to which the builders wire their buttons by method
        /// name.
        /// </summary>
        public MainMenuController menu;
        /// <summary>The windows in MenuWindows order: Basic, Play, Character, Upgrade, Market, Achievements, Level, Help, Top.</summary>
        public GameObject[] windows;
        /// <summary>
        /// Set by BuildPlayer before the canvas exists; BuildHelpWindow falls back to it when
        /// PlayerController.Instance is null.
        /// </summary>
        public PlayerController player;
        /// <summary>
        /// The AchievementsInfo on the PlayerController object, a separate component from the one
        /// Build adds to the canvas.
        /// </summary>
        public AchievementsInfo playerAchievements;
    }

    static partial class BridgeScene
    {
        /// <summary>
        /// Indexed by window: entry i becomes b.windows[i], so the builders' fixed indices (0
        /// Basic, 1 Play, 2 Character, 3 Upgrade, 7 Help) depend on this order.
        /// </summary>
        static readonly string[] windowNames = { "Basic", "Play", "Character", "Upgrade", "Market", "Achievements", "Level", "Help", "Top" };
        /// <summary>The tab buttons, by PressedFrameBautton id: 7 opens the Level window on the polygon.</summary>
        static readonly string[] tabNames = { "Basic", "Play", "Character", "Upgrade", "Market", "Achievements", "Level", "Polygon", "Help", "Top" };

        /// <summary>
        /// Builds the whole scene in one pass, and the order matters. The canvas components come
        /// before the window builders that look them up, and the windows array exists before any
        /// builder indexes it. BuildBasicWindow runs before BuildCharacterWindow, which parents the
        /// Smork panel under the Basic window's Character placement.
        /// </summary>
        public static void Build()
        {
            var b = new Bridge();
            Common.WebManager();
            Common.SoundControl();
            BuildPlayer(b);

            b.canvas = Ui.Canvas("Canvas");
            b.menu = b.canvas.AddComponent<MainMenuController>();
            MainMenuController menu = b.menu;
            menu.canvas = b.canvas.GetComponent<Canvas>();
            b.canvas.AddComponent<SmokConstructor>();
            b.canvas.AddComponent<UpgradeData>();
            b.canvas.AddComponent<SystemSelector>();
            b.canvas.AddComponent<AchievementsInfo>();
            // Common.Prefab caches by name, so a later Build in the same run gets the same panel
            // asset back rather than a new one.
            menu.confirmationpanelPrefab = Common.ConfirmationPanel();
            menu.inactiveMainMenuButton = Art.Sprite("tab");
            menu.activeMainMenuButton = Art.Sprite("tab_active");

            GameObject top = Ui.Panel(b.canvas, "TopBar");
            // balanceText is set through SetField by reflection, as is rankIcons below, rather
            // than by plain assignment.
            SetField(menu, "balanceText", Ui.Text(top, "Balance"));
            menu.topRankDisplayIcon = Ui.Image(top, "RankIcon");
            // Slot i holds the sprite named rank_i, so the array runs from rank_0 to rank_24.
            var rankIcons = new Sprite[25];
            for (int i = 0; i < rankIcons.Length; i++) rankIcons[i] = Art.Sprite("rank_" + i);
            SetField(menu, "rankIcons", rankIcons);

            GameObject windows = Ui.Panel(b.canvas, "Windows");
            b.windows = new GameObject[windowNames.Length];
            // Every window is a child of the Windows panel; the third argument is true only for i
            // == 0, so Basic is the one built active.
            for (int i = 0; i < windowNames.Length; i++) b.windows[i] = Ui.Panel(windows, windowNames[i], i == 0);
            menu.menuWindows = b.windows;

            GameObject tabs = Ui.Panel(b.canvas, "Tabs");
            // Tab ids are indices into tabNames, not windowNames: Polygon sits at 7, so the Help
            // tab is 8 and Top is 9, while their windows are 7 and 8.
            menu.mainMenuButtons = new GameObject[tabNames.Length];
            for (int i = 0; i < tabNames.Length; i++)
            {
                Button tab = Ui.Button(tabs, tabNames[i], "tab_" + tabNames[i].ToLowerInvariant());
                // Each tab gets three listeners in this order: the UI sound, then
                // PressedFrameBautton with the tab's index, then setButtonsState with the tab's
                // own object; i is passed by value, so each tab keeps its own id.
                tab.On(menu, "PlayUISound", 1).On(menu, "PressedFrameBautton", i).On(menu, "setButtonsState", tab.gameObject);
                menu.mainMenuButtons[i] = tab.gameObject;
            }

            menu.restorePurchaseButton = Ui.Button(b.canvas, "RestorePurchases", "restorePurchases").gameObject;
            // The loading image is built and then hidden at once; the menu keeps the reference so
            // it can switch it on later.
            menu.LevelLoadPreloadImage = Ui.Image(b.canvas, "LevelLoading", Art.Sprite("level_loading")).gameObject;
            menu.LevelLoadPreloadImage.SetActive(false);
            // Built once per run through Common.Prefab; a click on the panel's own Button goes to
            // NewLevelPanelDisplay.PressedBackground.
            menu.newRankPrefab = Common.Prefab("NewRank", go =>
            {
                var panel = go.AddComponent<NewLevelPanelDisplay>();
                go.AddComponent<CanvasGroup>();
                go.AddComponent<Image>().sprite = Art.Sprite("new_rank");
                go.AddComponent<Button>().On(panel, "PressedBackground");
                Ui.Text(go, "Title", "newRank");
                panel.rankDisplyText = Ui.Text(go, "Rank");
            });

            // BuildUpgradeInfo runs before BuildUpgradeWindow, so menu.turretInfo is already set
            // when the Upgrade window is built.
            BuildBasicWindow(b);
            BuildPlayWindow(b);
            BuildCharacterWindow(b);
            BuildUpgradeInfo(b);
            BuildUpgradeWindow(b);
            BuildMarketWindow(b);
            BuildAchievementsWindow(b);
            BuildLevelWindow(b);
            BuildHelpWindow(b);
            BuildTopWindow(b);
        }

        static partial void BuildUpgradeWindow(Bridge b);
        static partial void BuildMarketWindow(Bridge b);
        static partial void BuildAchievementsWindow(Bridge b);
        static partial void BuildLevelWindow(Bridge b);
        static partial void BuildTopWindow(Bridge b);

        /// <summary>Sets a private serialized field, as the inspector does.</summary>
        public static void SetField(object target, string field, object value)
        {
            // Looks the field up on the object's runtime type, public or not; a name that matches
            // no field makes GetField return null, and the SetValue call then throws a
            // NullReferenceException.
            target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public)
                .SetValue(target, value);
        }

        /// <summary>The PlayerController object with its daily tasks, journal, achievements and tutorials.</summary>
        static void BuildPlayer(Bridge b)
        {
            // A root object outside the canvas, holding the player's components together.
            var go = new GameObject("PlayerController");
            b.player = go.AddComponent<PlayerController>();
            go.AddComponent<DailyTask>();
            go.AddComponent<JournalInfo>();
            b.playerAchievements = go.AddComponent<AchievementsInfo>();
            // TH is given the TutorialsHandler on the same object.
            b.player.TH = go.AddComponent<TutorialsHandler>();
            // A new profile has only the machine gun researched.
            b.player.turretIsResearched = new bool[80];
            b.player.turretIsResearched[10] = true;
        }

        /// <summary>The Basic window: the character, the daily tasks, the journal and the level-4 offer.</summary>
        static void BuildBasicWindow(Bridge b)
        {
            MainMenuController menu = b.menu;
            // Window 0 is Basic in windowNames order.
            GameObject w = b.windows[0];
            // BuildCharacterWindow also uses this placement as the parent of the Smork panel, so
            // it must exist before that builder runs.
            menu.smorkBridgePlacement = Ui.Panel(w, "Character");
            menu.characterPanelNameDisplay = Ui.Text(w, "RankName");
            menu.tasksPanel = Ui.Panel(w, "Tasks");
            // Each task line wires its button to PressedChangeCollectButton; of the button's two
            // images, Get is built hidden, so only Change shows at first.
            menu.taskUIPrefab = Common.Prefab("TaskLine", go =>
            {
                var line = go.AddComponent<TaskLine>();
                line.taskText = Ui.Text(go, "Task");
                line.rewardSumm = Ui.Text(go, "Reward");
                line.collectButton = Ui.Button(go, "Button").On(line, "PressedChangeCollectButton");
                line.getImg = Ui.Image(line.collectButton.gameObject, "Get", Art.Sprite("task_get")).gameObject;
                line.changeImg = Ui.Image(line.collectButton.gameObject, "Change", Art.Sprite("task_change")).gameObject;
                line.getImg.SetActive(false);
            });
            menu.journalPanel = Ui.Panel(w, "Journal");
            menu.journalLinePrefab = Common.Prefab("JournalLine", go =>
            {
                go.AddComponent<JournalLine>().textToDisplay = Ui.Text(go, "Text");
            });

            // The offer panel is built hidden, and both Accept and Decline are wired with
            // Shows(offer, false).
            var bonus = b.canvas.AddComponent<BonusForPlayerScript>();
            GameObject offer = Ui.Panel(w, "Offer", false);
            bonus.commercialButton = offer;
            bonus.ifThisTrue = w;
            bonus.lookGameOnPlayStore = Ui.Text(offer, "Text");
            bonus.btnAccept = Ui.Button(offer, "Accept").Shows(offer, false);
            bonus.acceptText = Ui.Text(bonus.btnAccept.gameObject, "Text");
            bonus.btnDecline = Ui.Button(offer, "Decline").Shows(offer, false);
            bonus.rejectText = Ui.Text(bonus.btnDecline.gameObject, "Text");
        }

        /// <summary>The Play window: the campaign's levels, the polygon and survival (level 666).</summary>
        static void BuildPlayWindow(Bridge b)
        {
            // The first two buttons pass tab ids (6 Level, 7 Polygon, as in tabNames) to
            // PressedFrameBautton; Survival bypasses the tabs and passes 666 straight to
            // PlayerChoosedLevelToAttack.
            GameObject w = b.windows[1];
            Ui.Button(w, "Campaign", "campaign").On(b.menu, "PressedFrameBautton", 6);
            Ui.Button(w, "Polygon", "polygon").On(b.menu, "PressedFrameBautton", 7);
            Ui.Button(w, "Survival", "survival").On(b.menu, "PlayerChoosedLevelToAttack", 666);
        }

        /// <summary>The Character window: the wardrobe (SmokConstructor) and the character's eleven wear slots.</summary>
        static void BuildCharacterWindow(Bridge b)
        {
            MainMenuController menu = b.menu;
            // Found on the canvas, where Build added it before any window builder ran.
            SmokConstructor smok = b.canvas.GetComponent<SmokConstructor>();
            GameObject w = b.windows[2];
            menu.smorkCharacterPlacement = Ui.Panel(w, "Character");
            // The Smork panel goes under the Basic window's Character placement, not this
            // window's, so BuildBasicWindow has to have run first.
            menu.smorkPanel = Ui.Panel(menu.smorkBridgePlacement, "Smork");
            smok.wearParts = new GameObject[11];
            for (int i = 0; i < 11; i++)
            {
                // Part i is named after the WearType flag 1 << i: i = 0 gives the value 1, and i =
                // 10 gives 1024. Enum.ToString yields the member's name, or the number when the
                // enum has no member with that value.
                GameObject part = Ui.Make(((WearType)(1 << i)).ToString(), menu.smorkPanel, typeof(Image), typeof(SmokeWear));
                smok.wearParts[i] = part;
            }
            GameObject parts = Ui.Panel(w, "BodyParts");
            smok.bodyPartButtons = new GameObject[11];
            for (int i = 0; i < 11; i++)
            {
                // Button i uses the same flag name as wear part i and calls MakeShowcase with i,
                // so buttons and parts share indices; its sprite name is wear_ plus the lowercased
                // flag name.
                Button button = Ui.Button(parts, ((WearType)(1 << i)).ToString(), "wear_" + ((WearType)(1 << i)).ToString().ToLowerInvariant());
                button.On(smok, "MakeShowcase", i);
                Ui.Image(button.gameObject, "oval", Art.Sprite("oval"));
                smok.bodyPartButtons[i] = button.gameObject;
            }
            smok.showcasePanel = Ui.Panel(w, "Showcase");
            smok.showcaseScrollBar = Ui.Make("Scrollbar", w, typeof(Scrollbar)).GetComponent<Scrollbar>();
            // On each value change the scrollbar passes itself as the argument to ArrowHider.
            smok.showcaseScrollBar.onValueChanged.AddPersistentListener(smok, "ArrowHider", smok.showcaseScrollBar);
            smok.leftArrow = Ui.Image(w, "LeftArrow", Art.Sprite("arrow_left")).gameObject;
            smok.rightArrow = Ui.Image(w, "RightArrow", Art.Sprite("arrow_right")).gameObject;
            Ui.Text(w, "CartLabel", "cartSum");
            smok.summLabelVar = Ui.Text(w, "CartSum").gameObject;
            Ui.Button(w, "Buy", "buyWear").On(smok, "buySelectedWear");
            smok.wearButtonPrefab = Common.Prefab("ClothesButton", go =>
            {
                go.AddComponent<Image>();
                var cb = go.AddComponent<ClothesButton>();
                cb.wearImage = Ui.Image(go, "Wear");
                cb.owningPlank = Ui.Image(go, "Owning").gameObject;
                cb.owningText = Ui.Text(cb.owningPlank, "Text").gameObject.AddComponent<LocalizedText>();
                cb.actionPlank = Ui.Image(go, "Action").gameObject;
                cb.actionText = Ui.Text(cb.actionPlank, "Text").gameObject.AddComponent<LocalizedText>();
                // Three sprites in this order, so whatever indexes owningButtonsSprite gets
                // wear_weared at 0, wear_wear at 1 and wear_price at 2.
                cb.owningButtonsSprite = new[] { Art.Sprite("wear_weared"), Art.Sprite("wear_wear"), Art.Sprite("wear_price") };
                cb.crystallImage = Ui.Image(go, "Crystal", Art.Sprite("crystal")).gameObject;
            });
        }

        /// <summary>The upgrade window's info panel (MainMenuController.Init resets it each time).</summary>
        static void BuildUpgradeInfo(Bridge b)
        {
            // Built hidden under window 3 (Upgrade) and handed to the menu as turretInfo at the
            // end.
            GameObject panel = Ui.Panel(b.windows[3], "TurretInfo", false);
            var info = panel.AddComponent<TurretInfo>();
            info.turretImage = Ui.Image(panel, "Image");
            info.nameText = Ui.Text(panel, "Name");
            info.priceText = Ui.Text(panel, "Price");
            info.rankText = Ui.Text(panel, "Rank");
            info.researchedText = Ui.Text(panel, "Researched");
            Button buy = Ui.Button(panel, "Buy", "upgradeBuy");
            info.buyButton = buy.gameObject.AddComponent<ButtonTurretID>();
            // PlayClick runs before PressedBuyButton, and both go to the ButtonTurretID added to
            // the buy button itself.
            buy.On(info.buyButton, "PlayClick").On(info.buyButton, "PressedBuyButton");
            b.menu.turretInfo = panel;
        }

        /// <summary>The Help window: music and sound volumes, the language, and the game reset.</summary>
        static void BuildHelpWindow(Bridge b)
        {
            // Window index 7 is Help, although the Help tab's id is 8.
            GameObject w = b.windows[7];
            var sound = w.AddComponent<SoundBehaviour>();
            sound.musicSlider = Ui.Slider(w, "Music", "music");
            sound.musicSlider.onValueChanged.AddPersistentListener(sound, "ChangingMusicSlider", null);
            sound.soundSlider = Ui.Slider(w, "Sound", "sound");
            sound.soundSlider.onValueChanged.AddPersistentListener(sound, "ChangingSoundSlider", null);
            // The language button calls the PlayerController that lives on (this scene's copy on a first start).
            PlayerController player = PlayerController.Instance != null ? PlayerController.Instance : b.player;
            Ui.Button(w, "Language", "language").On(sound, "PlayClick").On(player, "ChangeLanguage");
            // A new question each press, as the game asks its others (the panel destroys itself when it closes).
            Ui.Button(w, "Reset", "reset").On(sound, "PlayClick").onClick.AddListener(() => b.menu.CallConfirmationWindow().RestartInit());
        }
    }
}

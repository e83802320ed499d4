// Part of the player: scene "StartGame", the battle. It holds the main camera looking down on the
// field, the field's collider (Terrain), the per-scene WebManager and SoundControl, the canvas with
// the battle background, the HUD (level, energy, health), the turret buttons, the speed toggle, the
// X-mark and pause buttons and the major screens (pause panel, end-of-battle screen), the object
// tagged DataBase (DBUnits, DBLevel, Level), the GameController, InputTouches (gestures, guide lines,
// drag image) and the HealthBars holder. The prefabs a battle loads are in BattlePrefabs.cs.
//
// The DataBase object is made before the GameController: DBLevel.Start (which finds DBUnits) has to
// run before GameController.Start loads the level's waves, and the turret buttons DBUnits makes in
// its Awake have to listen to the energy before GameController.Start first sets it.
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    static partial class Scenes
    {
        static partial void RegisterBattle()
        {
            Engine.RegisterScene("StartGame", BattleScene.Build);
            BattlePrefabs.Register();
        }
    }

    static class BattleScene
    {
        /// <summary>The level constants of the scene's Level: the rest between waves and before the first.</summary>
        public const float RestTime = 5f, LevelStartRest = 10f;

        static void Set(object target, string field, object value) { BridgeScene.SetField(target, field, value); }

        public static void Build()
        {
            // The camera looks down on the field at 70 degrees (the health bars are turned the same
            // way); GameController.Awake sets its place and size for the screen's shape.
            var cameraObject = new GameObject("Main Camera") { tag = "MainCamera" };
            var camera = cameraObject.AddComponent<Camera>();
            camera.orthographic = true;
            cameraObject.transform.position = new Vector3(-5.1f, 14f, -2.6f);
            cameraObject.transform.rotation = Quaternion.Euler(70f, 0f, 0f);

            Common.WebManager();
            Common.SoundControl();

            // The ground: cells x -9..-1, z 0..4 are the field; the collider reaches past them to the
            // spawn line (x 1) and the base (x -10) so that every tap on the ground hits it.
            var terrain = new GameObject("Terrain") { tag = "Terrain" };
            var ground = terrain.AddComponent<BoxCollider>();
            ground.center = new Vector3(-5f, -0.05f, 2f);
            ground.size = new Vector3(16f, 0.1f, 8f);

            new GameObject("HealthBars");

            GameObject canvas = Ui.Canvas("Canvas");
            Ui.Image(canvas, "BacgroundImage");

            // The HUD
            GameObject hudObject = Ui.Panel(canvas, "HUD");
            var hud = hudObject.AddComponent<UIHUD>();
            Set(hud, "LevelInfo", Ui.Text(hudObject, "Level"));
            Ui.Image(hudObject, "EnergyIcon", Art.Sprite("energy"));
            Set(hud, "energyDisplay", Ui.Text(hudObject, "Energy"));
            Ui.Image(hudObject, "HealthIcon", Art.Sprite("health"));
            Set(hud, "healthDisplay", Ui.Text(hudObject, "Health"));
            GameObject turretButtons = Ui.Panel(canvas, "TurretButtons");

            // The major screens: pause, end of battle, wait
            GameObject windows = Ui.Panel(canvas, "Windows");
            windows.AddComponent<CanvasGroup>();
            var screens = windows.AddComponent<UIMajorScreensDisplay>();
            BuildMajorScreens(screens, windows);

            var dataBase = new GameObject("DataBase") { tag = "DataBase" };
            var units = dataBase.AddComponent<DBUnits>();
            var dbLevel = dataBase.AddComponent<DBLevel>();
            var level = dataBase.AddComponent<Level>();
            level.restTime = RestTime;
            level.levelStartRest = LevelStartRest;
            dbLevel.level = level;
            units.healthBarsSet = BattlePrefabs.HealthBar();
            Set(units, "mainCam", camera);
            Set(units, "canvas", canvas.GetComponent<Canvas>());
            Set(units, "canvasButtonsSet", turretButtons);
            Set(units, "TurretButon", TurretButton());
            Set(units, "dBLevelScript", dbLevel);

            var gameController = new GameObject("GameController").AddComponent<GameController>();
            Set(gameController, "hudScript", hud);
            Set(gameController, "dBUnitsScript", units);
            Set(gameController, "dBLevelScript", dbLevel);
            gameController.Windows = windows;
            gameController.uIMajorScreensDisplay = screens;

            // The speed toggle, the X-mark and the pause button over the field
            Toggle speed = Ui.Toggle(hudObject, "Speed");
            speed.GetComponent<Image>().sprite = Art.Sprite("speed_x3");
            speed.onValueChanged.AddPersistentListener(gameController, "ChangeGameSpeed", null);
            Set(gameController, "GameSpeedChanger", speed);
            Ui.Button(hudObject, "XMark", null, Art.Sprite("x_mark")).On(gameController, "ActivateXMark");
            Ui.Button(hudObject, "Pause", null, Art.Sprite("pause")).On(screens, "DisplayPauseScreen");

            // The touches on the field, the guide lines of a drag and the dragged turret's image
            var input = new GameObject("InputTouches");
            input.AddComponent<IT_Gesture>();
            var manager = input.AddComponent<GameInputManager>();
            Set(manager, "DBUnitsScript", units);
            Set(manager, "VerticalLine", GuideLine(input, "VerticalLine", new Vector3(0.05f, 0.01f, 5f)));
            Set(manager, "HorizontalLine", GuideLine(input, "HorizontalLine", new Vector3(9f, 0.01f, 0.05f)));
            Set(manager, "Img", Common.Prefab("DragImage", go => go.AddComponent<Image>()).GetComponent<Image>());
        }

        static GameObject GuideLine(GameObject parent, string name, Vector3 scale)
        {
            var line = new GameObject(name);
            line.transform.SetParent(parent.transform, false);
            line.transform.localScale = scale;
            line.AddComponent<SpriteRenderer>().sprite = Art.Sprite("guide_line");
            line.SetActive(false);
            return line;
        }

        /// <summary>A turret button: its picture, its price and the border of the chosen turret.</summary>
        static GameObject TurretButton()
        {
            return Common.Prefab("TurretButton", go =>
            {
                go.AddComponent<Image>().sprite = Art.Sprite("turret_button");
                var action = go.AddComponent<ButtonAction>();
                go.AddComponent<Button>().On(action, "PressedTurretButton");
                GameObject border = Ui.Image(go, "Border", Art.Sprite("turret_button_border")).gameObject;
                border.SetActive(false);
                Set(action, "border", border);
                Set(action, "pic", Ui.Image(go, "Pic"));
                Set(action, "price", Ui.Text(go, "Price"));
            });
        }

        static void BuildMajorScreens(UIMajorScreensDisplay screens, GameObject windows)
        {
            // The loading screen of a battle (nothing here shows it).
            screens.starterScreen = Ui.Panel(windows, "StarterScreen", false);
            Image back = Ui.Image(screens.starterScreen, "Back", Art.Sprite("battle_loading_en"));
            back.gameObject.AddComponent<LocalizedImage>().sprites = new[] { Art.Sprite("battle_loading_ru"), Art.Sprite("battle_loading_en") };

            GameObject pause = Ui.Panel(windows, "PausePanel");
            pause.AddComponent<Image>().sprite = Art.Sprite("panel");
            Ui.Text(pause, "Title", "pause");
            Ui.Button(pause, "Resume", "resume").On(screens, "PressedNextLevel");
            Ui.Button(pause, "Restart", "restart").On(screens, "PressedRestartLevel");
            Ui.Button(pause, "Menu", "toMenu").On(screens, "PressedCloseEndBattleWindow");
            screens.PausePanel = pause;

            GameObject end = Ui.Panel(windows, "BattleEndScreen");
            end.AddComponent<Image>().sprite = Art.Sprite("panel");
            screens.battleEndScreen = end;
            screens.victoryLogo = Ui.Image(end, "Victory", Art.Sprite("victory")).gameObject;
            screens.looseLogo = Ui.Image(end, "Defeat", Art.Sprite("defeat")).gameObject;
            screens.starsPanel = Ui.Panel(end, "Stars");
            screens.starsPrefab = Common.Prefab("Star", go => go.AddComponent<Image>().sprite = Art.Sprite("star"));

            GameObject reward = Ui.Panel(end, "RewardPanel");
            screens.rewardPanel = reward;
            screens.receivedExperienceText = Ui.Text(reward, "Experience");
            GameObject rewards = Ui.Panel(reward, "rewards");
            screens.rewardLevelPanel = RewardLine(rewards, "RewardLevel", "reward_rank");
            RewardLine(rewards, "RewardNewTurret", "reward_turret");
            screens.rewardUpgradePanel = RewardLine(rewards, "RewardUpgrade", "reward_upgrade");
            screens.rewardAchivePanel = RewardLine(rewards, "RewardAchieve", "reward_achievement");

            GameObject crystals = Ui.Panel(end, "CrystalPanel");
            Ui.Image(crystals, "Icon", Art.Sprite("crystal"));
            screens.rewardCrystalPanel = crystals;
            screens.receivedCrystalsText = Ui.Text(crystals, "Crystals");
            screens.displayVideoButton = Ui.Button(end, "Video", "watchVideo", Art.Sprite("video")).On(screens, "PressedDisplayVideo");

            screens.nextLevelButton = Ui.Button(end, "NextLevel", "nextLevel").On(screens, "PressedNextLevel");
            Ui.Button(end, "Restart", "restart").On(screens, "PressedRestartLevel");
            Ui.Button(end, "Menu", "toMenu").On(screens, "PressedCloseEndBattleWindow");

            GameObject wait = Ui.Image(windows, "WaitScreen", Art.Sprite("level_loading")).gameObject;
            screens.WaitScreenPanel = wait;
        }

        /// <summary>A reward line of the end screen (hidden until the battle's end shows it).</summary>
        static GameObject RewardLine(GameObject parent, string name, string sprite)
        {
            GameObject line = Ui.Image(parent, name, Art.Sprite(sprite)).gameObject;
            Ui.Text(line, "Text");
            line.SetActive(false);
            return line;
        }
    }
}

// Part of the player: the Bridge's Achievements window: the achievements (each Achieve value with
// three growing thresholds and a sprite a level) on the menu's and the PlayerController's
// AchievementsInfo, the bronze, silver and gold grids, the icon prefab and the detail panel with
// its frame that MainMenuController.PressedAchievementIcon opens next to the pressed icon.
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    static partial class BridgeScene
    {
        /// <summary>The three thresholds of each Achieve value, in enum order.</summary>
        static readonly int[][] achievementLevels =
        {
            new[] { 100, 1000, 10000 },   // DestroyEnemies
            new[] { 2, 5, 8 },            // TurretMaxUpgrade
            new[] { 60, 600, 3600 },      // SpeedUp
            new[] { 5, 10, 20 },          // PlayerRank
            new[] { 1, 3, 5 },            // LevelsBeaten
            new[] { 10, 60, 150 },        // CollectedStars
            new[] { 1000, 10000, 100000 },// CollectedEnergy
            new[] { 50, 500, 2000 },      // GunsBuilt
            new[] { 1, 5, 15 },           // ClothesBought
            new[] { 20, 200, 1000 },      // PsychoBuilt
            new[] { 2000, 20000, 100000 },// CollectedCrystals
            new[] { 10, 100, 500 },       // TurretsDigged
            new[] { 20, 200, 1000 },      // RocketsBuilt
            new[] { 10, 50, 100 },        // GetTop
            new[] { 20, 200, 1000 },      // SlowerBuilt
            new[] { 20, 200, 1000 },      // ElectroBuilt
            new[] { 20, 200, 1000 },      // PVOBuilt
            new[] { 20, 200, 1000 },      // GeneratorsBuilt
            new[] { 500, 2000, 5000 },    // WavesSurvived
        };

        static Achievement[] Achievements()
        {
            var list = new Achievement[achievementLevels.Length];
            for (int i = 0; i < list.Length; i++)
            {
                var id = (Achieve)i;
                list[i] = new Achievement
                {
                    ID = id,
                    name = id.ToString(),
                    levelCount = (int[])achievementLevels[i].Clone(),
                    levelSprite = new[] { Art.Sprite("ach_" + id + "_1"), Art.Sprite("ach_" + id + "_2"), Art.Sprite("ach_" + id + "_3") },
                };
            }
            return list;
        }

        static partial void BuildAchievementsWindow(Bridge b)
        {
            MainMenuController menu = b.menu;
            GameObject w = b.windows[5];
            SetField(b.canvas.GetComponent<AchievementsInfo>(), "achievements", Achievements());
            SetField(b.playerAchievements, "achievements", Achievements());

            string[] grids = { "Bronze", "Silver", "Gold" };
            menu.achivementsGrid = new GameObject[grids.Length];
            for (int i = 0; i < grids.Length; i++) menu.achivementsGrid[i] = Ui.Make(grids[i], w, typeof(GridLayoutGroup));

            menu.achievementIconprefab = Common.Prefab("AchievementIcon", go =>
            {
                go.AddComponent<Image>();
                go.AddComponent<UIAchievementButton>();
            });
            menu.achievementDisplayPrefab = Common.Prefab("AchievementDisplay", go =>
            {
                go.GetComponent<RectTransform>().sizeDelta = new Vector2(600f, 300f);
                var display = go.AddComponent<UIAchievementDisplay>();
                display.bg = Ui.Image(go, "Background", Art.Sprite("achievement_panel"));
                display.img = Ui.Image(go, "Icon");
                display.nameText = Ui.Text(go, "Name");
                display.descrText = Ui.Text(go, "Description");
                display.barbg = Ui.Image(go, "BarBack", Art.Sprite("achievement_bar_back"));
                display.bar = Ui.Image(go, "Bar", Art.Sprite("achievement_bar"));
                display.bar.type = Image.Type.Filled;
            });
            menu.framePrefab = Common.Prefab("AchievementFrame", go =>
            {
                go.GetComponent<RectTransform>().sizeDelta = new Vector2(120f, 120f);
                go.AddComponent<Image>().sprite = Art.Sprite("achievement_frame");
            });
        }
    }
}

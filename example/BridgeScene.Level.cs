// Part of the player: the Bridge's Level window (SystemSelector on the menu canvas): the planets
// (their map ids), the planet's name, the arrows between planets, the panel of level buttons and
// the LevelChoice button prefab with its number and three stars.
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    static partial class BridgeScene
    {
        /// <summary>
        /// Fourteen planets of ten levels (levelEndStars keeps 140 levels); their maps repeat the five
        /// map placeholders (maps/0..4).
        /// </summary>
        const int planetCount = 14;
        const int mapCount = 5;

        /// <summary>The polygon's levels: ids -1 .. -polygonLevelCount (Levels.csv has their rows).</summary>
        const int polygonLevelCount = 5;

        static partial void BuildLevelWindow(Bridge b)
        {
            GameObject w = b.windows[6];
            SystemSelector selector = b.canvas.GetComponent<SystemSelector>();
            selector.planets = new int[planetCount];
            for (int i = 0; i < planetCount; i++) selector.planets[i] = i % mapCount;
            selector.polygonLevels = polygonLevelCount;

            selector.planetNameText = Ui.Text(w, "PlanetName");
            Button left = Ui.Button(w, "LeftArrow", null, Art.Sprite("arrow_left"));
            left.On(b.menu, "PlayUISound", 0).On(selector, "RequestedSystemChange", false);
            selector.leftArrow = left.gameObject;
            Button right = Ui.Button(w, "RightArrow", null, Art.Sprite("arrow_right"));
            right.On(b.menu, "PlayUISound", 0).On(selector, "RequestedSystemChange", true);
            selector.rightArrow = right.gameObject;
            selector.levelsPanel = Ui.Panel(w, "Levels");
            selector.levelsPanel.AddComponent<GridLayoutGroup>();

            selector.levelChoicePrefab = Common.Prefab("LevelChoice", go =>
            {
                go.AddComponent<Image>().sprite = Art.Sprite("level_button");
                var choice = go.AddComponent<LevelChoice>();
                go.AddComponent<Button>().On(choice, "PressedButton");
                choice.levelNumberText = Ui.Text(go, "Number");
                choice.stars = new GameObject[3];
                for (int i = 0; i < 3; i++) choice.stars[i] = Ui.Image(go, "Star" + (i + 1), Art.Sprite("star")).gameObject;
            });
        }
    }
}

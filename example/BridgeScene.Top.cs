// Part of the player: the Bridge's Top window, the leaderboard. TopPage asks the rating server (through
// WebManager) for the chosen type's list when the window opens and when a type button is pressed;
// each line is a ToplistLine (rank, name, score, platform icon), the player's own last line apart.
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    static partial class BridgeScene
    {
        /// <summary>The rating types, as WebManager posts them and TopPage's buttons are named.</summary>
        static readonly string[] ratingTypes = { "survival", "achscore", "stars", "crystals" };

        static partial void BuildTopWindow(Bridge b)
        {
            GameObject w = b.windows[8];
            var top = w.AddComponent<TopPage>();
            GameObject types = Ui.Panel(w, "Types");
            top.Buttons = new GameObject[ratingTypes.Length];
            for (int i = 0; i < ratingTypes.Length; i++)
            {
                Button button = Ui.Button(types, ratingTypes[i], "top_" + ratingTypes[i]);
                button.On(b.menu, "PlayUISound", 0).On(top, "PressedButton", ratingTypes[i]);
                top.Buttons[i] = button.gameObject;
            }
            top.TopList = Ui.Panel(w, "TopList");
            top.PlayerRankLine = Ui.Panel(w, "PlayerRankLine");
            top.PlayerLine = Common.Prefab("ToplistLine", go =>
            {
                go.AddComponent<Image>();
                var line = go.AddComponent<ToplistLine>();
                line.rank = Ui.Text(go, "Rank");
                line.playername = Ui.Text(go, "Name");
                line.score = Ui.Text(go, "Score");
                line.image = Ui.Image(go, "Platform");
                // The platform icons: "ios" first, every other platform second.
                line.sprites = new[] { Art.Sprite("platform_ios"), Art.Sprite("platform_android") };
            });
        }
    }
}

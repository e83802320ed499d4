// Part of the player: the Bridge's Upgrade window (MainMenuController's upgrade section): the
// upgrade trees of the seven turrets (UpgradeData), their tabs, the base turret, the two lines of
// upgrade buttons and the window's background. The TurretInfo panel is built in BridgeScene.cs.
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    static partial class BridgeScene
    {
        /// <summary>
        /// Prices in crystals and one-based ranks along the top (n1-n4) and bottom (n5-n8) lines of
        /// turret type 1 (upgrades open at rank 5, with the "upgrades" tutorial); type n adds
        /// (n-1) * 200 crystals and n-1 ranks.
        /// </summary>
        static readonly int[] topPrices = { 500, 1000, 2000, 3000 }, bottomPrices = { 700, 1500, 2500, 4000 };
        static readonly int[] topRanks = { 5, 6, 8, 10 }, bottomRanks = { 6, 7, 9, 11 };

        static BaseUpgrade Upgrade(int id, int price, int rank)
        {
            return new BaseUpgrade
            {
                turretID = id,
                upgradePrice = price,
                requestedLevel = rank,
                activeSprite = Art.Sprite("turret_" + id),
                inactiveSprite = Art.Sprite("turret_" + id + "_off"),
            };
        }

        /// <summary>One line of a tree: ids n*10+first .. n*10+first+3.</summary>
        static BaseUpgrade[] UpgradeLine(int n, int first, int[] prices, int[] ranks)
        {
            var line = new BaseUpgrade[4];
            for (int i = 0; i < 4; i++) line[i] = Upgrade(n * 10 + first + i, prices[i] + (n - 1) * 200, ranks[i] + n - 1);
            return line;
        }

        static partial void BuildUpgradeWindow(Bridge b)
        {
            MainMenuController menu = b.menu;
            GameObject w = b.windows[3];

            UpgradeData data = b.canvas.GetComponent<UpgradeData>();
            data.machinegunTop = UpgradeLine(1, 1, topPrices, topRanks);
            data.machinegunDown = UpgradeLine(1, 5, bottomPrices, bottomRanks);
            data.generatorTop = UpgradeLine(2, 1, topPrices, topRanks);
            data.generatorDown = UpgradeLine(2, 5, bottomPrices, bottomRanks);
            data.rocketTop = UpgradeLine(3, 1, topPrices, topRanks);
            data.rocketDown = UpgradeLine(3, 5, bottomPrices, bottomRanks);
            data.antiAirTop = UpgradeLine(4, 1, topPrices, topRanks);
            data.antiAirDown = UpgradeLine(4, 5, bottomPrices, bottomRanks);
            data.slowerTop = UpgradeLine(5, 1, topPrices, topRanks);
            data.slowertDown = UpgradeLine(5, 5, bottomPrices, bottomRanks);
            data.energoTop = UpgradeLine(6, 1, topPrices, topRanks);
            data.energoDown = UpgradeLine(6, 5, bottomPrices, bottomRanks);
            data.psychoTop = UpgradeLine(7, 1, topPrices, topRanks);
            data.psychoDown = UpgradeLine(7, 5, bottomPrices, bottomRanks);
            data.baseTurrets = new BaseUpgrade[8];
            for (int n = 1; n <= 7; n++) data.baseTurrets[n] = Upgrade(n * 10, 0, 1);

            menu.backSprite = Ui.Image(w, "Background");
            menu.backSprites = new Sprite[7];
            for (int n = 1; n <= 7; n++) menu.backSprites[n - 1] = Art.Sprite("upgrade_back_" + n);

            GameObject tabs = Ui.Panel(w, "Turrets");
            menu.topUpgradeButtons = new GameObject[7];
            for (int n = 1; n <= 7; n++)
            {
                Button tab = Ui.Button(tabs, "Turret" + n, "Turret_" + n);
                Ui.Image(tab.gameObject, "ImageTray", Art.Sprite("turret_tab_" + n));
                Ui.Image(tab.gameObject, "ImageInact", Art.Sprite("turret_tab_" + n + "_off"));
                tab.On(menu, "PressedTopUpgradeButton", n);
                menu.topUpgradeButtons[n - 1] = tab.gameObject;
            }

            GameObject baseTurret = Ui.Make("BaseTurret", w, typeof(Image), typeof(Button), typeof(ButtonTurretID));
            Ui.Image(baseTurret, "TurretImage");
            Ui.Image(baseTurret, "lock", Art.Sprite("lock"));
            baseTurret.GetComponent<Button>().On(baseTurret.GetComponent<ButtonTurretID>(), "PressedThisButton");
            menu.BaseTurret = baseTurret;

            menu.upgradeTopLine = Ui.Panel(w, "TopLine");
            menu.upgradeBottomLine = Ui.Panel(w, "BottomLine");
            menu.upgradeButtonPrefab = Common.Prefab("UpgradeButton", go =>
            {
                go.AddComponent<Image>();
                var button = go.AddComponent<Button>();
                var id = go.AddComponent<ButtonTurretID>();
                Ui.Image(go, "TurretImage");
                Image priceBack = Ui.Image(go, "ImagePriceBack", Art.Sprite("price_back"));
                Ui.Text(priceBack.gameObject, "UpgradePrice");
                Ui.Image(go, "lock", Art.Sprite("lock"));
                button.On(id, "PressedThisButton");
            });

            // The info panel (built first) draws over the window.
            menu.turretInfo.transform.SetAsLastSibling();
        }
    }
}

// The main menu's screens (upgrades, wardrobe, achievements, daily tasks, journal, tutorials, rank,
// the level-4 offer) through the player's scenes, then the rules they rest on.
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The tests drive the player by scripts and then read state from the PlayerController,
/// MainMenuController and DailyTask singletons, so each assertion sees whatever the latest start
/// left in them.
/// </summary>
public class MenuScreensTests
{
    /// <summary>
    /// This is read on every use rather than stored, so a test that starts the player again sees
    /// the current Instance.
    /// </summary>
    static PlayerController P { get { return PlayerController.Instance; } }

    /// <summary>A new profile in the main menu, its welcome tutorial closed.</summary>
    static GamePlayer Menu(string folder = null)
    {
        // The script waits 4 seconds for the loader to reach the menu, accepts the welcome
        // tutorial panel, then lets one more tenth of a second pass; a fresh folder is made unless
        // a test passes one to reuse a profile.
        GamePlayer g = Play.Start(folder ?? Play.NewFolder(), "wait 4\nclick ConfirmationPanel(Clone)/Accept\nwait 0.1");
        // This fails at once if the start logged an exception, before the test's own steps can
        // hide where it came from.
        Assert.Empty(Engine.Exceptions);
        return g;
    }

    static string Notice(GamePlayer g, string click)
    {
        // The click script is expected to raise a confirmation panel; the screen is captured while
        // it is up, then accepted so the next step starts with no panel, and the captured text is
        // returned for message checks.
        g.RunScript(click);
        string screen = g.Run("show");
        g.Run("click ConfirmationPanel(Clone)/Accept");
        return screen;
    }

    [Fact]
    public void UpgradesAnswerEachCaseAndABuyResearchesTheUpgrade()
    {
        GamePlayer g = Menu();
        // The first top-line upgrade of the base machine gun (turret_10) is locked and priced at
        // 500.
        g.RunScript("click Tabs/Upgrade\nclick TopLine/UpgradeButton(Clone)");
        string s = g.Run("show");
        Assert.Contains("BaseTurret/TurretImage: [turret_10]", s);
        Assert.Contains("TopLine/UpgradeButton(Clone)/ImagePriceBack/UpgradePrice: \"500\"", s);
        Assert.Contains("TopLine/UpgradeButton(Clone)/lock: [lock]", s);
        Assert.Contains("TurretInfo/Name: \"Machine gun 1\"", s);
        Assert.Contains("Your rank is too low: 4 more ranks needed.", Notice(g, "click TurretInfo/Buy"));

        // The rank is set straight on the player data so the same upgrade passes its rank check
        // and reaches the price confirmation.
        P.localPlayer.rank = 9;
        g.RunScript("click Tabs/Upgrade\nclick TopLine/UpgradeButton(Clone)\nclick TurretInfo/Buy");
        Assert.Contains("Research this upgrade for 500 crystals?", g.Run("show"));
        g.RunScript("click ConfirmationPanel(Clone)/Accept\nclick Tabs/Basic");
        s = g.Run("show");
        // The starting 1000 crystals minus the 500 price leaves 500, and the journal records the
        // purchase.
        Assert.Contains("Balance: \"500\"", s);
        Assert.Contains("Journal/JournalLine(Clone)/Text: \"Machine gun upgraded for 500 crystals.\"", s);
        // Slot 11 is the upgrade just bought, the same id whose turret_11 image the button shows
        // next.
        Assert.True(P.turretIsResearched[11]);
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "save", "SaveData.sav")));

        g.RunScript("click Tabs/Upgrade\nclick TopLine/UpgradeButton(Clone)");
        Assert.Contains("TopLine/UpgradeButton(Clone)/TurretImage: [turret_11]", g.Run("show"));
        // Each refusal is checked in turn: buying the same upgrade again, the bottom-line upgrade
        // with only 500 crystals left, and a Turret2 upgrade whose earlier step is not researched.
        Assert.Contains("already researched", Notice(g, "click TurretInfo/Buy"));
        Assert.Contains("Not enough crystals: 200 more needed.", Notice(g, "click BottomLine/UpgradeButton(Clone)\nclick TurretInfo/Buy"));
        Assert.Contains("Research the previous upgrade first.", Notice(g, "click Turrets/Turret2\nclick TopLine/UpgradeButton(Clone)\nclick TurretInfo/Buy"));

        // The next battle's machine gun is the upgrade: its stats (damage 6 + 1) and its look.
        Assert.Contains("button turret 11 Reinforced machine gun: price 40", BattleTests.Battle(g).Split('\n'));
        // Picking the only turret button and tapping the field at (-4, 2) builds one gun; the next
        // line requires exactly one Turret in the units database.
        g.RunScript("click TurretButtons/TurretButton(Clone)\ntap -4 2");
        Turret gun = Object.FindObjectOfType<DBUnits>().UnitsDB.OfType<Turret>().Single();
        Assert.Equal(7f, gun.damage);
        // The built gun's sprite is the researched upgrade's, not the base turret_10.
        Assert.Equal("turret_11", gun.unitObj.GetComponent<TurretController>().TurretImage.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void WardrobeCartsBuysAndDiscardsUnboughtWear()
    {
        GamePlayer g = Menu();
        // A cap goes into the hat slot, and the second body button is clicked twice; the second
        // click does not take the body off. CartSum 450 is the 150 cap plus 300 for that body.
        g.RunScript("click Tabs/Character\nclick BodyParts/Hat\nclick Showcase/ClothesButton(Clone)\nclick BodyParts/Body\nclick Showcase/ClothesButton(Clone)#2\nclick Showcase/ClothesButton(Clone)#2");
        string s = g.Run("show");
        Assert.Contains("Smork/Hat: [wear_cap]", s);
        Assert.Contains("Smork/Body: [wear_body_blue]", s); // a mandatory slot stays worn
        Assert.Contains("CartSum: \"450\"", s);
        g.RunScript("click Character/Buy");
        Assert.Contains("Buy the selected clothes for 450 crystals?", g.Run("show"));
        // Declining the buy leaves the clothes worn but unpaid, so leaving the tab raises the
        // unpaid-clothes notice.
        g.RunScript("click ConfirmationPanel(Clone)/Decline\nclick Tabs/Basic");
        Assert.Contains("You have unpaid clothes on.", g.Run("show"));
        // Accepting the notice strips the unbought wear and completes the switch to Basic: the hat
        // is gone and cap id 11 is no longer worn.
        g.RunScript("click ConfirmationPanel(Clone)/Accept");
        s = g.Run("show");
        Assert.Equal(MenuWindows.Basic, MainMenuController.Instance.Window);
        Assert.DoesNotContain("Smork/Hat", s);
        Assert.DoesNotContain(11, P.WearedClothes);
        s = g.RunScript("click Tabs/Character\nclick BodyParts/Body\nshow");
        // Without the unpaid blue body, the body slot falls back to the standard green one.
        Assert.Contains("Smork/Body: [wear_body_green]", s);
        Assert.Contains("Showcase/ClothesButton(Clone)/Action/Text: \"Worn\"", s); // the standard body is worn again
        // Clicking the worn mouth does not remove it.
        s = g.RunScript("click BodyParts/Mouth\nclick Showcase/ClothesButton(Clone)\nshow");
        Assert.Contains("Smork/Mouth: [wear_mouth_smile]", s);
        Assert.Contains("Showcase/ClothesButton(Clone)/Action/Text: \"Worn\"", s); // the mouth stays on
        g.RunScript("click Tabs/Basic");

        // With 100 crystals the 150 cap is 50 short, so the buy is refused before any
        // confirmation.
        P.localPlayer.Balance = 100;
        Assert.Contains("Not enough crystals: 50 more needed.", Notice(g, "click Tabs/Character\nclick BodyParts/Hat\nclick Showcase/ClothesButton(Clone)\nclick Character/Buy"));
        P.localPlayer.Balance = 1000;
        // With 1000 crystals the cap is bought: 1000 - 150 = 850, and it is now shown on the Basic
        // window's character.
        g.RunScript("click Character/Buy\nclick ConfirmationPanel(Clone)/Accept\nclick Tabs/Basic");
        s = g.Run("show");
        Assert.Contains("Balance: \"850\"", s);
        Assert.Contains("Basic/Character/Smork/Hat: [wear_cap]", s);
        Assert.True(P.ReturnOwnedWearInfo(11));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AchievementsRaisedInABattleOrInTheMenuAreJournalledCountedAndPosted()
    {
        GamePlayer g = Menu();
        // One daily task counting achievements, aim 2, replaces the generated tasks so each new
        // achievement can be counted.
        DailyTask.Instance.AssignSavedTasks(new[] { new TaskDaily { action = TaskAction.GetAchievement, aim = 2, reward = 300 } });
        g.RunScript("click Tabs/Achievements\nclick Tabs/Basic");
        BattleTests.Win(g); // 2000 crystals collected: Treasurer's first level
        g.RunScript("click BattleEndScreen/Menu\nwait 1\nclick Tabs/Achievements");
        // The battle's Treasurer level counts once toward the task.
        Assert.Equal(1, DailyTask.Instance.ReturnPlayerTasks()[0].result);
        // The first call hands out the new achievement and consumes it, so the second call returns
        // null.
        Assert.Equal(Achieve.CollectedCrystals, P.IsNewAchieveReceived().ID); // a first level is new once
        Assert.Null(P.IsNewAchieveReceived());
        P.localPlayer.destroyedEnemies = 1000; // 100, 1000, 10000: Exterminator's second level
        g.RunScript("click Tabs/Achievements");
        var grids = MainMenuController.Instance.achivementsGrid;
        // After reopening the tab, the first icon in grid 1 is white and the first in grid 2 is
        // not, for Exterminator at 1000 destroyed enemies.
        Assert.Equal(Color.white, grids[1].transform.GetChild(0).GetComponent<Image>().color);
        Assert.NotEqual(Color.white, grids[2].transform.GetChild(0).GetComponent<Image>().color);
        // Reopening the tab counted the Exterminator level as the task's second achievement.
        Assert.Equal(2, DailyTask.Instance.ReturnPlayerTasks()[0].result);
        // Treasurer at level 1 gives 2^1 - 1 = 1, Exterminator at level 2 gives 2^2 - 1 = 3, total
        // 4.
        Assert.Equal(1 + 3, P.GetAchieveScore()); // 2^level - 1 each: the score SendResults(1) posts

        g.RunScript("click Bronze/AchievementIcon(Clone)");
        string s = g.Run("show");
        Assert.Contains("AchievementDisplay(Clone)/Name: \"Exterminator\"", s);
        Assert.Contains("Description: \"Destroy 100 enemies.\"", s);
        // The display describes the 100-enemy level, and its bar is full because 1000 is at least
        // 100.
        Assert.Contains("Bar: [achievement_bar] fill 1.00", s);
        // The Space key closes the achievement display.
        g.RunScript("key Space");
        Assert.DoesNotContain("AchievementDisplay", g.Run("show"));

        // The journal: the newest three events, localized with their values.
        g.RunScript("click Tabs/Basic");
        string[] lines = g.Run("show").Split('\n').Where(l => l.Contains("JournalLine")).ToArray();
        // Each journal line keeps the text from its first quote mark, with the surrounding quotes
        // trimmed.
        string[] texts = lines.Select(l => l.Substring(l.IndexOf('"')).Trim().Trim('"')).ToArray();
        // The newest events come first: the two achievements, then the victory that paid 1000
        // crystals.
        Assert.Equal(new[] { "New achievement: Exterminator!", "New achievement: Treasurer!" }, texts.Take(2));
        Assert.Matches(@"^Victory! Experience: \d+, crystals: 1000\.$", texts[2]);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void DailyTasksAdvanceInABattleCollectAndChange()
    {
        GamePlayer g = Menu();
        // These two tasks replace the generated ones: build 5 turrets for 100 and win 2 battles
        // for 150.
        DailyTask.Instance.AssignSavedTasks(new[]
        {
            new TaskDaily { action = TaskAction.BuildTuret, aim = 5, reward = 100 },
            new TaskDaily { action = TaskAction.WinBattles, aim = 2, reward = 150 },
        });
        BattleTests.Win(g);
        string s = g.RunScript("click BattleEndScreen/Menu\nwait 1\nclick Tabs/Basic\nshow");
        // The won battle completes the build task at 5/5, which shows its collect button, and
        // counts one of two wins.
        Assert.Contains("TaskLine(Clone)/Task: \"Build turrets: 5/5\"", s);
        Assert.Contains("TaskLine(Clone)/Button/Get: [task_get]", s);
        Assert.Contains("TaskLine(Clone)#2/Task: \"Win battles: 1/2\"", s);
        s = g.RunScript("click Tasks/TaskLine(Clone)/Button\nshow");
        // Collecting the build task pays 1000 start + 1000 from the battle + 100 reward = 2100,
        // and the task leaves the list.
        Assert.Contains("Balance: \"2100\"", s);
        Assert.DoesNotContain("Build turrets", s);

        s = g.RunScript("click Tasks/TaskLine(Clone)/Button\nshow"); // change "Win battles"
        Assert.DoesNotContain("Win battles", s);
        Assert.DoesNotContain("TaskLine(Clone)/Button", s); // one change a day
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TutorialsShowOnceAsTheyBecomeReady()
    {
        // One folder is kept across two starts, so the record of shown tutorials carries over.
        string folder = Play.NewFolder();
        GamePlayer g = Play.Start(folder);
        // This start skips the Menu helper, so the welcome tutorial is still up.
        Assert.Contains("Welcome, commander!", g.Run("show"));
        g.RunScript("click ConfirmationPanel(Clone)/Accept\nwait 0.1");
        // The polygon tutorial is marked ready, and its training-ground tip appears on a following
        // frame.
        P.TH.TutorialReady("polygon"); // a new turret
        Assert.Contains("training ground", Notice(g, "wait 0.1"));
        P.localPlayer.Experience = 51;
        // Experience passes 50 and then 150 in two assignments, reaching rank 3, which opens the
        // daily tasks tip.
        P.localPlayer.Experience = 151; // rank 3
        Assert.Contains("Daily tasks are open.", Notice(g, "wait 0.1"));
        g.Quit();
        g = Play.Start(folder);
        // After the restart no panel appears: tutorials already shown are not repeated.
        Assert.DoesNotContain("ConfirmationPanel", g.Run("show"));
        P.localPlayer.Experience = 451;
        // Experience passes 450 and then 950, reaching rank 5, which opens the upgrades tip.
        P.localPlayer.Experience = 951; // rank 5
        Assert.Contains("Turret upgrades are open.", Notice(g, "wait 0.1"));
        // Once the upgrades tip is accepted, no further panel follows.
        Assert.DoesNotContain("ConfirmationPanel", g.RunScript("wait 0.1\nshow"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ARankRaisedInBattleIsOnTheEndScreenAndInTheMenuAndItsBannerFadesOnATap()
    {
        GamePlayer g = Menu();
        string s = BattleTests.Win(g); // 66 experience: past 50
        // Key rankname_1 names the rank shown as 2, one above its key index, as the "2 - " prefix
        // below checks.
        string name = LocalizationManager.instance.GetLocalizedValue("rankname_1");
        Assert.Contains("rewards/RewardLevel/Text: \"New rank: " + name + "!\"", s);
        s = g.RunScript("click BattleEndScreen/Menu\nwait 1\nclick Tabs/Basic\nshow");
        Assert.Contains("RankIcon: [rank_1]", s);
        Assert.Contains("RankName: \"2 - " + name + "\"", s);
        // The new-rank banner waits in the menu, and the journal line for the rank sits second.
        Assert.Contains("NewRank(Clone)/Rank: \"" + name + "\"", s);
        Assert.Contains("JournalLine(Clone)#2/Text: \"New rank: " + name + "!\"", s);
        // One tap and a second's wait let the banner fade and leave the screen.
        g.RunScript("click NewRank(Clone)\nwait 1");
        Assert.DoesNotContain("NewRank", g.Run("show"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheLevel4OfferPaysOnceOnAcceptAndClosesOnDecline()
    {
        GamePlayer g = Menu();
        // Reaching level 4 raises the offer within a tenth of a second.
        P.CurrentLevel = 4;
        Assert.Contains("Offer/Text: \"Enjoying the game?", g.RunScript("wait 0.1\nshow"));
        g.RunScript("click Offer/Accept\nwait 0.5");
        // Accepting pays 1000 on top of the starting 1000 and opens a store link carrying
        // details?id=.
        Assert.Equal(2000, P.localPlayer.Balance);
        Assert.Contains(Application.OpenedURLs, u => u.Contains("details?id="));
        Assert.DoesNotContain("Offer", g.Run("show"));

        // A second fresh profile checks that declining closes the offer and pays nothing.
        g = Menu();
        P.CurrentLevel = 4;
        g.RunScript("wait 0.1\nclick Offer/Decline\nwait 0.5");
        Assert.DoesNotContain("Offer", g.Run("show"));
        Assert.Equal(1000, P.localPlayer.Balance);
    }

    [Fact]
    public void UpgradeCodesPutRankFirstRefuseBaseTurretsAndChainTheLowerLineToTheBase()
    {
        Menu();
        MainMenuController m = MainMenuController.Instance;
        // This builds an upgrade with only an id, a price and a required rank for the code checks.
        BaseUpgrade U(int id, int price, int rank) => new BaseUpgrade { turretID = id, upgradePrice = price, requestedLevel = rank };
        // Code 4 means the rank is too low. A new profile's rank 1 is below 2, and this wins over
        // the researched state of turret 10.
        Assert.Equal(4, m.CanTurretBeResearched(U(10, 0, 2)));    // rank first, even when researched
        // Code 2 refuses turret 20 as a base turret.
        Assert.Equal(2, m.CanTurretBeResearched(U(20, 0, 1)));    // a base turret is never bought
        // Code 0: rank 1 is enough, the 1000 price equals the balance, and 15's earlier step is
        // the base turret 10.
        Assert.Equal(0, m.CanTurretBeResearched(U(15, 1000, 1))); // 15 follows the base turret 10
    }

    [Fact]
    public void TheCartLeavesOutStandardAndOwnedWearAndADiscardKeepsThemOn()
    {
        Menu();
        P.PlayerWearedSomeColthes(41, true); // the standard body: free
        P.PlayerWearedSomeColthes(11, true); // cap 150
        P.PlayerWearedSomeColthes(23, true); // armor 600
        // The cart counts 0 for the standard body + 150 for the cap + 600 for the armor = 750.
        Assert.Equal(750, P.getWearCartSumm());
        P.ClothesBought(23);
        P.PlayerWearedSomeColthes(23, false);
        P.PlayerWearedSomeColthes(23, true); // owned: not carted again
        // Once the armor is bought, wearing it again adds nothing, so only the 150 cap remains.
        Assert.Equal(150, P.getWearCartSumm());
        P.discardCartWear();
        // Discarding removes only unbought wear: the cap comes off and the owned armor stays on.
        Assert.False(P.IsItWeared(11));
        Assert.True(P.IsItWeared(23));
    }

    [Fact]
    public void TaskProgressMatchesActionAndObjectAndAnUnfinishedTaskIsNotCollected()
    {
        Menu();
        DailyTask d = DailyTask.Instance;
        d.AssignSavedTasks(new[]
        {
            new TaskDaily { action = TaskAction.WinStars, objectID = 3, aim = 2, reward = 250 },
            new TaskDaily { action = TaskAction.Destroy, aim = 100, reward = 150 },
            new TaskDaily { action = TaskAction.BuyUpgrade, aim = 1, reward = 150 },
        });
        // The WinStars task has objectID 3, so progress reported for object 2 is ignored.
        d.TaskActionDone(TaskAction.WinStars, 2, 1); // two stars don't count
        d.TaskActionDone(TaskAction.WinStars, 3, 5);
        d.TaskActionDone(TaskAction.Destroy, 7, 30);
        TaskDaily[] t = d.ReturnPlayerTasks();
        // Five stars for object 3 leave the result at the aim of 2. Destroy counts 30 although the
        // object is 7, and the upgrade task stays at 0.
        Assert.Equal(new[] { 2, 30, 0 }, t.Select(x => x.result));
        // Collecting an unfinished task keeps it in the list and pays nothing, so the balance
        // stays 1000.
        d.RemoveTask(t[1], true); // unfinished: not collected
        Assert.Equal(3, d.ReturnPlayerTasks().Length);
        Assert.Equal(1000, P.localPlayer.Balance);
    }
}

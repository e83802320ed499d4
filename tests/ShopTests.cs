// Shop, ads, leaderboard and sign-in through the player: a test a job, then the rules (premium
// kept).
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Purchases are answered by the UnityPurchasing.AnswerPaid switch, and leaderboard traffic goes
/// through http_proxy to a local RatingServer, both restored after each job.
/// </summary>
public class ShopTests
{
    /// <summary>
    /// Menu waits out the loader and accepts the welcome tutorial, and Market then opens the shop
    /// tab.
    /// </summary>
    const string Menu = "wait 4\nclick ConfirmationPanel(Clone)/Accept";
    const string Market = Menu + "\nclick Tabs/Market\nwait 0.1";

    /// <summary>
    /// Expected texts are looked up in the current language, so the assertions do not depend on
    /// which language is loaded.
    /// </summary>
    static string L(string key) { return LocalizationManager.instance.GetLocalizedValue(key); }

    static int Balance { get { return PlayerController.Instance.localPlayer.Balance; } }

    /// <summary>Frames until done (the server answers in real time), up to 10 s.</summary>
    internal static void Until(Func<bool> done)
    {
        // Engine frames run with 2 ms sleeps until the condition holds or 10 seconds pass, and the
        // final assert turns a timeout into a failure.
        for (var t = Stopwatch.StartNew(); !done() && t.ElapsedMilliseconds < 10000; Thread.Sleep(2)) Engine.RunFrame();
        Assert.True(done());
    }

    static void Paid(Action job)
    {
        // Purchases are answered as paid only during the job, and the finally block turns this off
        // even if the job throws.
        UnityPurchasing.AnswerPaid = true;
        try { job(); }
        finally { UnityPurchasing.AnswerPaid = false; }
    }

    /// <summary>A rating server the game reaches through http_proxy.</summary>
    internal static void WithServer(Action<RatingServer> job, bool answering = true)
    {
        var server = new RatingServer();
        // The server starts on port 0 and its Port is read afterwards. A non-answering server is
        // stopped at once, so the game's requests find nothing listening.
        server.Start(0);
        if (!answering) server.Stop();
        string proxy = Environment.GetEnvironmentVariable("http_proxy");
        // The previous proxy value is kept and restored in the finally block, along with stopping
        // the server.
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + server.Port);
        try { job(server); }
        finally
        {
            Environment.SetEnvironmentVariable("http_proxy", proxy);
            server.Stop();
        }
    }

    static string Post(RatingServer server, string id, string name, string type, string value)
    {
        // The form uses the game's fields, and its hash covers platform, id, name and value but
        // not type. It is answered in-process by the server and decoded as UTF-8.
        string form = "platform=android&id=" + id + "&name=" + name + "&type=" + type + "&value=" + value
            + "&hash=" + RatingServer.Hash("android", id, name, value);
        return System.Text.Encoding.UTF8.GetString(server.Answer("POST", "/api/rate.php", form, out _));
    }

    [Fact]
    public void EachProductShowsNamePriceAndAnUnpaidBuyNamesIt()
    {
        var player = Play.Start(Play.NewFolder(), Market);
        string market = player.Run("show");
        Assert.Contains("crystal_pack_1/Name: \"" + L("crystal_pack_1") + "\"", market);
        Assert.Contains("crystal_pack_1/Price: \"$4.99\"", market);
        Assert.Contains("crystal_pack_1/Description: \"5500 " + L("crystals") + "\"", market);
        Assert.Contains("remove_ads/Description: \"" + L("remove_ads_description") + "\"", market);

        Assert.Contains(string.Format(L("ConfirmRealBuy"), "Bag of crystals", "$4.99"), player.RunScript("click crystal_pack_1/Buy\nshow"));
        // Without AnswerPaid, the accepted buy fails with a message naming the pack, and the
        // balance stays at 1000.
        Assert.Contains(string.Format(L("PurchseFailed"), L("crystal_pack_1")), player.RunScript("click ConfirmationPanel(Clone)/Accept\nshow"));
        Assert.Equal(1000, Balance);
    }

    [Fact]
    public void APaidCrystalPackAddsItsCrystalsOnceAfterAMenuReloadSavesThemAndWritesTheJournal()
    {
        string folder = Play.NewFolder();
        // The menu is reached again through a level and its pause panel before the market is
        // opened.
        var player = Play.Start(folder, Menu + "\nclick Tabs/Level\nclick Levels/LevelChoice(Clone)\nclick ConfirmationPanel(Clone)/Accept\nwait 0.5"
            + "\nkey Escape\nclick PausePanel/Menu\nwait 1\nclick Tabs/Market\nwait 0.1"); // the Bridge's second Shop
        Paid(() => player.RunScript("click crystal_pack_1/Buy\nclick ConfirmationPanel(Clone)/Accept"));
        // The starting 1000 plus the pack's 5500 gives 6500, added once.
        Assert.Equal(6500, Balance);
        Assert.Contains("Balance: \"6500\"", player.Run("show"));
        // Accepting the success notice reveals the journal line for the 5500 bought crystals.
        Assert.Contains(string.Format(L("crystalsBought"), 5500), player.RunScript("click ConfirmationPanel(Clone)/Accept\nclick Tabs/Basic\nshow"));

        // A restart in the same folder loads 6500 from the save.
        Play.Start(folder, "wait 4");
        Assert.Equal(6500, Balance);
    }

    [Fact]
    public void PaidRemoveAdsMakesTheGamePremiumAndTakesItsLineAway()
    {
        var player = Play.Start(Play.NewFolder(), Market);
        Paid(() => player.RunScript("click remove_ads/Buy\nclick ConfirmationPanel(Clone)/Accept\nwait 0.1"));
        Assert.True(PlayerController.Instance.premium);
        // The market no longer lists remove_ads once the success notice is accepted.
        Assert.DoesNotContain("remove_ads", player.RunScript("click ConfirmationPanel(Clone)/Accept\nshow"));
    }

    [Fact]
    public void TheEndScreensVideoAddsTheBattlesCrystalsAgainWhenItFinishes()
    {
        var player = Play.Start(Play.NewFolder(), Menu);
        BattleTests.Win(player);
        player.RunScript("click BattleEndScreen/Video\nwait 0.5");
        // Half a second in, only the battle's 1000 is added (2000), and the video has not
        // finished.
        Assert.Equal(2000, Balance);
        string shown = player.RunScript("wait 1\nshow");
        // After another second the video ends and adds the battle's 1000 again, reaching 3000, and
        // its button goes away.
        Assert.Equal(3000, Balance);
        Assert.Contains("Crystals: \"" + string.Format(L("gotCrystals"), 1000) + string.Format(L("gotBonus"), 1000) + "\"", shown);
        Assert.DoesNotContain("BattleEndScreen/Video", shown);
        Assert.Contains(string.Format(L("crystalBonus"), 1000), player.RunScript("click BattleEndScreen/Menu\nwait 1\nclick Tabs/Basic\nshow"));
    }

    [Fact]
    public void APremiumGameGetsTheBonusAndHalfTheExperienceMoreWithoutVideo()
    {
        var player = Play.Start(Play.NewFolder(), Market);
        // The two accepts confirm the purchase and then close the success notice.
        Paid(() => player.RunScript("click remove_ads/Buy\nclick ConfirmationPanel(Clone)/Accept\nclick ConfirmationPanel(Clone)/Accept"));
        string shown = BattleTests.Win(player);
        int exp = BattleTests.Get<int>(GameController.Instance, "temporaryExperience");
        // A premium win pays 1000 start + 1000 + 1000 bonus = 3000 with no video. Experience gains
        // half more, with integer halving: 66 becomes 66 + 33.
        Assert.Equal(3000, Balance);
        Assert.Equal(exp + exp / 2, PlayerController.Instance.localPlayer.Experience);
        Assert.Contains("Experience: \"" + string.Format(L("gotEXP"), exp) + string.Format(L("gotBonus"), exp / 2) + "\"", shown);
        Assert.DoesNotContain("BattleEndScreen/Video", shown);
    }

    [Fact]
    public void ResultsArePostedAsTheyChangeAndTopShowsTheChosenListPlayerLast()
    {
        WithServer(server =>
        {
            // A rival scoring 9000 crystals is on the server before the game starts.
            Post(server, "p2", "Rival", "crystals", "9000");
            var player = Play.Start(Play.NewFolder(), Menu + "\nclick Tabs/Achievements\nclick Tabs/Market");
            // The check matches the end of the crystals or other list JSON, where Guest-Player's
            // entry carries the score and android.
            Func<string, string, bool> posted = (type, score) => server.List(type, "android", "Guest-Player").EndsWith("\"score\":\"" + score + "\",\"platform\":\"android\"}]}");
            Until(() => posted("crystals", "1000"));
            Paid(() => player.RunScript("click crystal_pack_1/Buy\nclick ConfirmationPanel(Clone)/Accept\nclick ConfirmationPanel(Clone)/Accept"));
            // After the pack the crystal total is 1000 + 5500 = 6500, and the Treasurer's first
            // level makes the achievement score 1.
            Until(() => posted("crystals", "6500") && posted("achscore", "1")); // 2000 collected: the Treasurer's first level
            BattleTests.Win(player);
            // The win adds 1000, giving 7500, and posts 3 stars.
            Until(() => posted("crystals", "7500") && posted("stars", "3"));
            player.RunScript("click BattleEndScreen/Menu\nwait 1");
            Func<Transform> own = () => GameObject.Find("PlayerRankLine").transform;
            player.Run("click Tabs/Top");
            // The player's own line loads asynchronously, so each tab change waits for it; after
            // the crystals switch it must read 7500.
            Until(() => own().childCount == 1);
            player.Run("click Types/crystals");
            Until(() => own().childCount == 1 && own().GetChild(0).Find("Score").GetComponent<Text>().text == "7500");
            string top = player.Run("show");
            string line = "PlayerRankLine/ToplistLine(Clone)/";
            Assert.Contains("TopList/ToplistLine(Clone)/Name: \"Rival\"", top);
            Assert.Contains("TopList/ToplistLine(Clone)/Score: \"9000\"", top);
            // Behind the rival's 9000, the player's 7500 is ranked 2.
            Assert.Contains(line + "Rank: \"2\"", top);
            Assert.Contains(line + "Platform: [platform_android]", top);
        });
    }

    [Fact]
    public void WithoutAServerTheListStaysEmptyAndTheGameGoesOn()
    {
        WithServer(server =>
        {
            var player = Play.Start(Play.NewFolder(), Menu + "\nclick Tabs/Top");
            // Fifty frames with 10 ms sleeps give the requests about half a second to fail.
            for (int i = 0; i < 50; i++) { Engine.RunFrame(); Thread.Sleep(10); }
            Assert.DoesNotContain("ToplistLine", player.Run("show"));
            // The market tab still opens and no exception was logged, so a missing server does not
            // stop the game.
            Assert.Contains("Tabs/Market: [tab_active]", player.RunScript("click Tabs/Market\nshow"));
            Assert.Empty(Engine.Exceptions);
        }, answering: false);
    }

    [Fact]
    public void PremiumIsKeptInTheSaveAndHidesRemoveAdsOnTheNextStart()
    {
        string folder = Play.NewFolder();
        var player = Play.Start(folder, Market);
        Paid(() => player.RunScript("click remove_ads/Buy\nclick ConfirmationPanel(Clone)/Accept"));
        // Quitting saves premium, which the next start in the same folder reads back.
        player.Run("quit");

        player = Play.Start(folder, "wait 4\nclick Tabs/Market\nwait 0.1");
        Assert.True(PlayerController.Instance.premium);
        string market = player.Run("show");
        // The crystal_pack_3 price shows that the market was filled, so the missing remove_ads
        // line is not just an empty list.
        Assert.Contains("crystal_pack_3/Price", market);
        Assert.DoesNotContain("remove_ads", market);
    }
}

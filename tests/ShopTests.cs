// Shop, ads, leaderboard and sign-in through the player: a test a job, then the rules (hash,
// a crystal pack's amount, premium).
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class ShopTests
{
    const string Menu = "wait 4\nclick ConfirmationPanel(Clone)/Accept";
    const string Market = Menu + "\nclick Tabs/Market\nwait 0.1";

    static string L(string key) { return LocalizationManager.instance.GetLocalizedValue(key); }

    static int Balance { get { return PlayerController.Instance.localPlayer.Balance; } }

    /// <summary>Frames until done (the server answers in real time), up to 10 s.</summary>
    static void Until(Func<bool> done)
    {
        for (var t = Stopwatch.StartNew(); !done() && t.ElapsedMilliseconds < 10000; Thread.Sleep(2)) Engine.RunFrame();
        Assert.True(done());
    }

    static void Paid(Action job)
    {
        UnityPurchasing.AnswerPaid = true;
        try { job(); }
        finally { UnityPurchasing.AnswerPaid = false; }
    }

    /// <summary>A rating server the game reaches through http_proxy.</summary>
    static void WithServer(Action<RatingServer> job, bool answering = true)
    {
        var server = new RatingServer();
        server.Start(0);
        if (!answering) server.Stop();
        string proxy = Environment.GetEnvironmentVariable("http_proxy");
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + server.Port);
        try { job(server); }
        finally
        {
            Environment.SetEnvironmentVariable("http_proxy", proxy);
            server.Stop();
        }
    }

    static string Post(RatingServer server, string id, string name, string type, string value, string hash = null)
    {
        string form = "platform=android&id=" + id + "&name=" + name + "&type=" + type + "&value=" + value
            + "&hash=" + (hash ?? RatingServer.Hash("android", id, name, value));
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
        Assert.Contains(string.Format(L("PurchseFailed"), L("crystal_pack_1")), player.RunScript("click ConfirmationPanel(Clone)/Accept\nshow"));
        Assert.Equal(1000, Balance);
    }

    [Fact]
    public void APaidCrystalPackAddsItsCrystalsSavesThemAndWritesTheJournal()
    {
        string folder = Play.NewFolder();
        var player = Play.Start(folder, Market);
        Paid(() => player.RunScript("click crystal_pack_1/Buy\nclick ConfirmationPanel(Clone)/Accept"));
        Assert.Equal(6500, Balance);
        Assert.Contains("Balance: \"6500\"", player.Run("show"));
        Assert.Contains(string.Format(L("crystalsBought"), 5500), player.RunScript("click ConfirmationPanel(Clone)/Accept\nclick Tabs/Basic\nshow"));

        Play.Start(folder, "wait 4");
        Assert.Equal(6500, Balance);
    }

    [Fact]
    public void PaidRemoveAdsMakesTheGamePremiumAndAskingAgainSaysItIsOwned()
    {
        var player = Play.Start(Play.NewFolder(), Market);
        var removeAds = GameObject.Find("remove_ads").GetComponent<ProductButton>();
        Paid(() => player.RunScript("click remove_ads/Buy\nclick ConfirmationPanel(Clone)/Accept\nwait 0.1"));
        Assert.True(PlayerController.Instance.premium);
        Assert.DoesNotContain("remove_ads", player.RunScript("click ConfirmationPanel(Clone)/Accept\nshow"));

        // Its line is gone; its own question still knows the product is owned.
        Engine.RunFrame(removeAds.AskForPurchaise);
        Assert.Contains(string.Format(L("alreadyHaveNCProduct"), "remove_ads"), player.Run("show"));
    }

    /// <summary>The battle's end screen on a canvas of its own, the video button wired.</summary>
    static UIMajorScreensDisplay EndScreen()
    {
        GameObject Make(string name, GameObject parent, params Type[] types)
        {
            var go = new GameObject(name, typeof(RectTransform));
            if (parent != null) go.transform.SetParent(parent.transform, false);
            foreach (Type t in types) go.AddComponent(t);
            return go;
        }
        GameObject canvas = Make("End", null, typeof(Canvas));
        canvas.SetActive(false);
        var ui = canvas.AddComponent<UIMajorScreensDisplay>();
        ui.PausePanel = Make("Pause", canvas);
        ui.WaitScreenPanel = Make("Wait", canvas);
        GameObject end = ui.battleEndScreen = Make("Screen", canvas);
        ui.starsPanel = Make("Stars", end);
        ui.victoryLogo = Make("Victory", end);
        ui.looseLogo = Make("Lose", end);
        ui.rewardPanel = Make("Reward", end);
        ui.rewardUpgradePanel = Make("RewardUpgrade", Make("rewards", ui.rewardPanel));
        Text Label(string name, GameObject parent) { return Make(name, parent, typeof(Text)).GetComponent<Text>(); }
        ui.receivedExperienceText = Label("Experience", ui.rewardPanel);
        ui.rewardCrystalPanel = Make("Crystals", end);
        ui.receivedCrystalsText = Label("Text", ui.rewardCrystalPanel);
        ui.displayVideoButton = Make("Video", end, typeof(Button)).GetComponent<Button>();
        ui.displayVideoButton.onClick.AddPersistentListener(ui, "PressedDisplayVideo");
        ui.nextLevelButton = Make("Next", end, typeof(Button)).GetComponent<Button>();
        canvas.SetActive(true);
        return ui;
    }

    [Fact]
    public void TheEndScreensVideoAddsTheBattlesCrystalsAgainWhenItFinishes()
    {
        var player = Play.Start(Play.NewFolder(), Menu);
        var ui = EndScreen();
        Engine.RunFrame(() => ui.DisplayEndBattleScreen(true, 200, 300, 0, false, 0, 0));
        player.RunScript("click End/Screen/Video\nwait 0.5");
        Assert.Equal(1000, Balance);
        string shown = player.RunScript("wait 1\nshow");
        Assert.Equal(1300, Balance);
        Assert.Contains("Crystals/Text: \"" + string.Format(L("gotCrystals"), 300) + string.Format(L("gotBonus"), 300) + "\"", shown);
        Assert.DoesNotContain("End/Screen/Video", shown);
        Assert.Contains(string.Format(L("crystalBonus"), 300), player.RunScript("click Tabs/Basic\nshow"));
    }

    [Fact]
    public void APremiumGameGetsTheBonusAndHalfTheExperienceWithoutVideo()
    {
        var player = Play.Start(Play.NewFolder(), Menu);
        PlayerController.Instance.NCWereBought(PurchaseManager.Instance.GetProduct("remove_ads"), true);
        int exp = PlayerController.Instance.localPlayer.Experience;
        Engine.RunFrame(() => EndScreen().DisplayEndBattleScreen(true, 200, 300, 0, false, 0, 0));
        Assert.Equal(1300, Balance);
        Assert.Equal(exp + 100, PlayerController.Instance.localPlayer.Experience);
        Assert.Contains("Experience: \"" + string.Format(L("gotEXP"), 200) + string.Format(L("gotBonus"), 100) + "\"", player.Run("show"));
    }

    [Fact]
    public void ResultsArePostedAndTopShowsTheChosenListPlayerLast()
    {
        WithServer(server =>
        {
            Post(server, "p2", "Rival", "crystals", "5000");
            var player = Play.Start(Play.NewFolder(), Menu);
            Until(() => server.List("crystals", "android", "Guest-Player").Contains("\"score\":\"1000\""));
            Func<Transform> own = () => GameObject.Find("PlayerRankLine").transform;
            player.Run("click Tabs/Top");
            Until(() => own().childCount == 1);
            player.Run("click Types/crystals");
            Until(() => own().childCount == 1 && own().GetChild(0).Find("Score").GetComponent<Text>().text == "1000");
            string top = player.Run("show");
            string line = "PlayerRankLine/ToplistLine(Clone)/";
            Assert.Contains("TopList/ToplistLine(Clone)/Name: \"Rival\"", top);
            Assert.Contains("TopList/ToplistLine(Clone)/Score: \"5000\"", top);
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
            for (int i = 0; i < 50; i++) { Engine.RunFrame(); Thread.Sleep(10); }
            Assert.DoesNotContain("ToplistLine", player.Run("show"));
            Assert.Contains("Tabs/Market: [tab_active]", player.RunScript("click Tabs/Market\nshow"));
            Assert.Empty(Engine.Exceptions);
        }, answering: false);
    }

    [Fact]
    public void WithoutAnAccountTheGamePlaysAndPostsAsGuest()
    {
        WithServer(server =>
        {
            Play.Start(Play.NewFolder(), Menu);
            Assert.False(Social.localUser.authenticated);
            Until(() => server.List("crystals", "android", "Guest-Player").Contains("{\"rank\":\"1\",\"name\":\"Guest-Player\""));
        });
    }

    [Fact]
    public void TheServerTakesOnlyResultsHashedAsTheGameDoesAndKeepsTheBest()
    {
        var web = new GameObject().AddComponent<WebManager>();
        Assert.Equal("900150983CD24FB0D6963F7D28E17F72", web.createMD5("abc"));
        Assert.Equal(web.createMD5("androidp1Ann700"), RatingServer.Hash("android", "p1", "Ann", "700"));

        var server = new RatingServer();
        Assert.Equal("wrong hash", Post(server, "p1", "Ann", "stars", "900", web.createMD5("androidp1Ann9000")));
        Assert.Equal("response", Post(server, "p1", "Ann", "stars", "700"));
        Assert.Equal("response", Post(server, "p1", "Ann", "stars", "500"));
        Assert.Equal("response", Post(server, "p2", "Bob", "stars", "800"));
        string ann = "{\"rank\":\"2\",\"name\":\"Ann\",\"score\":\"700\",\"platform\":\"android\"}";
        Assert.Equal("{\"lines\":[{\"rank\":\"1\",\"name\":\"Bob\",\"score\":\"800\",\"platform\":\"android\"}," + ann + "," + ann + "]}",
            server.List("stars", "android", "p1"));
    }

    [Fact]
    public void EachCrystalPackAddsItsDescriptionsNumberOnceAfterAMenuReload()
    {
        var player = Play.Start(Play.NewFolder(), Menu);
        UnityEngine.SceneManagement.SceneManager.LoadScene("Bridge");
        player.RunScript("wait 1\nclick Tabs/Market\nwait 0.1");
        foreach (string id in new[] { "crystal_pack_00", "crystal_pack_1", "crystal_pack_2", "crystal_pack_3" })
        {
            int before = Balance;
            int amount = int.Parse(PurchaseManager.Instance.GetProduct(id).metadata.localizedDescription);
            Paid(() => player.RunScript("click " + id + "/Buy\nclick ConfirmationPanel(Clone)/Accept\nclick ConfirmationPanel(Clone)/Accept"));
            Assert.Equal(before + amount, Balance);
        }
    }

    [Fact]
    public void PremiumIsKeptInTheSaveAndHidesRemoveAdsOnTheNextStart()
    {
        string folder = Play.NewFolder();
        var player = Play.Start(folder, Market);
        Paid(() => player.RunScript("click remove_ads/Buy\nclick ConfirmationPanel(Clone)/Accept"));
        player.Run("quit");

        player = Play.Start(folder, "wait 4\nclick Tabs/Market\nwait 0.1");
        Assert.True(PlayerController.Instance.premium);
        string market = player.Run("show");
        Assert.Contains("crystal_pack_3/Price", market);
        Assert.DoesNotContain("remove_ads", market);
    }
}

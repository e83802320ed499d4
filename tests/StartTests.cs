// The start and the main menu's own jobs, through the player's scenes and loop.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts the player in a new folder. Restarts reuse that folder to check what the save,
/// the settings or a reset carry over.
/// </summary>
public class StartTests
{
    static string L(string key) { return LocalizationManager.instance.GetLocalizedValue(key); }

    [Fact]
    public void LoaderShowsVersionAndProgressThenTheMenuOpensOnBasic()
    {
        var player = Play.Start(Play.NewFolder(), "wait 1");
        string loader = player.Run("show");
        Assert.Contains("Canvas/Version: \"ver. 1.0\"", loader);
        Assert.Contains("Canvas/Title: \"" + L("initializing") + "\"", loader);
        // Fill reads the number after "fill" on the progress bar line.
        float Fill(string screen) { return float.Parse(System.Text.RegularExpressions.Regex.Match(screen, "Canvas/ProgressBar: .* fill ([0-9.]+)").Groups[1].Value); }
        float fill = Fill(loader);
        // After one second the bar is between about 1/3 and 1/2.
        Assert.InRange(fill, 0.32f, 0.51f); // 2 to 3 s to fill
        // One more second doubles the fill, checked to one decimal place.
        Assert.Equal(2 * fill, Fill(player.RunScript("wait 1\nshow")), 1);

        string menu = player.RunScript("wait 1\nshow");
        Assert.Equal("Bridge", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Contains("Canvas/TopBar/Balance: \"1000\"", menu);
        Assert.Contains("Canvas/Windows/Basic/RankName: \"1 - " + L("rankname_0") + "\"", menu);
        Assert.Contains("Canvas/Tabs/Basic: [tab_active]", menu);
        // Three task lines have text, one for each daily task of a new profile.
        Assert.Equal(3, menu.Split('\n').Count(l => l.StartsWith("Canvas/Windows/Basic/Tasks/") && l.EndsWith("/Task: ") == false && l.Contains("/Task:")));
        Assert.DoesNotContain("Canvas/Windows/Play", menu);
    }

    [Fact]
    public void NewProfileIsSavedOnQuitAndLoadedOnTheNextStart()
    {
        string folder = Play.NewFolder();
        var player = Play.Start(folder);
        Assert.Contains(L("tutorial_welcome"), player.Run("show"));
        Assert.Equal(3, DailyTask.Instance.ReturnPlayerTasks().Length);
        // Accepting the welcome panel, changing the first task and buying the 150 cap give the
        // profile state to compare after the restart.
        player.RunScript("click ConfirmationPanel(Clone)/Accept\nclick Tasks/TaskLine(Clone)/Button\nclick Tabs/Character\nclick BodyParts/Hat"
            + "\nclick Showcase/ClothesButton(Clone)\nclick Character/Buy\nclick ConfirmationPanel(Clone)/Accept\nclick Tabs/Basic\nwait 1");
        string before = player.Run("show");
        // This value is set in memory only, so finding it after the restart shows that quitting
        // saves it.
        PlayerController.Instance.localPlayer.diggedTurrets = 3;
        player.Run("quit");
        Assert.True(File.Exists(Path.Combine(folder, "save", "SaveData.sav")));

        player = Play.Start(folder);
        string after = player.Run("show");
        // The restarted menu prints exactly as before the quit.
        Assert.Equal(before, after);
        // The starting 1000 minus the 150 cap leaves 850.
        Assert.Contains("Canvas/TopBar/Balance: \"850\"", after);
        Assert.Contains("Canvas/Windows/Basic/Journal/JournalLine(Clone)/Text: \"" + string.Format(L("JournalWearBought"), 150) + "\"", after);
        Assert.DoesNotContain(L("tutorial_welcome"), after);
        Assert.Equal(3, PlayerController.Instance.localPlayer.diggedTurrets);
    }

    [Fact]
    public void ASaveFileThatIsNotTheGamesIsRefused()
    {
        string folder = Play.NewFolder();
        Directory.CreateDirectory(Path.Combine(folder, "save"));
        using (var file = File.Create(Path.Combine(folder, "save", "SaveData.sav")))
            new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(file, new System.Collections.ArrayList { 5000 });
        string shown = Play.Start(folder).Run("show");
        Assert.Contains(L("tutorial_welcome"), shown); // a new profile instead
        // The refused file yields the new profile's 1000, not 5000.
        Assert.Equal(1000, PlayerController.Instance.localPlayer.Balance);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TabsOpenTheirWindowAndEscapeAsksToQuit()
    {
        string folder = Play.NewFolder();
        var player = Play.Start(folder, "wait 4\nclick ConfirmationPanel(Clone)/Accept");
        string[] tabs = { "Basic", "Play", "Character", "Upgrade", "Market", "Achievements", "Level", "Polygon", "Help", "Top" };
        // The Polygon tab opens the Level window. Both arrays follow mainMenuButtons order, so
        // index i pairs a tab, its window and its button.
        string[] windows = { "Basic", "Play", "Character", "Upgrade", "Market", "Achievements", "Level", "Level", "Help", "Top" };
        for (int i = 0; i < tabs.Length; i++)
        {
            player.Run("click Tabs/" + tabs[i]);
            Assert.Equal(windows[i], MainMenuController.Instance.menuWindows.Single(w => w.activeSelf).name);
            Assert.Equal("tab_active", MainMenuController.Instance.mainMenuButtons[i].GetComponent<UnityEngine.UI.Image>().sprite.name);
        }
        // Declining the quit prompt keeps the game running; accepting it quits and writes the
        // save.
        player.Run("key Escape");
        Assert.Contains(L("quitConfirm"), player.Run("show"));
        player.Run("click ConfirmationPanel(Clone)/Decline");
        Assert.DoesNotContain(L("quitConfirm"), player.Run("show"));
        player.RunScript("key Escape\nclick ConfirmationPanel(Clone)/Accept");
        Assert.True(player.HasQuit);
        Assert.True(File.Exists(Path.Combine(folder, "save", "SaveData.sav")));
    }

    [Fact]
    public void TheLanguageButtonSwitchesTheTextsAndTheChoiceIsSaved()
    {
        string folder = Play.NewFolder();
        var player = Play.Start(folder, "wait 4\nclick ConfirmationPanel(Clone)/Accept\nclick Tabs/Help");
        string before = LocalizationManager.Localization;
        // The Help button changes the language, and both the tab label and the Basic rank name
        // follow it.
        player.Run("click Help/Language");
        string now = LocalizationManager.Localization;
        Assert.NotEqual(before, now);
        Assert.Contains("Canvas/Tabs/Help/Text: \"" + L("tab_help") + "\"", player.Run("show"));
        Assert.Contains("Basic/RankName: \"1 - " + L("rankname_0") + "\"", player.RunScript("click Tabs/Basic\nshow"));
        player.Run("quit");
        Play.Start(folder);
        // A new start in the same folder keeps the chosen language.
        Assert.Equal(now, LocalizationManager.Localization);
    }

    [Fact]
    public void SlidersSetTheVolumesMuteAtZeroAndAreKeptAcrossStarts()
    {
        string folder = Play.NewFolder();
        var player = Play.Start(folder, "wait 4\nclick Tabs/Help");
        AudioSource music = SoundControl.Instance.mainMusicSource;
        Assert.Equal("mainmenu", music.clip.name);
        Assert.True(music.isPlaying && music.loop);
        player.RunScript("slide Help/Music 0\nslide Help/Sound 0.4");
        // Music at 0 turns music off and stops it, while sound keeps 0.4.
        Assert.True(SoundControl.Instance.MusicIsOff);
        Assert.Contains("music mainmenu, stopped", player.Run("show"));
        Assert.Equal(0.4f, SoundControl.Instance.SoundVolume);
        player.Run("slide Help/Music 0.6");
        Assert.False(SoundControl.Instance.MusicIsOff);
        Assert.Matches(@"music mainmenu, playing, volume 0\.[1-9]", player.Run("show")); // not silent
        player.Run("quit");
        // After a restart the music plays at the slider's 0.6, and sound stays 0.4.
        player = Play.Start(folder);
        Assert.Contains("music mainmenu, playing, volume 0.6", player.Run("show")); // the slider's volume, not its square
        Assert.Equal(0.6f, SoundControl.Instance.MusicVolume);
        Assert.Equal(0.4f, SoundControl.Instance.SoundVolume);
        // A second SoundControl is added and destroyed. A tenth of a second later,
        // SoundControl.Instance is still set.
        Object.Destroy(new GameObject("SoundControl").AddComponent<SoundControl>().gameObject); // a second one goes
        player.Run("wait 0.1");
        Assert.True(SoundControl.Instance != null);
        // Music set to 0 before quitting stays stopped on the next start.
        Play.Start(folder, "wait 4\nclick Tabs/Help\nslide Help/Music 0\nquit");
        Assert.Contains("music mainmenu, stopped", Play.Start(folder).Run("show")); // off stays off
    }

    [Fact]
    public void ResetDeletesTheSaveAndQuitsSoTheNextStartIsANewProfile()
    {
        string folder = Play.NewFolder();
        var player = Play.Start(folder, "wait 4\nclick ConfirmationPanel(Clone)/Accept");
        // A changed balance of 70 is saved by the quit, so the reset's deletion shows in the 1000
        // of the next new profile.
        PlayerController.Instance.localPlayer.Balance = 70;
        player.RunScript("quit");
        player = Play.Start(folder, "wait 4\nclick Tabs/Help\nclick Help/Reset");
        Assert.Contains(L("RESET_text"), player.Run("show"));
        player.Run("click ConfirmationPanel(Clone)/Accept");
        Assert.True(player.HasQuit);
        Assert.False(File.Exists(Path.Combine(folder, "save", "SaveData.sav")));
        Assert.Contains(L("tutorial_welcome"), Play.Start(folder).Run("show"));
        Assert.Equal(1000, PlayerController.Instance.localPlayer.Balance);
    }
}

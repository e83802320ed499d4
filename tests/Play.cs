// The tests' way into the game: a new start of the player (its own scene builders and loop) with
// its own persistent folder, then typed commands and the printed screen.
using System;
using System.IO;
using Example;

static class Play
{
    /// <summary>A new persistent folder (the PlayerPrefs and the save live there).</summary>
    public static string NewFolder()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>Starts the game quietly (no log) in that folder and runs the script; the player is left running.</summary>
    public static GamePlayer Start(string folder, string script = "wait 4", int seed = 1)
    {
        UnityEngine.Debug.Enabled = false;
        GamePlayer player = GamePlayer.Start(folder, seed);
        player.RunScript(script);
        return player;
    }
}

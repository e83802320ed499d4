// The battle (scene StartGame) through the player's scenes: level select, a campaign battle won,
// the projectile, bolt and bash turrets at work, a battle lost, the generator, the auras, speed,
// pause and X-mark, the end screen's buttons, generated levels and survival, the ad offer; then
// the rules the battle rests on.
using System.Globalization;
using System.Linq;
using System.Reflection;
using Example;
using UnityEngine;
using Xunit;

public class BattleTests
{
    static PlayerController P { get { return PlayerController.Instance; } }
    static GameController GC { get { return GameController.Instance; } }
    /// <summary>
    /// FindGameObjectWithTag runs on every read, so after a scene change this returns the database
    /// object of the scene now loaded.
    /// </summary>
    static DBUnits Units { get { return GameObject.FindGameObjectWithTag("DataBase").GetComponent<DBUnits>(); } }
    static string L(string key) { return LocalizationManager.instance.GetLocalizedValue(key); }
    /// <summary>
    /// GetField finds public or non-public instance fields only; for a misspelt name it returns
    /// null and GetValue throws, so the test fails at the read.
    /// </summary>
    internal static T Get<T>(object o, string field) { return (T)o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o); }

    /// <summary>
    /// Gives a new save folder, waits four seconds, accepts the confirmation panel that appears at
    /// start and lets 0.1 s pass, leaving the player on the menu.
    /// </summary>
    static GamePlayer Menu() { return Play.Start(Play.NewFolder(), "wait 4\nclick ConfirmationPanel(Clone)/Accept\nwait 0.1"); }

    /// <summary>From the menu: the Level window (or the polygon), a level's button, accept, half a second of battle.</summary>
    internal static string Battle(GamePlayer g, string button = "LevelChoice(Clone)", string open = "click Tabs/Level")
    {
        // The level window is opened by the open script: the Level tab by default, the Polygon tab
        // or extra RightArrow clicks when a caller passes them.
        g.RunScript(open + "\nclick Levels/" + button + "\nclick ConfirmationPanel(Clone)/Accept\nwait 0.5");
        // Checked here so a battle that did not start fails at this line rather than in a later
        // assertion.
        Assert.Equal("StartGame", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        return g.Run("show");
    }

    /// <summary>Runs the battle until the end screen shows (at most limit seconds); returns the screen.</summary>
    static string ToTheEnd(GamePlayer g, int limit = 400)
    {
        // t counts scripted seconds in steps of 5, so the default limit of 400 allows at most 80
        // waits; if the screen never shows, the last view is returned and the caller's assertions
        // fail.
        for (int t = 0; t < limit && !g.Run("show").Contains("BattleEndScreen"); t += 5) g.Run("wait 5");
        return g.Run("show");
    }

    /// <summary>From the menu: level 1-1 won by five machine guns, one a lane; returns the end screen.</summary>
    internal static string Win(GamePlayer g)
    {
        Battle(g);
        // Builds five click-and-tap pairs, e.g. "click TurretButtons/TurretButton(Clone)\ntap -5
        // 0\n" for z 0, one per lane 0 to 4, then turns on the speed toggle so the battle ends in
        // fewer frames.
        g.RunScript(string.Concat(Enumerable.Range(0, 5).Select(z => "click TurretButtons/TurretButton(Clone)\ntap -5 " + z + "\n")) + "toggle HUD/Speed");
        string s = ToTheEnd(g);
        Assert.Contains("BattleEndScreen/Victory", s);
        return s;
    }

    static string Place(params string[] turretsAndCells)
    {
        // Even indices are button names and odd ones cell coordinates:
        // Place("TurretButton(Clone)", "-4 0") gives "click TurretButtons/TurretButton(Clone)\ntap
        // -4 0\n".
        return string.Concat(turretsAndCells.Select((s, i) => i % 2 == 0 ? "click TurretButtons/" + s + "\n" : "tap " + s + "\n"));
    }

    [Fact]
    public void LevelWindowShowsPlanetsLevelsStarsAndThePolygon()
    {
        GamePlayer g = Menu();
        string s = g.RunScript("click Tabs/Level\nshow");
        Assert.Contains("Level/PlanetName: \"" + L("planet") + " 1\"", s);
        // Only lines ending in "(button)" are level buttons, so child labels such as Number are
        // not counted; a planet shows ten.
        Assert.Equal(10, s.Split('\n').Count(l => l.Contains("Levels/LevelChoice(Clone)") && l.EndsWith("(button)")));
        Assert.Contains("LevelChoice(Clone)#10/Number: \"10\"", s);
        Assert.DoesNotContain("Star", s);
        Assert.DoesNotContain("Arrow", s);

        // Setting stars straight on the profile does not redraw the open window, so the script
        // below leaves and reopens the Level tab.
        for (int i = 0; i < 9; i++) P.localPlayer.levelEndStars[i] = 2;
        s = g.RunScript("click Tabs/Basic\nclick Tabs/Level\nshow");
        Assert.Contains("LevelChoice(Clone)/Star2: [star]", s);
        Assert.DoesNotContain("LevelChoice(Clone)/Star3", s);
        Assert.DoesNotContain("Arrow", s); // the last level has none: the next planet stays shut
        // A star on the tenth level opens the second planet, whose own unplayed levels keep its
        // RightArrow hidden.
        P.localPlayer.levelEndStars[9] = 1;
        s = g.RunScript("click Tabs/Basic\nclick Tabs/Level\nshow");
        Assert.Contains("LevelChoice(Clone)#10/Star1: [star]", s);
        s = g.RunScript("click RightArrow\nshow");
        Assert.Contains("PlanetName: \"" + L("planet") + " 2\"", s);
        Assert.Contains("LeftArrow", s);
        Assert.DoesNotContain("RightArrow", s);

        s = g.RunScript("click Tabs/Polygon\nshow");
        Assert.Contains("PlanetName: \"" + L("polygon") + "\"", s);
        Assert.Equal(5, s.Split('\n').Count(l => l.Contains("Levels/LevelChoice(Clone)") && l.EndsWith("(button)")));
        s = g.RunScript("click Levels/LevelChoice(Clone)#3\nshow");
        Assert.Contains("ConfirmationPanel(Clone)/Text: \"" + L("ConfirmBattle") + "\"", s);
        s = g.RunScript("click ConfirmationPanel(Clone)/Accept\nwait 1\nshow");
        // Polygon levels are stored as negative numbers: its third button gives CurrentLevel -3.
        Assert.Equal(-3, P.CurrentLevel);
        Assert.Contains("HUD/Level: \"" + L("polygon") + "\"", s);
        Assert.Contains("BacgroundImage: [99]", s);
        // Engine.Exceptions gathers what the game threw during the frames, so each test ends by
        // requiring that none were thrown.
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void LevelOneOneIsWonByTurretsOnTheLanesAndPaysItsRewards()
    {
        GamePlayer g = Menu();
        // The level's data is loaded while this culture is set, so the assertion on 3.5 below
        // shows the parse does not depend on the decimal separator.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE"); // a phone whose decimals take a comma
        string s = Battle(g);
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Assert.Equal(3.5f, Units.ReturnTurret(10).fireDistance); // TurretsConfig's "3.5"
        Assert.Contains("HUD/Level: \"" + L("level") + "  1-1\"", s);
        Assert.Contains("HUD/Energy: \"250\"", s);
        Assert.Contains("HUD/Health: \"100\"", s);
        Assert.Contains("button turret 10 Machine gun: price 40", s.Split('\n'));
        // A tap with no turret chosen places nothing, and with the machine gun chosen a tap at x
        // 0.5 places nothing either, so the energy stays 250.
        s = g.RunScript("tap -4 2\nclick TurretButtons/TurretButton(Clone)\ntap 0.5 2\nshow");
        // Removing "button turret" leaves only placed turrets' lines to search.
        Assert.DoesNotContain("turret 10", s.Replace("button turret", ""));
        Assert.Contains("HUD/Energy: \"250\"", s);
        // The machine gun stays chosen through the two taps that missed, so this third tap places
        // it.
        s = g.RunScript("tap -4 -0.8\ntap -4 2\nshow"); // below the field first: no cell there
        Assert.DoesNotContain("cell -4 0", s);
        Assert.Contains("turret 10 Machine gun (gun) cell -4 2 health 60", s);
        // One machine gun: 250 - 40 = 210.
        Assert.Contains("HUD/Energy: \"210\"", s);
        s = g.RunScript(Place("TurretButton(Clone)", "-4 0", "TurretButton(Clone)", "-4 1", "TurretButton(Clone)", "-4 3", "TurretButton(Clone)", "-4 4", "TurretButton(Clone)", "-7 2") + "show");
        // Five more at 40 each: 210 - 200 = 10.
        Assert.Contains("HUD/Energy: \"10\"", s);
        // 10 is below the price of 40, so the button is shown grey.
        Assert.Contains("button turret 10 Machine gun: price 40, grey", s);

        var lanes = new System.Collections.Generic.HashSet<string>();
        for (int t = 0; t < 400 && !s.Contains("BattleEndScreen"); t += 2)
        {
            s = g.RunScript("wait 2\nshow");
            // Takes the one character after " lane " in each enemy line, so by the end the set
            // holds every lane an enemy walked in.
            foreach (string l in s.Split('\n').Where(l => l.StartsWith("enemy "))) lanes.Add(l.Substring(l.IndexOf(" lane ") + 6, 1));
        }
        Assert.Equal(5, lanes.Count);
        // Read before leaving the battle, while the GameController still holds them.
        int exp = Get<int>(GC, "temporaryExperience"), health = GC.Playerhealth;
        Assert.True(P.localPlayer.destroyedEnemies > 10);
        Assert.Contains("BattleEndScreen/Victory: [victory]", s);
        // Stars by health left: 100 gives three, 75 to 99 two, less one; e.g. 80 gives two.
        Assert.Equal(health == 100 ? 3 : health >= 75 ? 2 : 1, s.Split('\n').Count(l => l.Contains("Stars/Star(Clone)")));
        Assert.Contains("Experience: \"" + string.Format(L("gotEXP"), exp) + "\"", s);
        Assert.Contains("Crystals: \"" + string.Format(L("gotCrystals"), 1000) + "\"", s);
        Assert.Contains("RewardNewTurret/Text: \"" + string.Format(L("JournalNewTurret"), L("Turret_2")) + "\"", s);
        Assert.True(P.turretIsResearched[20]);

        s = g.RunScript("click BattleEndScreen/Menu\nwait 1\nshow");
        // The menu's balance after the battle's 1000 crystals.
        Assert.Contains("Balance: \"2000\"", s);
        Assert.Contains("Levels/LevelChoice(Clone)/Star1: [star]", s);
        Assert.Contains(string.Format(L("JournalWin"), exp, 1000), g.RunScript("click Tabs/Basic\nshow"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void RocketsAndAntiAirBlastWhereTheyLandTheBoltFlashesAndTheBasherSlowsAndStuns()
    {
        GamePlayer g = Menu();
        // The Level window opens on this planet, so the tenth button below is level 4-10.
        P.localPlayer.lastFightPlanet = 3;
        foreach (int id in new[] { 30, 40, 50, 55, 60 }) P.turretIsResearched[id] = true; // 55: the slower's bash line
        string s = Battle(g, "LevelChoice(Clone)#10"); // 4-10: Sappers and Drones come first
        Assert.Contains("button turret 50 Basher: price 70", s.Split('\n'));
        // Buttons #2 to #5 are the turrets researched above, in button order; together they bring
        // the energy to 135.
        s = g.RunScript(Place("TurretButton(Clone)#2", "-5 1", "TurretButton(Clone)#3", "-5 3", "TurretButton(Clone)#4", "-5 2", "TurretButton(Clone)#5", "-5 0") + "show");
        Assert.Contains("HUD/Energy: \"135\"", s);
        var blasts = new System.Collections.Generic.HashSet<string>();
        var bolts = new System.Collections.Generic.HashSet<GameObject>();
        bool slowed = false, stunned = false;
        // One frame per pass; the loop stops once both blast types, a slow, a stun and a bolt back
        // in its pool have all been seen.
        for (int f = 0; f < 60 * 180 && !(blasts.Count == 2 && slowed && stunned && bolts.Any(b => !b.activeSelf)); f++) // at most 3 min
        {
            // Health and the unexploded projectiles are taken before the frame so that this
            // frame's hits and landings can be told apart afterwards.
            var hp = Units.UnitsDB.OfType<Enemy>().ToDictionary(e => e, e => e.unitHP);
            var flying = Object.FindObjectsOfType<ProjectileController>().Where(p => !p.Explosion.activeSelf).ToArray();
            Engine.RunFrame();
            foreach (ProjectileController p in flying.Where(p => p.Explosion.activeSelf)) // landed in this frame: hurt what is near
                if (hp.Keys.Any(e => e.unitHP < hp[e] && e.flying == (p.type == "aa") && Vector3.Distance(e.unitObj.transform.position, p.transform.position) <= 1.8f))
                    blasts.Add(p.type);
            // The set holds each GameObject once, so a pooled bolt reused for several flashes is
            // counted once.
            bolts.UnionWith(Object.FindObjectsOfType<FPUniversalDespawner>().Select(b => b.gameObject));
            slowed |= hp.Keys.Any(e => e.slowed);
            stunned |= hp.Keys.Any(e => e.bashed);
        }
        Assert.Equal(new[] { "aa", "rocket" }, blasts.OrderBy(t => t));
        Assert.True(slowed && stunned);
        // Single requires that exactly one bolt object was ever seen.
        Assert.True(bolts.Single() != null && !bolts.Single().activeSelf); // the one bolt, back in its pool
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void EnemiesThatGetPastTakeTheBaseAndADefeatPaysHalfTheExperience()
    {
        GamePlayer g = Menu();
        Battle(g);
        // One machine gun in the middle lane cannot hold the level, so the enemies reach the base.
        g.RunScript(Place("TurretButton(Clone)", "-2 2"));
        string s = ToTheEnd(g);
        int exp = Get<int>(GC, "temporaryExperience");
        Assert.True(exp > 0);
        Assert.Contains("HUD/Health: \"0\"", s);
        Assert.Contains("BattleEndScreen/Defeat: [defeat]", s);
        // Integer halving: experience of 15 would show 7.
        Assert.Contains("Experience: \"" + string.Format(L("gotEXP"), exp / 2) + "\"", s);
        Assert.DoesNotContain("Star(Clone)", s);
        Assert.DoesNotContain("CrystalPanel", s);
        Assert.Contains("NextLevel: (button, off)", s);
        // The new profile had no experience before, so its total is exactly the halved payout.
        Assert.Equal(exp / 2, P.localPlayer.Experience);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void EndScreenGoesToTheNextLevelRestartsAndGoesBackToTheMenu()
    {
        GamePlayer g = Menu();
        // A star on level 1-1 makes the next level open even after this defeat.
        P.localPlayer.levelEndStars[0] = 1;
        Battle(g);
        // Damage of 100 takes all the health and ends the battle without fighting it.
        GC.ReceiveDamageToPlayer(100); // as if the enemies got past
        // The two seconds let the end screen appear before its button is clicked.
        string s = g.RunScript("wait 2\nclick BattleEndScreen/Restart\nwait 1\nshow");
        Assert.Contains("HUD/Level: \"" + L("level") + "  1-1\"", s);
        Assert.Contains("HUD/Health: \"100\"", s);
        Assert.DoesNotContain("BattleEndScreen", s);
        GC.ReceiveDamageToPlayer(100);
        s = g.RunScript("wait 2\nclick BattleEndScreen/NextLevel\nwait 1\nshow");
        Assert.Contains("HUD/Level: \"" + L("level") + "  1-2\"", s);
        // Level 1-2 starts with its own energy of 260.
        Assert.Contains("HUD/Energy: \"260\"", s);
        GC.ReceiveDamageToPlayer(100);
        s = g.RunScript("wait 2\nclick BattleEndScreen/Menu\nwait 1\nshow");
        Assert.Equal("Bridge", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal(MenuWindows.Level, MainMenuController.Instance.Window);
        // 139 is the last campaign level's number.
        P.CurrentLevel = 139;
        P.localPlayer.levelEndStars[139] = 1;
        Assert.False(P.NextLevelAvailable()); // the campaign's last level has none
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void GeneratorsBallFliesToTheCounterWhenTappedAndAddsItsEnergy()
    {
        GamePlayer g = Menu();
        P.turretIsResearched[20] = true;
        Battle(g, "LevelChoice(Clone)#2");
        // The generator (button #2) costs 40, and 4.5 s lets it make its first ball.
        string s = g.RunScript(Place("TurretButton(Clone)#2", "-6 2") + "wait 4.5\nshow");
        Assert.Contains("HUD/Energy: \"210\"", s);
        string ball = s.Split('\n').Single(l => l.StartsWith("energy ball"));
        // The ball's line holds its energy, 15, then the screen point to tap; the rest of the line
        // is passed straight to tap.
        Assert.StartsWith("energy ball 15 tap ", ball);
        s = g.RunScript("tap " + ball.Substring("energy ball 15 tap ".Length) + "\nwait 1\nshow");
        // 210 + 15 = 225.
        Assert.Contains("HUD/Energy: \"225\"", s);
        Assert.DoesNotContain("energy ball", s);
        Assert.Equal(15, P.localPlayer.totalCollectedEnergy);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void PsychoAuraBuffsItsNeighboursAndTheHealerHealsTheEnemiesAroundIt()
    {
        GamePlayer g = Menu();
        for (int n = 2; n <= 7; n++) P.turretIsResearched[n * 10] = true;
        Battle(g);
        // The aura turret (#7) at -6 2; one gun beside it at -5 2 and another two cells off at -3
        // 2.
        string s = g.RunScript(Place("TurretButton(Clone)#7", "-6 2", "TurretButton(Clone)", "-5 2", "TurretButton(Clone)", "-3 2") + "wait 1\nshow");
        Assert.Contains("turret 10 Machine gun (gun) cell -5 2 health 60 buffed +1.8 damage", s);
        // Matching a whole line shows the farther gun carries no buff text.
        Assert.Contains("turret 10 Machine gun (gun) cell -3 2 health 60", s.Split('\n'));

        // Escape opens the pause panel, whose Menu button leaves the battle for the next one.
        g.RunScript("key Escape\nclick PausePanel/Menu\nwait 1");
        Battle(g, "LevelChoice(Clone)#5", "click Tabs/Polygon"); // the polygon's fifth level brings Menders (8) and Rhinos (12)
        // The Mender sits in lane 2 next to one Rhino; the second Rhino is alone in lane 4.
        Units.InstantiateEnemy(8, new Vector3(-3f, 0f, 2f));
        Units.InstantiateEnemy(12, new Vector3(-3.5f, 0f, 2f));
        Units.InstantiateEnemy(12, new Vector3(-3.5f, 0f, 4f));
        s = g.RunScript("wait 2\nshow");
        // 244 to 246 against the lone Rhino's 240 shows the healing reaches only enemies near the
        // Mender.
        Assert.Matches("enemy 12 Rhino \\(immune\\) at -[0-9.]+ 2 lane 2 health 24[4-6]", s);
        Assert.Matches("enemy 12 Rhino \\(immune\\) at -[0-9.]+ 4 lane 4 health 240", s);
        Assert.Matches("enemy 8 Mender \\(ground\\) at -[0-9.]+ 2 lane 2 health 100", s);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SpeedPauseAndXMarkDoWhatTheySay()
    {
        GamePlayer g = Menu();
        Battle(g);
        g.RunScript(Place("TurretButton(Clone)", "-3 2"));
        // Time.time is game time; at speed 3 one scripted second adds about three.
        float t = Time.time;
        g.RunScript("toggle HUD/Speed\nwait 1");
        Assert.Equal(3f, Time.timeScale);
        Assert.InRange(Time.time - t, 2.9f, 3.1f);
        g.RunScript("toggle HUD/Speed");
        Assert.Equal(1f, Time.timeScale);

        string s = g.RunScript("key Escape\nshow");
        Assert.Contains("PausePanel/Resume", s);
        t = Time.time;
        // While paused Time.time does not move at all.
        g.Run("wait 1");
        Assert.Equal(t, Time.time);
        s = g.RunScript("key Escape\nwait 1\nshow");
        Assert.DoesNotContain("PausePanel", s);
        Assert.True(Time.time > t);

        // The X-mark removes the tapped turret, is counted in diggedTurrets and is off again after
        // one use.
        s = g.RunScript("click HUD/XMark\ntap -3 2\nwait 0.1\nshow");
        Assert.DoesNotContain("cell -3 2", s);
        Assert.Equal(1, P.localPlayer.diggedTurrets);
        Assert.False(GC.xMarkActive);

        g.RunScript(Place("TurretButton(Clone)", "-3 1"));
        Units.InstantiateEnemy(0, new Vector3(-1f, 0f, 3f));
        // The battle ends here, with one enemy still on the field.
        GC.ReceiveDamageToPlayer(100);
        GC.ReceiveDamageToPlayer(5); // a second hit after the end
        g.Run("wait 2");
        Assert.Equal(2f, P.localPlayer.speedUpTime, 1); // the speed-up is counted once
        Assert.Empty(Units.UnitsDB.OfType<Turret>());
        Assert.NotEmpty(Units.UnitsDB.OfType<Enemy>()); // the enemies left on the field are still tracked
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void CampaignLevelsLoadTheirCsvRowsAndAreNoStrongerThanTheGeneratedRuleAtTheirPlace()
    {
        GamePlayer g = Menu();
        Battle(g);
        Level level = Units.GetComponent<Level>();
        for (int id = 0; id < 50; id++)
        {
            // Each campaign id is loaded the way a battle loads it, then compared with
            // LevelCreator's row for the same id.
            GC.TryToLoadWaveSave(id); // from Levels/Level{id}.bytes
            LevelSave row = new LevelCreator().GetLevelSave(id);
            Assert.Equal(id, row.levelID);
            Assert.Equal(row.startEnergy, Get<int>(GC, "gameStartEnergy"));
            Assert.Equal(row.maxStr, Get<int>(level, "maxStr"));
            Assert.Equal(row.levelDuration, Get<int>(level, "maxDur"));
            Assert.Equal(row.priorities, level.Priorities);
            // The bound grows with the id: id 0 allows 910, id 49 allows 1547.
            Assert.True(row.maxStr <= (id + 70) * 13, "level " + id); // no jump into level 50's (50 + 70) * 13
        }
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void GeneratedLevelsAndSurvivalBuildTheirWavesAndSurvivalPaysItsExperience()
    {
        GamePlayer g = Menu();
        // With the first fifty levels won, planets up to the sixth are open; five RightArrow
        // clicks reach it and its first button is level 50.
        for (int i = 0; i < 50; i++) P.localPlayer.levelEndStars[i] = 1;
        string s = Battle(g, "LevelChoice(Clone)", "click Tabs/Level" + string.Concat(Enumerable.Repeat("\nclick RightArrow", 5)));
        Assert.Equal(50, P.CurrentLevel);
        Assert.Contains("HUD/Level: \"" + L("level") + "  6-1\"", s);
        Assert.Contains("HUD/Energy: \"120\"", s);
        Level level = Units.GetComponent<Level>();
        Assert.Equal(1560, Get<int>(level, "maxStr")); // (50 + 70) * 13
        Assert.Equal(250, Get<int>(level, "maxDur"));
        Assert.InRange(level.Priorities.Count(p => p > 0), 8, 12);
        // 1560 / 10 = 156.
        Assert.Equal(156f, Level.currentSTR); // a tenth of maxStr

        // Survival is offered first at a rank too low: the panel's text asks for rank 15 and its
        // only button, Accept, leaves the player on the Bridge.
        g.RunScript("key Escape\nclick PausePanel/Menu\nwait 1\nclick Tabs/Play\nclick Play/Survival");
        Assert.Contains("ConfirmationPanel(Clone)/Text: \"" + L("survive15") + "\"", s = g.Run("show"));
        Assert.DoesNotContain("ConfirmationPanel(Clone)/Decline", s);
        g.RunScript("click ConfirmationPanel(Clone)/Accept\nwait 1");
        Assert.Equal("Bridge", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);

        P.localPlayer.rank = 15;
        // A stored best of 5, which the run below must beat.
        P.localPlayer.expInSurvival = 5;
        int balance = P.localPlayer.Balance;
        s = g.RunScript("click Play/Survival\nclick ConfirmationPanel(Clone)/Accept\nwait 0.5\nshow");
        Assert.Contains("HUD/Level: \"" + L("survival") + "\"", s);
        // Survival's first wave starts at strength 22.
        Assert.Equal(22f, Level.currentSTR);
        g.RunScript(Place("TurretButton(Clone)", "-3 1", "TurretButton(Clone)", "-3 2", "TurretButton(Clone)", "-3 3") + "wait 3");
        // 22 × √1.5 ≈ 26.94, plus 15 gives about 41.94.
        Assert.Equal(22f * Mathf.Sqrt(1.5f) + 15f, Level.currentSTR, 3); // the second wave
        int exp = 0;
        ShopTests.WithServer(server =>
        {
            s = ToTheEnd(g, 900);
            exp = Get<int>(GC, "temporaryExperience");
            // Until keeps polling the server's survival list until the new best score appears,
            // since the post runs alongside the frames.
            ShopTests.Until(() => server.List("survival", "android", "Guest-Player").Contains("\"score\":\"" + exp + "\"")); // the new best, posted
        });
        Assert.True(exp > 5);
        Assert.Contains("BattleEndScreen/Defeat", s);
        Assert.Contains("Crystals: \"" + string.Format(L("gotCrystals"), exp) + "\"", s);
        Assert.Equal(exp, P.localPlayer.expInSurvival);
        // A survival run pays its experience as crystals too, so the balance grows by exp.
        Assert.Equal(balance + exp, P.localPlayer.Balance);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheAdOfferHoldsTheBattleUntilTheAdEndsThenAdds30Energy()
    {
        GamePlayer g = Menu();
        // The ShowAd toggle is switched on before accepting, so the battle starts behind the ad.
        g.RunScript("click Tabs/Level\nclick Levels/LevelChoice(Clone)\ntoggle ConfirmationPanel(Clone)/ShowAd\nclick ConfirmationPanel(Clone)/Accept\nwait 0.5");
        Assert.True(GameController.ShowMeAds);
        Assert.Equal(250, GC.Energy);
        // The level's clock has not started while the ad runs.
        Assert.False(Units.GetComponent<DBLevel>().levelStartTime > 0);
        string s = g.RunScript("wait 2\nshow");
        // Once the ad ends: 250 + 30 = 280, and the clock has started.
        Assert.Contains("HUD/Energy: \"280\"", s);
        Assert.True(Units.GetComponent<DBLevel>().levelStartTime > 0);
        AdManager.Instance.ShowAd(); // an ad with no callback waiting for it
        g.Run("wait 2");
        Assert.Empty(Engine.Exceptions);
    }

    // ---- The rules ----

    /// <summary>A battle of level 50 (every enemy loaded) with these enemies put on the field, a frame later.</summary>
    static Enemy[] Spawn(GamePlayer g, params (int id, float x, float z)[] enemies)
    {
        // Created where asked; the short wait below lets them show up in UnitsDB.
        foreach (var e in enemies) Units.InstantiateEnemy(e.id, new Vector3(e.x, 0f, e.z));
        g.Run("wait 0.02");
        // Takes the last n units in UnitsDB order, e.g. enemies 3 to 7 of eight, so the result
        // follows the order of the arguments.
        return Units.UnitsDB.OfType<Enemy>().Reverse().Take(enemies.Length).Reverse().ToArray();
    }

    static GamePlayer LevelFifty()
    {
        GamePlayer g = Menu();
        // Level 49 won and planet 5 as the last one fought make the Level window's first button
        // level 50, which the assertion below checks.
        P.localPlayer.levelEndStars[49] = 1;
        // Turrets 20 to 70 are researched so their buttons appear.
        for (int n = 2; n <= 7; n++) P.turretIsResearched[n * 10] = true;
        P.localPlayer.lastFightPlanet = 5;
        Battle(g);
        Assert.Equal(50, P.CurrentLevel);
        return g;
    }

    [Fact]
    public void DamageDependsOnTheAttackAndTheEnemysType()
    {
        GamePlayer g = LevelFifty();
        // Grunt (ground), Beetle (tech), Drone (fly), Rhino (immune), Skitter (dodge)
        Enemy[] e = Spawn(g, (1, -2f, 0f), (7, -2f, 1f), (9, -2f, 2f), (12, -2f, 3f), (4, -2f, 4f));
        // Measures the health one 10-point hit of the given attack takes off.
        float Hit(Enemy u, string attack) { float before = u.unitHP; u.GotDamage(10f, attack); return before - u.unitHP; }
        Assert.Equal(10f, Hit(e[0], "gun"));
        // Against gun: tech takes 7 and fliers 2 of 10.
        Assert.Equal(7f, Hit(e[1], "gun"), 3);
        Assert.Equal(2f, Hit(e[2], "gun"), 3);
        Assert.Equal(0f, Hit(e[0], "aa"));
        Assert.Equal(10f, Hit(e[2], "aa"));
        Assert.Equal(0f, Hit(e[2], "rocket"));
        Assert.Equal(10f, Hit(e[1], "electro"));
        // Electro: full 10 on tech, 6.6 on ground, 1.32 on fliers.
        Assert.Equal(6.6f, Hit(e[0], "electro"), 3);
        Assert.Equal(1.32f, Hit(e[2], "electro"), 3);
        // Enough health that the hundred hits below never kill it.
        e[4].unitHP = 10000f;
        float[] hits = Enumerable.Range(0, 100).Select(i => Hit(e[4], i % 2 == 0 ? "gun" : "rocket")).ToArray();
        Assert.All(hits.Where((d, i) => i % 2 == 1), d => Assert.Equal(10f, d)); // rockets are never dodged
        // Gun hits alternate with rockets, so 50 of the 100 are gun hits; between 2 and 20 of them
        // may miss.
        Assert.InRange(hits.Count(d => d == 0f), 2, 20); // about 15% of the 50 gun hits
        Assert.All(hits.Where(d => d != 0f), d => Assert.Equal(10f, d));
        Enemy[] pair = Spawn(g, (0, -3f, 1f), (0, -3f, 1f));
        Units.ApplyAreaDamage(pair[0].unitObj.transform.position, 100f, "rocket"); // kills the first: the second is hit too
        Assert.All(pair, u => Assert.True(u.unitHP <= 0f));
        // The slow attack carries an extra value of 15 besides its damage of 1.5.
        e[0].GotDamage(1.5f, "slow", 15f);
        e[3].GotDamage(1.5f, "slow", 15f);
        Assert.True(e[0].slowed);
        Assert.False(e[3].slowed); // immune
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TurretsChooseTheirTargetsByKindLaneAndDistance()
    {
        GamePlayer g = LevelFifty();
        // Extra energy so all four turrets below can be bought.
        GC.ReceivedEnergyInfo(300);
        g.RunScript(Place("TurretButton(Clone)", "-5 2", "TurretButton(Clone)#4", "-5 0", "TurretButton(Clone)#5", "-5 4", "TurretButton(Clone)#3", "-8 2"));
        // UnitsDB lists the turrets in the order they were placed.
        Turret[] t = Units.UnitsDB.OfType<Turret>().ToArray(); // gun, anti-air, slower, rocket launcher
        Enemy[] e = Spawn(g, (1, -3f, 2f), (1, -2f, 3f), (9, -4f, 2f), (1, -6f, 4f), (1, -3f, 4f));
        Assert.Same(e[0], t[0].ReturnEnemyUnit()); // the nearest ground enemy, not the nearer flyer
        Assert.Same(e[2], t[1].ReturnEnemyUnit()); // anti-air takes the flyer
        Assert.Same(e[4], t[2].ReturnEnemyUnit()); // the slower: its lane, ahead of it
        Assert.Same(e[3], t[3].ReturnEnemyUnit()); // rockets skip the nearer flyer

        // The last enemy, a Drone, flies past the edge after a speed-up of 2: the win counts it once.
        typeof(GameController).GetField("totalSpeedUp", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(GC, 2f);
        Units.GetComponent<DBLevel>().StopLevel();
        Units.GetComponent<DBLevel>().moboList.Clear();
        // With the level stopped, its mob list empty and generation marked done, the next enemy to
        // leave is the last one.
        Units.GetComponent<Level>().generated = true; // every wave made and spawned
        Units.DestroyUnits(1);
        // The Drone starts at x -12.9, close to the edge it leaves by, so three seconds are
        // enough.
        Spawn(g, (9, -12.9f, 1f));
        g.Run("wait 3");
        Assert.Equal(2f, P.localPlayer.speedUpTime);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void WavesGrowFromATenthOfTheLevelsStrengthAndHoldOnlyItsEnemies()
    {
        GamePlayer g = Menu();
        Battle(g); // level 0: maxStr 120 over 120 s, priorities Crawler 3, Grunt 1
        Level level = Units.GetComponent<Level>();
        Assert.Equal(22f, Level.currentSTR); // at least 22
        // (120 / 22)^0.25 ≈ 1.528, so the next wave's strength is about 33.6.
        float next = 22f * Mathf.Pow(120f / 22f, 0.25f);
        Assert.Equal(next, level.nextSTR, 3);
        Assert.NotEmpty(level.data);
        foreach (Vector3 m in level.data)
        {
            // Each entry holds an enemy id in x (0 or 1 on this level), a lane from 0 to 4 in y
            // and a spawn time in z.
            Assert.Contains((int)m.x, new[] { 0, 1 });
            Assert.InRange(m.y, 0f, 4f);
            Assert.InRange(m.z, level.levelStartRest, level.levelStartRest + level.maxWaveTime);
            // Enemy prefabs are numbered from 1, so id 0 loads Enemies/1.
            UnitStats u = Resources.Load<GameObject>("Enemies/" + ((int)m.x + 1)).GetComponent<UnitStats>();
            Assert.True(u.Str() <= next);
        }
        Level.currentSTR = 2000f; // a wave of twice 1000 doubles an enemy's health
        Units.InstantiateEnemy(1, new Vector3(-2f, 0f, 0f));
        // A Grunt that would have 50 health at strength 1000 comes out with 100.
        Assert.Equal(100f, Units.UnitsDB.OfType<Enemy>().Last().unitHP);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void StarsFollowTheHealthLeftAndTheBestIsKeptAndAReplayPaysItsExperience()
    {
        GamePlayer g = Menu();
        Battle(g);
        // Counts the star images on the end screen's stars panel.
        int Stars() { return Object.FindObjectOfType<UIMajorScreensDisplay>().starsPanel.transform.childCount; }
        (int exp, int money) End(bool win, int exper, int hp)
        {
            int e0 = P.localPlayer.Experience, b0 = P.localPlayer.Balance;
            // Cleared so EndLevel runs again for each call in the same battle.
            P.gameEnded = false;
            P.EndLevel(win, exper, hp);
            g.Run("wait 0.02");
            // Returns what the call added, not the totals.
            return (P.localPlayer.Experience - e0, P.localPlayer.Balance - b0);
        }
        End(true, 40, 100);
        Assert.Equal(3, Stars());
        // Health 75 still gives two stars, and the replay adds 40 experience and 40 to the
        // balance.
        Assert.Equal((40, 40), End(true, 40, 75)); // a replay pays its experience
        Assert.Equal(2, Stars());
        Assert.Equal(3, P.localPlayer.levelEndStars[0]); // the best stays
        // Health 74 falls to one star.
        End(true, 40, 74);
        Assert.Equal(1, Stars());
        End(false, 41, 0);
        Assert.Equal(0, Stars());

        P.CurrentLevel = 666;
        P.localPlayer.expInSurvival = 100;
        // With level 666 the result is measured against expInSurvival: 50 leaves the stored best
        // of 100.
        End(false, 50, 0);
        Assert.Equal(100, P.localPlayer.expInSurvival); // the best stays
        Assert.Empty(Engine.Exceptions);
    }
}

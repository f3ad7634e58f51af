/*
 * Drives the menus through a Session with clicks, keys and typed text, and reads the drawn
 * controls back from the gui dump, which lists each as type, rectangle and content. Clicks at y
 * 560 hit the bottom row of buttons, while x 20 and 530 at y 180 step the selection back and
 * forward. Choices are checked in PlayerPrefs and playerprefs.txt.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
    // A click applies in the next frame and shows in the one after.
    static string Click(Session s, int x, int y) { return s.Run("click " + x + " " + y, "frames 2", "gui"); }
    /// <summary>
    /// One frame first so the main screen exists; 210,560 is its button to vehicle select.
    /// </summary>
    static string Vehicles(Session s) { s.Run("frames 1"); return Click(s, 210, 560); }
    /// <summary>
    /// The box at (99,333) shows the name of the current choice, so comparing it tells which item
    /// is selected.
    /// </summary>
    static string Box(string screen) { return screen.Split('\n').First(l => l.StartsWith("Box (99,333")); }
    static string Console(Session s, string line) { return s.Run("type " + line, "key Return", "frames 2", "gui"); }
    static string OpenConsole(Session s) { return s.Run("frames 1", "key BackQuote", "frames 2", "gui"); }

    [Fact]
    public void MenuStartsOnTheMainScreen()
    {
        using var s = new Session();
        string screen = s.Run("frames 1", "gui");
        Assert.Contains("Texture (0,0,800,600) main.dds", screen);
        Assert.Contains("Button (655,552,136,38)", screen);
        Assert.Contains("sound menu.ogg on Music (loop)", s.All);
        Assert.Equal(1, Globals.physicsMode);
        s.NoExceptions();
    }

    [Fact]
    public void MenuStartReadsTheSavedChoices()
    {
        using var s = new Session();
        File.WriteAllText("game.ini", "[Game]\nPhysicsMode=0\n");
        PlayerPrefs.SetInt("money", 700);
        Assert.Contains("Points:700", Vehicles(s));
        Assert.Equal(0, Globals.physicsMode);
        // Globals.physicsMode is static and outlives the Session, so it is set back to 1 for later
        // tests.
        Globals.physicsMode = 1;
    }

    [Fact]
    public void MainScreenButtonsOpenVehicleSelectOptionsAndQuit()
    {
        using var s = new Session();
        Assert.Contains("vehicle.dds", Vehicles(s));
        // From vehicle select 510,560 goes back to main; from main the same point opens options,
        // 660,560 returns from options, and on main it quits.
        Assert.Contains("main.dds", Click(s, 510, 560));
        Assert.Contains("options.dds", Click(s, 510, 560));
        Assert.Contains("main.dds", Click(s, 660, 560));
        Assert.Contains("quit\n", s.Run("click 660 560", "frames 1"));
    }

    [Fact]
    public void BuyingALockedCarWithMoneyUnlocksItForGood()
    {
        using var s = new Session();
        PlayerPrefs.SetInt("money", 600);
        Vehicles(s);
        s.Choose("Truck");
        Assert.Contains("Box (97,71,408,20) Cost: 500", s.Screen());
        // Buying at 100,320 spends 500 of the 600, leaves 100 and saves the money and the unlock
        // to playerprefs.txt.
        string screen = Click(s, 100, 320);
        Assert.DoesNotContain("lock.dds", screen);
        Assert.Contains("Points:100", screen);
        string prefs = File.ReadAllText("playerprefs.txt");
        Assert.Contains("money=100", prefs);
        Assert.Matches("unlocks=.*truck", prefs);
        Assert.Contains("course.dds", Click(s, 660, 560));
        Assert.Equal("truck", Globals.vehicle);
        Host.Begin(0); // a restart in the same folder
        // After the restart the unlock is read back from the saved prefs, so no lock is drawn.
        Vehicles(s);
        s.Choose("Truck");
        Assert.DoesNotContain("lock.dds", s.Screen());
    }

    [Fact]
    public void VehicleSelectWrapsAndALockedCarWithoutMoneyIsRefused()
    {
        using var s = new Session();
        string first = Box(Vehicles(s));
        Assert.NotEqual(first, Box(Click(s, 20, 180)));
        Assert.Equal(first, Box(Click(s, 530, 180)));
        s.Choose("Truck");
        // With no money set, the buy click plays the error sound and the continue click is
        // refused, staying on vehicle select with the lock shown.
        Assert.Contains("sound error.wav", Click(s, 100, 320));
        string screen = Click(s, 660, 560);
        Assert.Contains("sound error.wav", screen);
        Assert.Contains("vehicle.dds", screen);
        Assert.Contains("lock.dds", screen);
    }

    [Fact]
    public void TrackSelectStartsTheChosenRace()
    {
        // These statics outlive a Session, so they are cleared first to make sure the values
        // asserted below come from this race.
        Globals.track = Globals.race = "";
        RaceManager.reward = RaceManager.numLaps = 0;
        using var s = new Session();
        Vehicles(s);
        s.Choose("Buggy");
        Click(s, 660, 560);
        s.Choose("Level One");
        // 100,430 picks the race button spanning y 416 to 448; 660,560 then starts it, and the
        // track is built one frame later.
        s.Run("click 100 430", "frames 1", "click 660 560", "frames 1");
        Assert.Equal(("level1", "circuit1", 100, 1), (Globals.track, Globals.race, RaceManager.reward, RaceManager.numLaps));
        s.Run("frames 1");
        Assert.NotNull(Host.Find("Track"));
        s.NoExceptions();
    }

    [Fact]
    public void TrackSelectWrapsListsRacesAndGoesBack()
    {
        using var s = new Session();
        Vehicles(s);
        Click(s, 660, 560);
        s.Choose("Level One");
        string screen = Click(s, 100, 430);
        Assert.Contains("Button (99,416,390,32) Oval Sprint", screen);
        Assert.Contains("Label (207,69,296,20) Oval Sprint (Points:100,Laps:1)", screen);
        // The forward arrow steps through the race labels and the back arrow returns; one more
        // back step puts Level One in the box.
        Assert.Contains("Dune Sprint (Points:150,Laps:1)", Click(s, 530, 180));
        Assert.Contains("Oval Race (Points:250,Laps:2)", Click(s, 530, 180));
        Assert.Contains("Dune Sprint", Click(s, 20, 180));
        Assert.Contains("Level One", Box(Click(s, 20, 180)));
        Assert.Contains("vehicle.dds", Click(s, 510, 560));
        s.NoExceptions();
    }

    [Fact]
    public void ATrackWithoutRacesStartsAFreeDrive()
    {
        using var s = new Session();
        // Emptying the desert level's Races list makes its course screen show no points and start
        // without a race.
        File.WriteAllText("levels/desert/desert.lev", File.ReadAllText("levels/desert/desert.lev").Replace("Races=dunes", "Races="));
        Vehicles(s);
        string screen = Click(s, 660, 560);
        Assert.Contains("Desert", Box(screen));
        Assert.DoesNotContain("Points:", screen);
        s.Run("click 660 560", "frames 2");
        Assert.Equal(("desert", ""), (Globals.track, Globals.race));
        Assert.NotNull(Host.Find("Track"));
        s.NoExceptions();
    }

    [Fact]
    public void OptionsSetQualitySaveTicksAndGoBack()
    {
        using var s = new Session();
        s.Run("frames 1");
        string screen = Click(s, 510, 560);
        Assert.Contains("Box (710,0,90,32) v1.0.6.0", screen);
        Assert.Equal(2, screen.Split("check.dds").Length - 1);
        Assert.Contains("quality=2", Click(s, 235, 192));
        // 135,279 and 136,340 toggle music and the hud map; both are stored as 0.
        Click(s, 135, 279);
        Assert.DoesNotContain("check.dds", Click(s, 136, 340));
        Assert.Equal((0, 0), (PlayerPrefs.GetInt("music", -1), PlayerPrefs.GetInt("hudmap", -1)));
        Assert.Contains("main.dds", Click(s, 660, 560));
    }

    [Fact]
    public void OptionsOtherQualityLevelsTicksBackOnAndResetOnSecondClick()
    {
        using var s = new Session();
        PlayerPrefs.SetInt("money", 900);
        PlayerPrefs.SetString("unlocks", "truck");
        PlayerPrefs.SetInt("music", 0);
        PlayerPrefs.SetInt("hudmap", 0);
        s.Run("frames 1");
        Click(s, 510, 560);
        // Quality buttons sit at x 235; y 141, 192, 247, 298 and 352 give levels 0, 2, 3, 4 and 5.
        foreach (var (y, level) in new[] { (141, 0), (247, 3), (298, 4), (352, 5) })
            Assert.Contains("quality=" + level, Click(s, 235, y));
        Click(s, 135, 279);
        Click(s, 136, 340);
        Assert.Equal((1, 1), (PlayerPrefs.GetInt("music"), PlayerPrefs.GetInt("hudmap")));
        // 18,557 needs two clicks in one visit: leaving the options screen forgets the first, and
        // the second click zeroes money, empties unlocks and quits.
        Assert.DoesNotContain("quit", Click(s, 18, 557));
        Click(s, 660, 560);
        Click(s, 510, 560);
        Assert.DoesNotContain("quit", Click(s, 18, 557));
        Assert.Contains("money=900", File.ReadAllLines("playerprefs.txt"));
        Assert.Contains("quit\n", Click(s, 18, 557));
        Assert.Equal(new[] { "money=0", "unlocks=" }, File.ReadAllLines("playerprefs.txt").Where(l => l.StartsWith("money") || l.StartsWith("unlocks")));
    }

    [Fact]
    public void CreditsShowAndGoBack()
    {
        using var s = new Session();
        s.Run("frames 1");
        string screen = Click(s, 360, 560);
        Assert.Contains("credits.dds", screen);
        Assert.Contains("Label (0,59,652,541) [PROJECT LEAD]", screen);
        Assert.Contains("main.dds", Click(s, 660, 560));
    }

    [Fact]
    public void ConsoleOpensOnBackQuoteAndTellsTheVersion()
    {
        using var s = new Session();
        Assert.Contains("TextField (0,300,800,24)", OpenConsole(s));
        // Console output shows line breaks as the two characters backslash and n in the dump.
        Assert.Contains("\\nv1.0.6.0\\n", Console(s, "version"));
        s.NoExceptions();
    }

    [Fact]
    public void ConsoleCheatsChangeGravityGravshiftAndMoney()
    {
        using var s = new Session();
        OpenConsole(s);
        // lowgrav sets gravity y to -4 and resetgrav to -16.
        Assert.Contains("gravity=(0.0, -4.0, 0.0)", Console(s, "lowgrav"));
        Assert.Contains("gravity=(0.0, -16.0, 0.0)", Console(s, "resetgrav"));
        Console(s, "gravshift");
        Assert.True(Globals.gravshift);
        Assert.Contains("Cheat deactivated", Console(s, "gravshift"));
        Assert.False(Globals.gravshift);
        Console(s, "yolo-freemoney");
        Assert.Contains("money=1000", File.ReadAllLines("playerprefs.txt"));
    }

    [Fact]
    public void ConsoleTextCommandsPrintGenboundClearAndHide()
    {
        using var s = new Session();
        OpenConsole(s);
        // print echoes only the first word after the command, lowercased, after a >.
        Assert.Contains(">hello\\n", Console(s, "print Hello there"));
        Assert.Contains("Unknown input : Foo Bar\\n", Console(s, "Foo Bar"));
        // genbound writes six comma-separated numbers for the model to the named file.
        Assert.Contains("Written!", Console(s, "genbound models/points100.tml out.txt"));
        Assert.Equal("0,0.5,0,1,1,1", File.ReadAllText("out.txt"));
        // cls leaves the console box empty and hideconsole removes the text field.
        Assert.Contains("Box (0,0,800,300) \n", Console(s, "cls"));
        Assert.DoesNotContain("TextField", Console(s, "hideconsole"));
        s.NoExceptions();
    }
}

/*
 * Drives races on level1 through Session's command scripts, with Race() starting each one from the
 * menu and running 200 frames so tests begin near the countdown's end. Player and Manager read the
 * car at index 0 of RaceManager.vehicleTransforms. Checkpoints() turns
 * RaceManager.CheckpointLocations into teleport commands that fake a lap. Tests cover driving, the
 * opponent, laps and rewards, pick-ups, damage, resets, keys, gravity, developer tools and
 * optional car parts.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The race jobs, run from the player's scenes on level1's circuit0 (two laps, one opponent).</summary>
public class RaceTests
{
    static Session Race(RuntimePlatform platform = RuntimePlatform.LinuxPlayer)
    {
        var s = new Session(0, platform);
        s.StartRace();
        s.Run("frames 200");
        return s;
    }

    static GameObject Player { get { return RaceManager.vehicleTransforms[0].gameObject; } }
    static CarManager Manager { get { return Player.GetComponent<CarManager>(); } }

    static string Checkpoints()
    {
        // Each checkpoint becomes a move followed by one frame, in list order, so each trigger
        // fires before the next move. Callers split on newlines so that every move and every frame
        // count runs as its own command.
        return string.Join("\n", RaceManager.CheckpointLocations.Select(c => "move buggy " + c.x + " " + c.y + " " + c.z + "\nframes 1"));
    }

    [Fact]
    public void DrivingWithTheAxesMovesTheCarAndTheCameraFollows()
    {
        using var s = Race();
        s.Run("axis Vertical 1", "frames 300");
        var car = Player.GetComponent<CarController>();
        Assert.True(Player.transform.position.z > 5 && car.CurrentSpeed > 3);
        Assert.True(car.GearNum >= 1 && car.RevsFactor > 0);
        Assert.True(Player.GetComponent<AudioSource>().pitch > 0.25f);
        Assert.Equal(0, Player.GetComponent<MicroCarAudio>().skidSource.volume);
        Transform camera = Camera.main.transform;
        // The camera must look straight at the car and sit behind it on z. The tree's right axis
        // must be square to the flat line to the camera, so the sprite faces it.
        Assert.True(Vector3.Dot(camera.forward, (Player.transform.position - camera.position).normalized) > 0.99f);
        Assert.True(camera.position.z < Player.transform.position.z);
        Transform tree = Host.Find("tree").transform;
        Vector3 toCamera = camera.position - tree.position;
        Assert.True(Mathf.Abs(Vector3.Dot(tree.right, new Vector3(toCamera.x, 0, toCamera.z).normalized)) < 0.05f);

        s.Run("axis Horizontal 1", "frames 50");
        Assert.True(Player.transform.forward.x > 0.2f);
        s.NoExceptions();
    }

    [Fact]
    public void TouchesSteerOnAMobilePlatform()
    {
        // On the mobile platform the car moves forward with no axis input. A touch at x=100 steers
        // left, one at x=900 steers back, and one at x=500 reverses without much turn.
        using var s = Race(RuntimePlatform.IPhonePlayer);
        s.Run("frames 100");
        Assert.True(Player.transform.position.z > 2);
        Assert.Equal(0, Player.transform.forward.x, 3);
        s.Run("touch 100 300", "frames 50");
        Assert.True(Player.transform.forward.x < -0.1f);
        s.Run("touch 900 300", "frames 100");
        Assert.True(Player.transform.forward.x > -0.1f);
        Vector3 forward = Player.transform.forward;
        s.Run("touch 500 300", "frames 200");
        Assert.True(Vector3.Dot(Player.rigidbody.velocity, Player.transform.forward) < 0);
        Assert.True(Vector3.Dot(forward, Player.transform.forward) > 0.95f);
    }

    [Fact]
    public void TheOpponentDrivesItsPathAndFinishes()
    {
        using var s = Race();
        s.Run("frames 3000");
        Assert.Contains("Opponent 1 completed race in position 1", s.All);
        Assert.True(RaceManager.raceComplte(1));
        Assert.Equal(2, RaceManager.CompletedLaps[1]);
        s.NoExceptions();
    }

    [Fact]
    public void CheckpointsInOrderMakeLapsAndTheFinishPaysTheReward()
    {
        using var s = Race();
        // A move to a spot off the checkpoints leaves the checkpoint state at 0, so only the
        // ordered pass below counts.
        s.Run("move buggy 60 0 -30", "frames 1");
        Assert.Equal(0, RaceManager.GetCheckpointState(0));
        string lap = s.Run(Checkpoints().Split('\n'));
        Assert.Contains("Vehicle 0 completed a lap", lap);
        Assert.True(RaceManager.finalLap(0));
        string screen = s.Run("frames 1", "gui");
        Assert.Contains("Flag_White.dds", screen);
        // The 36x26 labels hold the readouts; after the first come the lap over the total, 2/2 on
        // the last lap, and the position.
        string[] readouts = screen.Split('\n').Where(l => l.StartsWith("Label (") && l.Contains(",36,26) ")).ToArray();
        Assert.Equal(new[] { "2/2", "1" }, readouts.Skip(1).Select(l => l.Substring(l.IndexOf(") ") + 2)));
        // Each label prints as "Label (x,y,w,h) text". Skipping the 7 characters of "Label (" and
        // cutting at the first ")" leaves four numbers, and each rectangle must fit on screen.
        foreach (int[] r in readouts.Select(l => l.Substring(7, l.IndexOf(')') - 7).Split(',').Select(int.Parse).ToArray()))
            Assert.True(r[0] >= 0 && r[1] >= 0 && r[0] + r[2] <= Screen.width && r[1] + r[3] <= Screen.height);
        Assert.Equal(2, screen.Split('\n').Count(l => l.EndsWith("blip.dds")));

        s.Run(Checkpoints().Split('\n'));
        screen = s.Run("frames 1", "gui");
        Assert.Contains("You finished in position 1\\nYou collect a reward of:\\n250", screen);
        Assert.Contains("Flag_Checker.dds", screen);
        // The click leaves the results screen for the menu, and the 250 reward is saved in the
        // money pref.
        s.Run("click 430 480", "frames 2");
        Assert.Equal(250, PlayerPrefs.GetInt("money"));
        Assert.Contains("main.dds", s.Screen());
        s.NoExceptions();
    }

    [Fact]
    public void PickUpsPayAndRepairOnlyAfterTheCountdown()
    {
        using var s = new Session();
        s.StartRace();
        // Touching the Dollar pick-up at z=18 one frame into the countdown pays nothing. Stepping
        // back to z=5 lets the touch 200 frames later count as a new entry.
        s.Run("move buggy 0 0 18", "frames 1", "move buggy 0 0 5", "frames 200");
        Assert.DoesNotContain("sound money.wav", s.All);
        GameObject cash = Host.Find("Powerup 1");
        Assert.NotNull(cash.GetComponent<RotateObject>());
        s.Run("move buggy 0 0 18", "frames 1");
        Assert.Contains("sound money.wav", s.All);
        Assert.Equal(100, Manager.moneyGained);
        s.Run("frames 30");
        // After 30 frames the collected pick-up is retagged, larger and faded. Thirty frames later
        // it is destroyed, which Unity's object test reads as false.
        Assert.Equal("ProcessedPowerup", cash.tag);
        Assert.True(cash.transform.localScale.x > 1.2f && cash.renderer.material.color.a < 0.5f);
        s.Run("frames 30");
        Assert.False(cash);

        s.Run("move buggy 0 0 28", "frames 1");
        Assert.DoesNotContain("sound repair.wav", s.All);
        // At full health the Health pick-up at z=28 does nothing. After two 20-strength boundary
        // hits, the same touch plays the repair sound and restores 100.
        s.Run("move buggy 0 0 5", "frames 1", "collide buggy Bound 20", "collide buggy Bound 20", "move buggy 0 0 28", "frames 1");
        Assert.Contains("sound repair.wav", s.All);
        Assert.Equal(100, Manager.healthPoints);
    }

    [Fact]
    public void BoundaryHitsDamageWarnWreckAndRepair()
    {
        using var s = Race();
        // A boundary hit of 12 and a track hit of 30 both leave health at 100, while 15 costs 6 to
        // 9 points.
        s.Run("collide buggy Bound 12", "collide buggy Track 30");
        Assert.Equal(100, Manager.healthPoints);
        s.Run("collide buggy Bound 15");
        Assert.InRange(Manager.healthPoints, 91, 94);
        Assert.Contains("sound crash_light.wav", s.All);
        while (Manager.healthPoints > 25) s.Run("collide buggy Bound 20");
        Assert.Contains("sound crash_hard.wav", s.All);
        Assert.Contains("Warning.dds", s.Run("frames 1", "gui"));
        while (Manager.healthPoints > 0) s.Run("collide buggy Bound 20");
        // At 0 health the penalty image shows and the car stays put for 100 frames despite
        // throttle. Another 300 frames restore health and free it.
        Assert.Contains("Penalty.dds", s.Run("axis Vertical 1", "frames 1", "gui"));
        Vector3 held = Player.transform.position;
        s.Run("frames 100");
        Assert.True(Vector3.Distance(held, Player.transform.position) < 0.1f);
        s.Run("frames 300");
        Assert.Equal(100, Manager.healthPoints);
        Assert.True(Player.transform.position.z > held.z + 1);
        s.NoExceptions();
    }

    [Fact]
    public void ACarOutOfBoundsGoesBackToItsLastCheckpointFacingTheNext()
    {
        using var s = Race();
        // Dropping to y=-30 sends the car to its last checkpoint: the origin facing +z, or
        // (0,0,30) facing the diagonal toward (1,0,1) once that point is reached.
        s.Run("move buggy 5 -30 5", "frames 1");
        Assert.Equal(new Vector3(0, 0, 0), Player.transform.position);
        Assert.True(Player.transform.forward.z > 0.99f);
        s.Run("move buggy 0 0 30", "frames 1", "move buggy 5 -30 5", "frames 1");
        Assert.Equal(new Vector3(0, 0, 30), Player.transform.position);
        Assert.True(Vector3.Dot(Player.transform.forward, new Vector3(1, 0, 1).normalized) > 0.99f);
        s.NoExceptions();
    }

    [Fact]
    public void RaceKeysPauseQuitShowTheCursorAndLog()
    {
        using var s = Race();
        s.Run("key C", "frames 2");
        Assert.True(Screen.showCursor);
        Assert.Contains("Player @ 0,0,0", s.Run("key L", "frames 2"));
        // Unpaused, Q leaves the race running. Escape pauses by setting the time scale to 0 and
        // disabling the camera's listener, and then Q returns to the menu.
        Assert.DoesNotContain("main.dds", s.Run("key Q", "frames 2", "gui"));
        string paused = s.Run("key Escape", "frames 2", "gui");
        Assert.Contains("timeScale=0", paused);
        Assert.Contains("Pause.dds", paused);
        Assert.False(Camera.main.GetComponent<AudioListener>().enabled);
        s.Run("key Q", "frames 3");
        Assert.Contains("main.dds", s.Screen());
    }

    [Fact]
    public void GravityShiftsDuringTheRaceOnceTheConsoleSetsIt()
    {
        using var s = new Session();
        // The back-quote key opens the console, which takes gravshift as a typed command. Session
        // resets the flag, so it is set here before the race.
        s.Run("frames 1", "key BackQuote", "frames 2", "type gravshift", "key Return", "frames 2");
        Assert.True(Globals.gravshift);
        s.StartRace();
        Vector3 first = Physics.gravity;
        s.Run("frames 1");
        Assert.NotEqual(first, Physics.gravity);
        Assert.InRange(Physics.gravity.y, -11.81f, -7.81f);
    }

    [Fact]
    public void DeveloperToolsWriteTheirFiles()
    {
        using (var s = Race())
        {
            // DevMe's V, B, N and M keys write powerups.txt. AIMAKER starts recording on R and on
            // S saves a path of four-field lines.
            s.Run("add buggy DevMe", "add buggy AIMAKER", "key V", "frames 2", "key B", "frames 2", "key N", "frames 2", "key M", "frames 2");
            Assert.Equal(new[] { "0,1,0", "points100,0,1,0,0,0,0,1,1,1,Dollar", "repair,0,1,0,0,0,0,0.01,0.01,0.01,Health" }, File.ReadAllLines("powerups.txt"));
            s.Run("key R", "frames 2", "axis Vertical 1", "frames 150", "key S", "frames 2");
            string[] path = File.ReadAllLines("C:/micro_car_racing.debug.txt");
            Assert.True(path.Length >= 2 && path.All(l => l.Split(',').Length == 4));
        }
        using var menu = new Session();
        Assert.Contains("Label (0,0,128,128) 8", menu.Run("add \"Main Camera\" AGUITEST", "frames 2", "gui"));
        menu.NoExceptions();
    }

    [Fact]
    public void CarPartsThatASceneAttachesWork()
    {
        using var s = Race();
        s.Run("add buggy CarSelfRighting", "frames 1");
        Player.transform.rotation = Quaternion.Euler(0, 0, 180);
        // CarSelfRighting leaves the flipped car alone for 100 frames and has it upright at height
        // 1 by frame 160.
        s.Run("frames 100");
        Assert.True(Player.transform.up.y < -0.99f);
        s.Run("frames 60");
        Assert.True(Player.transform.up.y > 0.99f && Player.transform.position.y == 1);

        GameObject tree = Host.Find("tree");
        Transform skid = Host.Find("Skid Source").transform;
        Vector3 rest = skid.localPosition;
        // CarGUI prints speed, gear, revs and throttle. Mudguard turns its object by the wheel's
        // steer angle, and Suspension moves the skid source along its up axis by the spring
        // position.
        s.Run("add buggy CarGUI car=buggy", "add \"Collider From File\" Mudguard wheel=WheelHubFL", "add \"Skid Source\" Suspension wheel=WheelHubFL",
            "add tree SkidTrail", "axis Vertical 1", "axis Horizontal 1", "frames 60");
        Assert.Matches(@"GUIText buggy \d+ mph \\nGear: 1/5\\nRevs \d+%\\nThrottle: 100%", s.Screen());
        Wheel wheel = Host.Find("WheelHubFL").GetComponent<Wheel>();
        Assert.Equal(wheel.car.CurrentSteerAngle, Host.Find("Collider From File").transform.localRotation.eulerAngles.y, 1);
        Assert.Equal(rest + wheel.suspensionSpringPos * skid.up, skid.localPosition);
        Assert.False(tree);
        s.NoExceptions();
    }
}

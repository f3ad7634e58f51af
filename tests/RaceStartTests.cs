/*
 * Starts a race from the menu through Session.StartRace and checks what the race scene builds.
 * That covers the player's buggy with its wheels, sounds and colliders, the track objects and
 * pick-ups, the HUD map, the music and an AI opponent loaded from its path file. Other tests set
 * saved preferences to switch music and the map off, and step frames to time the countdown hold
 * and the start lights.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class RaceStartTests
{
    [Fact]
    public void RaceSceneBuildsTrackCarsHudMapAndOpponents()
    {
        using var s = new Session();
        s.StartRace();
        GameObject car = Host.Find("buggy");
        Assert.Equal(4, car.GetComponent<CarController>().wheels.Length);
        Assert.Contains("sound engine.wav on buggy", s.All);
        Assert.NotNull(car.GetComponent<MicroCarAudio>().skidSource);
        Assert.Same(car.transform, Host.Find("Collider From File").transform.parent);
        Assert.NotNull(Host.Find("tree").GetComponent<VSprite>());
        Assert.NotNull(Host.Find("hut").GetComponent<MeshFilter>().sharedMesh);
        Assert.Equal(Host.Find("Track Boundaries").transform, Host.Find("Bound").transform.parent);
        Assert.NotNull(Host.Find("Bound").GetComponent<MeshCollider>().sharedMesh);
        Assert.Equal(("Dollar", "Health"), (Host.Find("Powerup 1").tag, Host.Find("Powerup 2").tag));
        Assert.Contains("Texture (724,436,300,300) hudmap.dds", s.Screen());
        Assert.Contains("sound level1.ogg on Music (loop)", s.All);
        Assert.Equal((true, 2), (RaceManager.isReady, RaceManager.NumberOfCars));
        Transform ai = RaceManager.vehicleTransforms[1];
        Assert.Equal(new Vector3(3, 0, -6), ai.position);
        var c = ai.GetComponent<CarUserControl>();
        // The AI file gives one line per path point and each point carries one speed, so both
        // arrays match its line count.
        int points = File.ReadAllLines("levels/level1/races/oval_ai.txt").Length;
        Assert.Equal((true, points, points, 12f), (c.isAICar, c.aiCarPath.Length, c.aiCarSpeeds.Length, c.aiCarSpeeds[0]));
        Assert.Same(ai, ai.GetComponent<CarManager>().FrontLeft.transform.parent);
        s.NoExceptions();
    }

    [Fact]
    public void SavedMusicAndHudMapOffLeaveMenuAndRaceSilentAndMapless()
    {
        using var s = new Session();
        // The .ogg check below covers all output since the session began, menu included, not only
        // the race.
        PlayerPrefs.SetInt("music", 0);
        PlayerPrefs.SetInt("hudmap", 0);
        s.StartRace();
        Assert.DoesNotContain(".ogg", s.All);
        Assert.Null(Host.Find("Main Camera").GetComponent<HUDMapManager>());
        Assert.DoesNotContain("hudmap.dds", s.Screen());
        s.NoExceptions();
    }

    [Fact]
    public void CountdownHoldsAllCarsForFourSecondsThenReleasesThem()
    {
        using var s = new Session();
        s.StartRace();
        Assert.Contains("sound racestart.wav", s.All);
        Assert.Contains("startlights.dds", s.Screen());
        Transform car = RaceManager.vehicleTransforms[0], ai = RaceManager.vehicleTransforms[1];
        Vector3 aiStart = ai.position;
        // After 190 frames of full throttle both cars are still at their start spots and the
        // release message is unprinted. The next 15 frames print it, so the hold ends between
        // frames 190 and 205.
        s.Run("axis Vertical 1", "frames 190");
        Assert.Equal((Vector3.zero, aiStart), (car.position, ai.position));
        Assert.DoesNotContain("Making all vehicles mobile", s.All);
        Assert.Contains("Making all vehicles mobile", s.Run("frames 15"));
        s.Run("frames 20");
        Assert.True(car.position.z > 0);
        s.NoExceptions();
    }

    [Fact]
    public void StartLightsGoOutOneBySecond()
    {
        using var s = new Session();
        s.StartRace();
        string[] lights = { "startlights.dds", "startlights_1.dds", "startlights_2.dds", "startlights_3.dds" };
        // Looks fall at frames 75, 125 and 175, midway between 50-frame light changes, so a frame
        // of drift cannot flip a result.
        s.Run("frames 25");
        for (int i = 1; i < 4; i++)
        {
            string screen = s.Run("frames 50", "gui");
            Assert.Contains(lights[i], screen);
            Assert.DoesNotContain(lights[i - 1], screen);
        }
        // At frame 205 the lights are gone, in line with the release the countdown test sees
        // between frames 190 and 205.
        Assert.DoesNotContain("startlights", s.Run("frames 30", "gui"));
    }
}

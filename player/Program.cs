using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Does the host's part: holds what the game's two Unity scenes held and runs the frames on the
/// commands read from standard input. Start it in the data folder; --platform NAME (for example
/// IPhonePlayer) names the platform.
/// </summary>
public static class Program
{
    /// <summary>Scene 0, the menu, and scene 1, the race; the tests register the same.</summary>
    public static void RegisterScenes()
    {
        Host.RegisterScene(0, () =>
        {
            var camera = new GameObject("Main Camera", typeof(Camera), typeof(AudioListener), typeof(AudioSource)) { tag = "MainCamera" };
            camera.AddComponent<MicroCarMenu>();
        });
        Host.RegisterScene(1, () =>
        {
            var skid = new GameObject("Skid Trail", typeof(MeshRenderer), typeof(SkidTrail));
            skid.SetActive(false);
            var camera = new GameObject("Main Camera", typeof(Camera), typeof(AudioListener)) { tag = "MainCamera" };
            camera.AddComponent<RaceSceneInit>().skidPrefab = skid.transform;
        });
    }

    public static void Main(string[] args)
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        int platform = Array.IndexOf(args, "--platform");
        if (platform >= 0)
            Application.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), args[platform + 1]);
        RegisterScenes();
        Host.Begin(0);
        Host.Run(Console.In);
    }
}

using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game as the player does: the player's scenes and the host's commands, in a fresh
/// temporary copy of data/ as the working directory. Engine state is static, so tests run one at
/// a time.
/// </summary>
public sealed class Session : IDisposable
{
    readonly StringWriter output = new StringWriter();
    readonly string previous = Directory.GetCurrentDirectory();
    public readonly string Dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    public Session(int scene = 0, RuntimePlatform platform = RuntimePlatform.LinuxPlayer)
    {
        Copy(DataFolder(), Dir);
        Directory.SetCurrentDirectory(Dir);
        Host.Out = output;
        Application.platform = platform;
        Globals.gravshift = false;
        Globals.GetDataPath();
        Program.RegisterScenes();
        Host.Begin(scene);
    }

    static string DataFolder()
    {
        for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            if (File.Exists(Path.Combine(d.FullName, "data", "game.ini"))) return Path.Combine(d.FullName, "data");
        throw new DirectoryNotFoundException("data/");
    }

    static void Copy(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (string f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
        foreach (string d in Directory.GetDirectories(from)) Copy(d, Path.Combine(to, Path.GetFileName(d)));
    }

    /// <summary>Runs the commands, one a line, and returns what they printed.</summary>
    public string Run(params string[] commands)
    {
        int start = output.GetStringBuilder().Length;
        foreach (string c in commands) Host.Execute(c);
        return output.GetStringBuilder().ToString(start, output.GetStringBuilder().Length - start);
    }

    /// <summary>The screen of the last frame, as the gui command prints it.</summary>
    public string Screen() { return Run("gui"); }

    public string All { get { return output.ToString(); } }

    /// <summary>Clicks Next or Previous on the current chooser until the box names what is wanted.</summary>
    public void Choose(string name)
    {
        // A click shows on the screen only a frame later, so each look runs one frame first.
        for (int i = 0; i < 5 && !Run("frames 1", "gui").Split('\n').First(l => l.StartsWith("Box (99,333")).Contains(name); i++)
            Run("click 530 200", "frames 1");
    }

    /// <summary>From the menu's main screen: chooses the car and the track, then starts the race.</summary>
    public void StartRace(string vehicle = "Buggy", string track = "Level One", int raceRow = 0)
    {
        Run("frames 1", "click 210 560", "frames 1");
        Choose(vehicle);
        Run("click 660 560", "frames 1");
        Choose(track);
        Run("click 100 " + (390 + 32 * raceRow), "frames 1", "click 660 560", "frames 2");
    }

    public void Dispose()
    {
        Host.Out = Console.Out;
        Directory.SetCurrentDirectory(previous);
        try { Directory.Delete(Dir, true); } catch (IOException) { }
    }

    /// <summary>The assertions' common case: the output holds no exception that a script threw.</summary>
    public void NoExceptions() { Assert.DoesNotContain("Exception", All); }
}

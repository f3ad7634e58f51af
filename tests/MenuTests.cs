using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests
{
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
}

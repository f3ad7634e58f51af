/*
 * Tests the file and data helpers one at a time inside a Session: INI read and write, DDS and TGA
 * loading from byte arrays built here, PlayerPrefsExtended, the Globals text parsers,
 * DebugVec3Path and TextureCache.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

public class LibraryTests
{
    [Fact]
    public void IniFileWritesReadsAndReplacesWithoutRegardToCase()
    {
        using var s = new Session();
        INIFile.SetReadPath(Path.Combine(s.Dir, "t.ini"));
        INIFile.IniWriteValue("Race", "Laps", "2");
        INIFile.IniWriteValue("Race", "Name", "Oval");
        INIFile.IniWriteValue("RACE", "laps", "3");
        // Section and key names match regardless of case, the later write replaces Laps, and a
        // missing key reads as an empty string.
        Assert.Equal(("3", "Oval", ""), (INIFile.IniReadValue("race", "LAPS"), INIFile.IniReadValue("Race", "Name"), INIFile.IniReadValue("Race", "Reward")));
    }

    static byte[] Dds(byte headerSize, string fourCC)
    {
        // A 128-byte header then 16 bytes of data; height and width are little-endian at offsets
        // 12 and 16, the fourCC at 84.
        var b = new byte[128 + 16];
        b[4] = headerSize;
        b[13] = 1; // height 256
        b[17] = 2; // width 512
        Encoding.ASCII.GetBytes(fourCC).CopyTo(b, 84);
        return b;
    }

    [Fact]
    public void DdsLoaderReadsDxt1AndDxt5AndRejectsAnotherHeader()
    {
        using var s = new Session();
        File.WriteAllBytes("a.dds", Dds(124, "DXT1"));
        File.WriteAllBytes("b.dds", Dds(124, "DXT5"));
        File.WriteAllBytes("c.dds", Dds(100, "DXT1"));
        Texture2D a = DDSLoader.LoadDDS("a.dds"), b = DDSLoader.LoadDDS("b.dds");
        Assert.Equal((TextureFormat.DXT1, 512, 256, "a.dds"), (a.format, a.width, a.height, a.name));
        Assert.Equal(TextureFormat.DXT5, b.format);
        // A header size other than 124 makes LoadDDS throw.
        Assert.Throws<Exception>(() => DDSLoader.LoadDDS("c.dds"));
    }

    static byte[] Tga(byte depth, params byte[] pixels)
    {
        // An 18-byte TGA header whose only set fields are width (offset 12), height (14) and bits
        // per pixel (16), followed by the pixel bytes.
        var b = new byte[18];
        b[12] = 2; // width 2, height 1
        b[14] = 1;
        b[16] = depth;
        return b.Concat(pixels).ToArray();
    }

    [Fact]
    public void TgaLoaderPutsBgrBytesInTheirChannelsAndRejectsOtherDepths()
    {
        using var s = new Session();
        File.WriteAllBytes("24.tga", Tga(24, 1, 2, 3, 4, 5, 6));
        File.WriteAllBytes("32.tga", Tga(32, 1, 2, 3, 4, 5, 6, 7, 8));
        File.WriteAllBytes("16.tga", Tga(16, 1, 2, 3, 4));
        Texture2D t = TGALoader.LoadTGA("24.tga");
        Assert.Equal((2, 1), (t.width, t.height));
        // Bytes arrive blue, green, red, so 1,2,3 become Color32(3,2,1); 24-bit pixels get alpha
        // 255, while 32-bit ones take the fourth byte as alpha.
        Assert.Equal(new[] { new Color32(3, 2, 1, 255), new Color32(6, 5, 4, 255) }, t.GetPixels32());
        Assert.Equal(new[] { new Color32(3, 2, 1, 4), new Color32(7, 6, 5, 8) }, TGALoader.LoadTGA("32.tga").GetPixels32());
        Assert.Throws<Exception>(() => TGALoader.LoadTGA("16.tga"));
    }

    [Fact]
    public void PlayerPrefsExtendedKeepsAStringArray()
    {
        using var s = new Session();
        PlayerPrefsExtended.SetStringArray("unlocks", new[] { "buggy", "truck" });
        Assert.Equal(new[] { "buggy", "truck" }, PlayerPrefsExtended.GetStringArray("unlocks"));
    }

    [Fact]
    public void GlobalsParsersReadTheirDocumentedFormats()
    {
        using var s = new Session();
        // Vector3FromString adds 0.75 to y (2 becomes 2.75); the Real variant keeps the numbers as
        // written.
        Assert.Equal(new Vector3(1, 2.75f, 3), Globals.Vector3FromString("1,2,3"));
        Assert.Equal(new Vector3(1, 2, 3), Globals.Vector3FromStringReal("1,2,3"));
        Transform t = new GameObject("rock").transform;
        t.localScale = Vector3.one * 5;
        t.rotation = Quaternion.Euler(0, 30, 0);
        // The starting scale 5 and yaw 30 show that a string with only name and position resets
        // rotation to zero and scale to one.
        Globals.SetupTransformFromString("rock,0,1,2", ref t);
        Assert.Equal((new Vector3(0, 1, 2), Vector3.one, "(0.0, 0.0, 0.0)"), (t.position, t.localScale, t.rotation.eulerAngles.ToString()));
        Globals.SetupTransformFromString("rock,0,1,2,10,20,30", ref t);
        Assert.Equal(("(10.0, 20.0, 30.0)", Vector3.one), (t.rotation.eulerAngles.ToString(), t.localScale));
        Globals.SetupTransformFromString("rock,0,1,2,0,0,0,2,3,4", ref t);
        Assert.Equal(new Vector3(2, 3, 4), t.localScale);
        File.WriteAllLines("p.txt", new[] { "1,2,3", "4,5,6,12" });
        // Only the first three fields of each line are used; the fourth, 12, is dropped.
        Assert.Equal(new[] { new Vector3(1, 2, 3), new Vector3(4, 5, 6) }, Globals.pathFromFile("p.txt"));
        WheelCollider w = new GameObject("w").AddComponent<WheelCollider>();
        string fields = string.Join(",", Enumerable.Range(1, 19));
        // The 19 values fill, in order, mass, radius, suspension distance, centre, the spring and
        // the forward and sideways friction curves; joining them back must give 1 to 19 again.
        Globals.WheelColliderFromString(fields, ref w);
        JointSpring j = w.suspensionSpring;
        WheelFrictionCurve f = w.forwardFriction, d = w.sidewaysFriction;
        Assert.Equal(fields, string.Join(",", new[] { w.mass, w.radius, w.suspensionDistance, w.center.x, w.center.y, w.center.z,
            j.spring, j.damper, j.targetPosition, f.extremumSlip, f.extremumValue, f.asymptoteSlip, f.asymptoteValue, f.stiffness,
            d.extremumSlip, d.extremumValue, d.asymptoteSlip, d.asymptoteValue, d.stiffness }));
    }

    [Fact]
    public void DebugVec3PathDropsNumberedSpheres()
    {
        using var s = new Session();
        Globals.DebugVec3Path(new[] { new Vector3(1, 2, 3), new Vector3(4, 5, 6) });
        // The spheres are numbered from 1 and sit at the path points.
        Assert.Equal(new Vector3(1, 2, 3), Host.Find("PathDebug1").transform.position);
        Assert.Equal(new Vector3(4, 5, 6), Host.Find("PathDebug2").transform.position);
    }

    [Fact]
    public void TextureCacheLoadsANameOnce()
    {
        using var s = new Session();
        string name = Path.Combine(s.Dir, "hud", "Pause.dds");
        // Two lookups of the same name return one and the same texture object.
        Assert.Same(TextureCache.Get(name), TextureCache.Get(name));
    }
}

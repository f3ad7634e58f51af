/*
 * Decodes an uncompressed TGA image from a file or stream into a Unity texture. The file overload
 * opens the file and passes the stream to the stream overload. That overload reads the width,
 * height and bit depth from fixed header offsets. It then reads one colour per pixel, in file
 * order, from byte 18 onward and uploads the pixels to a new Texture2D.
 */
using UnityEngine;
using System.IO;

public static class TGALoader
{
    // Load a file
    public static Texture2D LoadTGA(string fileName)
    {
        Debug.Log("Loading resource : " + fileName);
        using (var imageFile = File.OpenRead(fileName))
        {
            return LoadTGA(imageFile);
        }
    }

    public static Texture2D LoadTGA(Stream TGAStream)
    {
        // Disposing the BinaryReader also closes the stream it wraps, so a caller's stream is
        // closed when this method returns.
        using (BinaryReader r = new BinaryReader(TGAStream))
        {
            // Skip some header info we don't care about.
            r.BaseStream.Seek(12, SeekOrigin.Begin);

            short width = r.ReadInt16();
            short height = r.ReadInt16();
            int bitDepth = r.ReadByte();

            // Skip a byte of header information we don't care about.
            r.BaseStream.Seek(1, SeekOrigin.Current);

            Texture2D tex = new Texture2D(width, height);
            Color32[] pulledColors = new Color32[width * height];

            // Each pixel takes 4 bytes at 32 bits and 3 at 24 bits. For example, a 2x2 24-bit
            // image reads 12 bytes after the header. The third byte read becomes the red channel
            // and the first becomes blue.
            if (bitDepth == 32)
            {
                for (int i = 0; i < width * height; i++)
                {
                    byte red = r.ReadByte();
                    byte green = r.ReadByte();
                    byte blue = r.ReadByte();
                    byte alpha = r.ReadByte();

                    pulledColors[i] = new Color32(blue, green, red, alpha);
                }
            }
            else if (bitDepth == 24)
            {
                for (int i = 0; i < width * height; i++)
                {
                    byte red = r.ReadByte();
                    byte green = r.ReadByte();
                    byte blue = r.ReadByte();

                    pulledColors[i] = new Color32(blue, green, red, 255);
                }
            }
            else
            {
                throw new System.Exception("TGA texture had non 32/24 bit depth.");
            }

            tex.SetPixels32(pulledColors);
            tex.Apply();
            return tex;
        }
    }

}

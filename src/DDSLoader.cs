using UnityEngine;
using System.IO;

public class DDSLoader : MonoBehaviour
{
	public DDSLoader ()
	{
	}
	
	  /// <summary>
	  /// Reads a whole DDS file and builds a DXT1 or DXT5 texture from the data after the fixed 128
	  /// byte header, without mipmaps.
	  /// </summary>
	  public static Texture2D LoadDDS (string ddsPath) {
        //this function will load in the compiled dds format image
        //this is basically loading in binary file and turning it into a texture2D
       	Debug.Log ("Loading DDS " + ddsPath);
		byte[] ddsBytes = System.IO.File.ReadAllBytes (ddsPath);
        //this header byte should be 124 for dds image files
        byte ddsSizeCheck = ddsBytes [4];
        // Byte 4 holds the low byte of the header size field, which is 124 for this format.
        if (ddsSizeCheck != 124)
        {
            throw new System.Exception("Invalid DDS DXTn texture. Unable to read"); //this header byte should be 124 for dds image files
        }
        // Height and width are read as 16 bit little endian values, so sizes above 65535 are not
        // supported.
        int height = ddsBytes[13] * 256 + ddsBytes[12];           
        int width = ddsBytes[17] * 256 + ddsBytes[16];

      	byte FourCC5 = ddsBytes[87];
        TextureFormat textureFormat;
        // Byte 87 is the last character of the FourCC code; 49 selects DXT1 and any other value is
        // treated as DXT5.
        if (FourCC5 == 49)
           textureFormat = TextureFormat.DXT1;
        else
            if (FourCC5 ==53)
            textureFormat = TextureFormat.DXT5;
        else 
            textureFormat = TextureFormat.DXT5;

      	int DDS_HEADER_SIZE = 128;
        byte[] dxtBytes = new byte[ddsBytes.Length - DDS_HEADER_SIZE];
        System.Buffer.BlockCopy(ddsBytes, DDS_HEADER_SIZE, dxtBytes, 0, ddsBytes.Length - DDS_HEADER_SIZE);
        FileInfo ddsFi = new FileInfo (ddsPath);

        Texture2D ddsTexture = new Texture2D(width,height, textureFormat, false);
        ddsTexture.LoadRawTextureData(dxtBytes);                   
        ddsTexture.Apply();
        ddsTexture.name = ddsFi.Name;
		
        return ddsTexture;
    }
}

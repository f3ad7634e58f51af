/*
 * Reads and writes INI-style values through the Windows profile-string functions in kernel32,
 * against one shared static path. Callers set the path with SetReadPath before reading or writing,
 * so a path change made by any caller redirects every later call.
 */
using System.Runtime.InteropServices;
using System.Text;  // needed for StringBuilder

public class INIFile : UnityEngine.MonoBehaviour
{
    public static string path;

    [DllImport("kernel32")]
    private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

    [DllImport("kernel32")]
    private static extern int GetPrivateProfileString(string section, string key, string def,StringBuilder retVal, int size, string filePath);

	public static void SetReadPath(string pth)
	{
		path = pth;
	}

    public static void IniWriteValue(string Section, string Key, string Value)
    {
        WritePrivateProfileString(Section, Key, Value, path);
    }

    public static string IniReadValue(string Section, string Key)
    {
        StringBuilder temp = new StringBuilder(255);
        // A missing key yields the empty default, and a value longer than 254 characters is cut to
        // fit the 255-character buffer.
        int i = GetPrivateProfileString(Section, Key, string.Empty, temp, 255, path);
        return temp.ToString();

    }
}

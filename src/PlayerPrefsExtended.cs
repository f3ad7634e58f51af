/// <summary>
/// Saves a string array as one PlayerPrefs string joined by '|' and splits it back on read.
/// Elements must not contain '|', and an empty stored string reads back as one empty element.
/// </summary>
public class PlayerPrefsExtended : UnityEngine.MonoBehaviour
{
    public static void SetStringArray(string key,string[] arr)
    {
        string str=string.Empty;
        foreach (string s in arr)
        {
            str+=s+"|";
        }
        str=str.Substring(0,str.Length-1);
        UnityEngine.PlayerPrefs.SetString(key,str);
    }

    public static string[] GetStringArray(string key)
    {
        string str=UnityEngine.PlayerPrefs.GetString(key);
        UnityEngine.Debug.Log("PPE:"+str);
        return str.Split('|');
    }
}

/*
 * Loads track "level1" at start and draws Globals.trackProgress as a top-left label every GUI
 * pass.
 */
using UnityEngine;

public class AGUITEST : MonoBehaviour
{
	private string progressString = string.Empty;
	
	void Start()
	{
		Globals.GetDataPath();
		Globals.LoadTrack("level1");
	}
	
	void OnGUI()
	{
		GUI.Label(new Rect(0,0,128, 128), string.Empty + Globals.trackProgress);
	}
	
	void Update()
	{
		
	}
}

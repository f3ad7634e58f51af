/*
 * On key release, adds lines at the object's position raised by one unit: V adds a bare point, B a
 * Dollar pickup and N a Health pickup. M saves them to powerups.txt.
 */
using UnityEngine;
using System.IO;

public class DevMe : MonoBehaviour {
	string devstring = string.Empty;
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyUp(KeyCode.V)) 
			devstring+=transform.position.x+","+(transform.position.y+1.0f)+","+transform.position.z+"\n";
		if (Input.GetKeyUp(KeyCode.B))
			devstring+="points100,"+transform.position.x+","+(transform.position.y+1.0f)+","+transform.position.z+",0,0,0,1,1,1,Dollar\n";
		if (Input.GetKeyUp(KeyCode.N))
			devstring+="repair,"+transform.position.x+","+(transform.position.y+1.0f)+","+transform.position.z+",0,0,0,0.01,0.01,0.01,Health\n";
		// The buffer is never cleared, so each save holds every line collected so far.
		if (Input.GetKeyUp(KeyCode.M))
			File.WriteAllText("powerups.txt",devstring);
	}
	
	void OnGUI () {
		GUI.Label(new Rect(0,0,500,500), "B = points, N = repair, M = write file V = ai path");
	}
}

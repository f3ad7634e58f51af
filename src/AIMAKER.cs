/*
 * Records a driven path. R toggles recording, and each time the object ends more than 2.25 units
 * from the last sample point, its position and rigidbody speed go into two parallel lists. C
 * clears both lists, and S writes one x,y,z,speed line per sample.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIMAKER : MonoBehaviour {
	bool recording = false;
	List<Vector3> positions = new List<Vector3>();
	List<float> velocities = new List<float>();
	Vector3 lastPos = Vector3.zero;

	void Start() {
		lastPos = transform.position;
	}

	void OnGUI() {
		if (recording) 
			GUI.Box(new Rect(0, 32, 128, 64), "REC. [" + positions.Count + "]");
	}

	void Update() {
		if (Input.GetKeyDown(KeyCode.R))
			recording = !recording;
		if (Input.GetKeyDown(KeyCode.C)) {
			velocities.Clear();
			positions.Clear();
		}
		// lastPos moves on even while not recording, so when recording resumes, distance counts
		// from the last point passed.
		if (Vector3.Distance(transform.position, lastPos) > 2.25f) {
			lastPos = (transform.position);
			if (recording) {
				positions.Add(transform.position);
				velocities.Add(rigidbody.velocity.magnitude);
			}
		}
		if (Input.GetKeyDown(KeyCode.S)) {
			string points = string.Empty;
			for (int i = 0; i < velocities.Count; ++i)
				points += string.Empty + positions[i].x + "," + positions[i].y + "," + positions[i].z + "," + velocities[i] + "\n";
			System.IO.File.WriteAllText("C:/micro_car_racing.debug.txt", points);
		}
	}
}

/*
 * Randomizes global physics gravity every frame, with x and z swinging far more than y, always
 * centred on the gravity captured in Start so the offsets never accumulate.
 */
using UnityEngine;
public class GravShift : MonoBehaviour {
	private bool ready = false;
	private Vector3 initialGravity = Vector3.zero;
	void Start () {
		initialGravity = Physics.gravity;
		ready = true;
	}
	void Update () {
		if (ready) {
			float rx = Random.Range(initialGravity.x - 45f, initialGravity.x + 45f);
			float ry = Random.Range(initialGravity.y - 2f, initialGravity.y + 2f);
			float rz = Random.Range(initialGravity.z - 45f, initialGravity.z + 45f);
			Physics.gravity = new Vector3(rx, ry, rz);
		}
	}
}

using UnityEngine;

/// <summary>
/// Chase camera: after the car has moved each frame, sits behind and above follow and looks at it.
/// </summary>
public class camPos : MonoBehaviour
{
	public Transform follow;

	[SerializeField]
	private float distance = 6f;   // behind follow, along its forward flattened to the ground
	[SerializeField]
	private float height = 2.5f;   // above follow

	private void LateUpdate()
	{
		if (follow == null)
			return;

		Vector3 back = follow.forward;
		back.y = 0f;
		// A car pointing straight up or down has no heading; keep the last side we were on.
		if (back.magnitude < 0.01f)
			back = follow.position - transform.position;
		back.y = 0f;
		back = back.magnitude > 0.001f ? back.normalized : Vector3.forward;

		transform.position = follow.position - back * distance + Vector3.up * height;
		transform.LookAt(follow);
	}
}

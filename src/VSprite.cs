using UnityEngine;

/// <summary>
/// A vertical sprite: each frame it turns about the vertical axis so that its front (the side
/// seen looking along its forward) faces Camera.main.
/// </summary>
public class VSprite : MonoBehaviour
{
	private void Update()
	{
		Camera cam = Camera.main;
		if (cam == null)
			return;

		Vector3 away = transform.position - cam.transform.position;
		away.y = 0f;
		if (away.magnitude > 0.001f)
			transform.rotation = Quaternion.LookRotation(away);
	}
}

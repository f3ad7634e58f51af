/*
 * Scales the object up by 1% each physics step until its x scale reaches growMultiplier times its
 * starting x scale, then disables itself.
 */
using UnityEngine;

public class Grow : MonoBehaviour
{
	public float growTime = 1.0f;
	public float growMultiplier = 2.0f;
	
	private Vector3 originalScale=Vector2.zero;

	// Use this for initialization
	void Start ()
	{
		originalScale=transform.localScale;
	}

	void FixedUpdate()
	{
		transform.localScale*=1.01f;
		
		if (transform.localScale.x>=(originalScale.x*growMultiplier))
		{
			enabled=false;
		}
	}
}

/*
 * Each frame offsets the object from its starting local position along its up axis by the wheel's
 * spring position.
 */
using UnityEngine;

public class Suspension : MonoBehaviour
{
	public Wheel wheel;
	private Vector3 originalPosition;
	
	
	private void Start()
	{
		originalPosition = transform.localPosition;
	}
	
	
	private void Update() {
		// Move to the relative position.
		transform.localPosition = originalPosition + wheel.suspensionSpringPos * transform.up;
	}
}

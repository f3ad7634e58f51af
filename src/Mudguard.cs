using UnityEngine;

public class Mudguard : MonoBehaviour
{
	public Wheel wheel;
	/// <summary>
	/// Steering is applied on top of this each frame.
	/// </summary>
	private Quaternion originalRotation;        // The original local rotation of the suspension.
	private Vector3 offset;                     // The offset between the suspension pivot and the wheel model.
	
	
	private void Start()
	{
		originalRotation = transform.localRotation;
		// The offset is measured in world space once, at Start.
		offset = transform.position - wheel.wheelModel.transform.position;
	}
	
	
	private void Update() {
		// Rotate to match the steer angle.
		transform.localRotation = originalRotation * Quaternion.Euler(0, wheel.car.CurrentSteerAngle, 0);

		// Set the position to match the position of the wheel and the offset.
		transform.position = offset + wheel.wheelModel.transform.position;
	}
}

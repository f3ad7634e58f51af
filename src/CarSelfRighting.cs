using UnityEngine;

public class CarSelfRighting : MonoBehaviour
{
	
	[SerializeField]
	private float waitTime = 3f;
	[SerializeField]
	private float velocityThreshold = 1f;
	private float lastOkTime;
	
	
	// Update is called once per frame
	private void Update ()
	{
		// A car that is upright or faster than velocityThreshold restarts the timer.
		if (transform.up.y > 0 || GetComponent<Rigidbody>().velocity.magnitude > velocityThreshold)
		{
			// if we are the right way up or going fast,
			// then reset the time that we will be the right way up
			lastOkTime = Time.time;
		}

		// Rights the car only after waitTime seconds (3 by default) upside down and slow.
		if (Time.time > lastOkTime + waitTime)
		{
			RightCar();
		}
	}
	
	
	private void RightCar()
	{
		transform.position += Vector3.up;
		// Keeps the heading but levels the car against world up.
		transform.rotation = Quaternion.LookRotation(transform.forward);
	}
}

/*
 * Drives a CarController each physics step through Move(steer, throttle), using either player
 * input or a waypoint-following AI. Player input comes from touch zones on mobile and from the
 * Horizontal/Vertical axes elsewhere. The AI steers toward aiCarPath[currentPath] and sets
 * throttle to hold aiCarSpeeds at the same index. Short raycasts can then override both values,
 * and the AI advances through the waypoints, wrapping at the end.
 */
using UnityEngine;

[RequireComponent(typeof (CarController))]
public class CarUserControl : MonoBehaviour
{	
	[SerializeField]
	public bool isAICar = false;
	[SerializeField]
	public Vector3[] aiCarPath;
	public float[] aiCarSpeeds;
	/// <summary>
	/// Indexes both aiCarPath and aiCarSpeeds, so aiCarSpeeds needs at least as many entries as
	/// aiCarPath.
	/// </summary>
	private int currentPath = 0;

	private CarController car; // the car controller we want to use
	private bool mobile;
	
	private void Awake()
	{
		// get the car controller
		car = GetComponent<CarController>();

		if(Application.isMobilePlatform)
		{	
			mobile = true;
		}
	}

	
	private void FixedUpdate()
	{
		// pass the input to the car!
		if(!isAICar)
		{
			float h, v;
			if(mobile)
			{
				v = 1f;
				h = 0;

				if(Input.touchCount > 0)
				{
					// Touches are checked in order, so a later touch can overwrite the steering
					// set by an earlier one.
					foreach(Touch touch in Input.touches)
					{
						// The left third steers left, the right third steers right and the middle
						// third reverses.
						if(touch.position.x >  Screen.width - Screen.width / 3)  
						{
							h = 1;
						}
						if(touch.position.x <  Screen.width / 3)  
						{
							h = -1;
						}

						if(touch.position.x >  Screen.width / 3) 
						{
							if(touch.position.x < Screen.width -  Screen.width / 3)
							{
								v = -1;
							}
						}
					}
				}
				else
				{
					h = 0;
					v = 1;
				}
			}
			else
			{
				h = Input.GetAxis("Horizontal");
				v = Input.GetAxis("Vertical");
			}

			car.Move(h, v);
		}
		else
		{
			float speed = aiCarSpeeds[currentPath];
			Vector3 target_local_positon = transform.InverseTransformPoint(aiCarPath[currentPath]);
			// The waypoint's sideways offset in car space is divided by 4 and clamped, so a point
			// 2 units right gives 0.5.
			float h = Mathf.Clamp(target_local_positon.x / 4, -1f, 1f);
			float v = 1f;
			RaycastHit hit;

			if(Vector3.Dot(transform.forward, rigidbody.velocity) < 0)
			{
				h *= -1;
			}

			Vector3 new_transform = new Vector3(transform.position.x, transform.position.y + 1, transform.position.z);
			Debug.DrawRay(new_transform, transform.forward * 2, Color.blue);		
			// These feelers point 45 degrees left and right of forward, cast from one unit above
			// the car.
			Vector3 tempL = transform.forward + transform.right * -1;
			Vector3 tempR = transform.forward + transform.right;

			// Full throttle below the target speed and none above it; e.g. target 20 at speed 27
			// gives -0.75.
			if(speed > rigidbody.velocity.magnitude)
			{
				v = 1f;
			}
			if(speed < rigidbody.velocity.magnitude)
			{
				v = 0f;
			}

			if(rigidbody.velocity.magnitude - speed > 5f)
			{
				v = -0.75f;
			}
			if(rigidbody.velocity.magnitude - speed > 10f)
			{
				v = -1f;
			}

			// Each later ray that hits overwrites h and v, so the 3-unit checks decide when they
			// hit a wall.
			if(Physics.Raycast(new_transform, tempL, 0.5f))
			{
				Debug.DrawRay(new_transform, tempL * 0.5f, Color.blue);
				h = 0.5f;
				v = 1f;
			}
			if(Physics.Raycast(new_transform, tempR, out hit, 0.5f))
			{
				Debug.DrawRay(new_transform, tempR * 0.5f, Color.blue);
				
				if(!hit.collider.CompareTag("Vehicle"))
				{
					h = -0.5f;
					v = 1f;
				}
			}

			if(Physics.Raycast(new_transform, tempL, out hit, 2.2f))
			{
				Debug.DrawRay(new_transform, tempL * 2, Color.blue);
				
				if(!hit.collider.CompareTag("Vehicle"))
				{
					h = 1;
					v = 0.75f;
				}
			}

			if(Physics.Raycast(new_transform, tempR, out hit, 2.2f))
			{
				Debug.DrawRay(new_transform, tempR * 2, Color.blue);

				if(!hit.collider.CompareTag("Vehicle"))
				{
					h = -1;
					v = 0.75f;					
				}
			}

			if(Physics.Raycast(new_transform, tempL, out hit, 3f))
			{
				Debug.DrawRay(new_transform, tempL * 2, Color.blue);
				
				if(!hit.collider.CompareTag("Vehicle"))
				{
					h = 0.5f;
					v = 1f;
				}
			}
			if(Physics.Raycast(new_transform, tempR, out hit, 3f))
			{
				Debug.DrawRay(new_transform, tempR * 2, Color.blue);
				
				if(!hit.collider.CompareTag("Vehicle"))
				{
					h = -0.5f;
					v = 1f;
				}
			}

			// A vehicle ahead causes a random swerve of 0.5 to 1 either way; any other obstacle
			// brakes and reverses steering.
			if(Physics.Raycast(new_transform, transform.forward, out hit, 2.25f))
			{
				if(hit.collider.CompareTag("Vehicle"))
				{
					float random = Random.Range(-1f, 1f);

					if(random < 0)
					{
						random = Mathf.Clamp(random, -1f, -0.5f);
					}

					if(random > 0)
					{
						random = Mathf.Clamp(random, 0.5f, 1f);
					}
					
					h = random;
				}
				else
				{
					Debug.DrawRay(new_transform, transform.forward * 2.25f, Color.blue);
					v = -3.5f;
					h *= -1.5f;
				}
			}

			car.Move(h, v);

			Debug.DrawRay(transform.position, new Vector3(h, 0, 0), Color.green);
			Debug.DrawLine(transform.position, aiCarPath[currentPath], Color.red);

			// Within 10 units of the waypoint, target the next one.
			if(Vector3.Distance(aiCarPath[currentPath], transform.position) < 10f)
			{
				currentPath ++;

				if(currentPath == aiCarPath.Length)
				{
					currentPath = 0;
				}
			}
		}
	}
}

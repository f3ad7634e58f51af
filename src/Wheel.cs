using UnityEngine;

/// <summary>
/// One wheel hub, a direct child of the car, with a WheelCollider. Globals.LoadVehicle sets the
/// public fields and calls StartPublic by hand while the car is inactive; RaceSceneInit sets
/// skidTrailPrefab, which stays null for a car loaded outside the race scene.
/// </summary>
public class Wheel : MonoBehaviour
{
	public bool powered;
	public bool steerable;
	public float slideThreshold = 0.5f;  // ground slip above which the wheel skids
	public float particleRate = 10f;     // smoke particles a second while skidding
	public Transform wheelModel;
	public Transform skidTrailPrefab;    // an inactive prefab with a SkidTrail
	public CarController car;
	public float suspensionSpringPos;    // wheel centre above the hub along its up (m); negative is below

	private WheelCollider wheelCollider;
	private Quaternion modelRestRotation;
	private float spinAngle;
	private Transform skidTrail;         // the trail being laid, or null

	/// <summary>Smoke rate for an emitter to follow: particleRate while skidding, else 0.</summary>
	public float SmokeRate { get; private set; }

	/// <summary>0 at or below slideThreshold of ground slip, rising to 1 one unit of slip above it.</summary>
	public float SkidFactor
	{
		get
		{
			WheelHit hit;
			if (wheelCollider == null || !wheelCollider.GetGroundHit(out hit))
				return 0f;
			return SkidFrom(hit);
		}
	}

	public void StartPublic()
	{
		wheelCollider = GetComponent<WheelCollider>();
		car = transform.parent.GetComponent<CarController>();
		modelRestRotation = wheelModel.localRotation;
	}

	private float SkidFrom(WheelHit hit)
	{
		float slip = Mathf.Max(Mathf.Abs(hit.forwardSlip), Mathf.Abs(hit.sidewaysSlip));
		return Mathf.InverseLerp(slideThreshold, slideThreshold + 1f, slip);
	}

	private void Update()
	{
		WheelHit hit;
		bool grounded = wheelCollider.GetGroundHit(out hit);

		// The wheel centre sits one radius above the ground, or hangs at full travel in the air.
		Vector3 centre;
		if (grounded)
			centre = hit.point + transform.up * wheelCollider.radius;
		else
			centre = transform.TransformPoint(wheelCollider.center) - transform.up * wheelCollider.suspensionDistance;
		suspensionSpringPos = Vector3.Dot(centre - transform.position, transform.up);

		// The model rests at the hub (LoadVehicle places it there); rpm x 6 is degrees a second.
		spinAngle = (spinAngle + wheelCollider.rpm * 6f * Time.deltaTime) % 360f;
		wheelModel.position = transform.position + transform.up * suspensionSpringPos;
		wheelModel.localRotation = Quaternion.Euler(0f, wheelCollider.steerAngle, 0f) * modelRestRotation * Quaternion.Euler(spinAngle, 0f, 0f);

		bool skidding = grounded && SkidFrom(hit) > 0f;
		SmokeRate = skidding ? particleRate : 0f;

		if (skidding)
		{
			if (skidTrail == null && skidTrailPrefab != null)
			{
				skidTrail = Instantiate(skidTrailPrefab) as Transform;
				skidTrail.parent = transform;
				skidTrail.position = hit.point;
				skidTrail.gameObject.SetActive(true);
			}
			if (skidTrail != null)
				skidTrail.position = hit.point;
		}
		else if (skidTrail != null)
		{
			// A detached segment is faded and destroyed by its SkidTrail.
			skidTrail.parent = null;
			skidTrail = null;
		}
	}
}

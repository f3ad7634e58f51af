using UnityEngine;

/// <summary>
/// Drives a car through its WheelColliders. Globals.LoadVehicle adds it, fills the fields from
/// parameters.txt, sets wheels and then calls AwakePublic by hand while the car is inactive.
/// CarUserControl calls Move every fixed step.
/// </summary>
public class CarController : MonoBehaviour
{
	[System.Serializable]
	public class Advanced
	{
		public float burnoutSlipEffect = 0.2f;            // forward grip a powered wheel loses at full burnout (0-1)
		public float burnoutTendency = 0.5f;              // burnout at full throttle from a standstill (0-1)
		public float spinoutSlipEffect = 0.5f;            // sideways grip a wheel loses at full skid (0-1)
		public float sideSlideEffect = 0.5f;              // sideways grip lost when the car slides fully sideways (0-1)
		public float downForce = 30f;                     // newtons per m/s of speed
		public int numGears = 5;
		public float gearDistributionBias = 0.2f;         // 0 = evenly spaced shift points, 1 = long low gears, close top gears
		public float steeringCorrection = 2f;             // return-to-centre rate, times the steer response
		public float oppositeLockSteeringCorrection = 4f; // rate when steering against the current angle, times the response
		public float reversingSpeedFactor = 0.3f;         // top reverse speed, as a fraction of maxSpeed
		public float skidGearLockFactor = 0.1f;           // no gear change while AvgSkid is above this
		public float accelChangeSmoothing = 6f;           // throttle change a second
		public float gearFactorSmoothing = 10f;           // how fast the revs follow the speed (per second)
		public float revRangeBoundary = 0.9f;             // revs at the top of each gear
	}

	public float steeringResponseSpeed = 90f;   // degrees a second
	public float maxSteerAngle = 30f;           // degrees
	public float maxSpeedSteerAngle = 0.3f;     // share of maxSteerAngle reachable at maxSpeed
	public float maxSpeedSteerResponse = 0.5f;  // share of steeringResponseSpeed at maxSpeed
	public float maxSpeed = 30f;                // m/s
	public float maxTorque = 400f;              // torque on each powered wheel at a standstill
	public float minTorque = 100f;              // torque on each powered wheel just below maxSpeed
	public float brakePower = 1500f;            // brake torque on each wheel at full brake
	public bool preserveDirectionWhileInAir = false;
	public Wheel[] wheels;
	public Advanced advanced = new Advanced();

	// Below this speed along its forward the car counts as stopped, so input may reverse it.
	private const float stoppedSpeed = 0.5f;
	// Burnout fades out as the speed rises to this share of maxSpeed.
	private const float burnoutSpeedFactor = 0.25f;

	private WheelCollider[] colliders;
	private float[] baseForwardStiffness;
	private float[] baseSidewaysStiffness;

	private float currentSteerAngle;
	private float accelInput;     // smoothed throttle, 0-1
	private int gearNum;
	private float gearFactor;     // smoothed speed as a share of the current gear's top speed
	private bool reversing;       // moving backward, or reverse chosen from a standstill
	private bool inputMoves = true;
	private bool brakesHeld;

	public float CurrentSpeed { get { return rigidbody.velocity.magnitude; } }
	public float SpeedFactor { get { return maxSpeed > 0f ? Mathf.Clamp01(CurrentSpeed / maxSpeed) : 0f; } }
	public int GearNum { get { return gearNum; } }
	public int NumGears { get { return advanced.numGears; } }
	public float RevsFactor { get { return Mathf.Clamp01(gearFactor * advanced.revRangeBoundary); } }
	public float AccelInput { get { return accelInput; } }
	public float CurrentSteerAngle { get { return currentSteerAngle; } }

	public float AvgSkid
	{
		get
		{
			if (wheels == null || wheels.Length == 0)
				return 0f;
			float total = 0f;
			foreach (Wheel w in wheels)
				total += w.SkidFactor;
			return total / wheels.Length;
		}
	}

	/// <summary>
	/// The setup Awake would run. Needs wheels set and their colliders filled in, since the
	/// friction stiffness read here is the grip the slip effects scale down from.
	/// </summary>
	public void AwakePublic()
	{
		colliders = new WheelCollider[wheels.Length];
		baseForwardStiffness = new float[wheels.Length];
		baseSidewaysStiffness = new float[wheels.Length];
		for (int i = 0; i < wheels.Length; i++)
		{
			colliders[i] = wheels[i].GetComponent<WheelCollider>();
			baseForwardStiffness[i] = colliders[i].forwardFriction.stiffness;
			baseSidewaysStiffness[i] = colliders[i].sidewaysFriction.stiffness;
		}
		currentSteerAngle = 0f;
		accelInput = 0f;
		gearNum = 0;
		gearFactor = 0f;
	}

	/// <summary>
	/// inputMoves: whether Move's input drives and steers the car. holdBrakes: full brakes on
	/// every wheel, whatever the input. (false, false) holds a car on the grid or when wrecked,
	/// (true, false) releases it, (false, true) stops it at the finish.
	/// </summary>
	public void Immobilize(bool inputMoves, bool holdBrakes)
	{
		this.inputMoves = inputMoves;
		brakesHeld = holdBrakes;
	}

	/// <summary>
	/// steer -1 (left) to 1 (right), accel -1 (brake/reverse) to 1 (throttle). Called each fixed
	/// step.
	/// </summary>
	public void Move(float steer, float accel)
	{
		if (!inputMoves)
		{
			steer = 0f;
			accel = 0f;
		}
		steer = Mathf.Clamp(steer, -1f, 1f);
		accel = Mathf.Clamp(accel, -1f, 1f);

		float dt = Time.deltaTime;
		float forwardSpeed = Vector3.Dot(rigidbody.velocity, transform.forward);

		ApplySteering(steer, dt);
		ApplyDrive(accel, forwardSpeed, dt);
		rigidbody.AddForce(-transform.up * advanced.downForce * CurrentSpeed);
		UpdateGear();
		UpdateRevs(dt);
		UpdateGrip();

		if (preserveDirectionWhileInAir && !AnyWheelGrounded())
			PreserveDirection(forwardSpeed);
	}

	// The angle moves toward steer x limit at the response rate (degrees a second). Speed narrows
	// the limit toward maxSpeedSteerAngle x maxSteerAngle and slows the response toward
	// maxSpeedSteerResponse x steeringResponseSpeed. No input returns to centre at
	// steeringCorrection x response; input against the current angle turns at
	// oppositeLockSteeringCorrection x response.
	private void ApplySteering(float steer, float dt)
	{
		float speedFactor = SpeedFactor;
		float limit = maxSteerAngle * Mathf.Lerp(1f, Mathf.Clamp01(maxSpeedSteerAngle), speedFactor);
		float response = steeringResponseSpeed * Mathf.Lerp(1f, Mathf.Clamp01(maxSpeedSteerResponse), speedFactor);

		if (steer == 0f)
			response *= advanced.steeringCorrection;
		else if (steer * currentSteerAngle < 0f)
			response *= advanced.oppositeLockSteeringCorrection;

		currentSteerAngle = Mathf.MoveTowards(currentSteerAngle, steer * limit, response * dt);

		for (int i = 0; i < wheels.Length; i++)
			colliders[i].steerAngle = wheels[i].steerable ? currentSteerAngle : 0f;
	}

	// Input along the motion (or from a standstill) is throttle; input against the motion is
	// brake, |accel| x brakePower on every wheel, with no engine torque. Once stopped, negative
	// input reverses.
	// The throttle (AccelInput) moves toward |accel| at accelChangeSmoothing a second. Engine
	// torque falls from maxTorque at rest to minTorque near top speed (maxSpeed, or
	// reversingSpeedFactor x maxSpeed in reverse) and is zero at or past it.
	private void ApplyDrive(float accel, float forwardSpeed, float dt)
	{
		float throttle = 0f;
		float brake = 0f;

		// Moving either way sets the direction; within the stopped band the input chooses it.
		if (forwardSpeed > stoppedSpeed)
			reversing = false;
		else if (forwardSpeed < -stoppedSpeed)
			reversing = true;

		if (brakesHeld)
		{
			brake = 1f;
		}
		else if (accel > 0f)
		{
			if (forwardSpeed < -stoppedSpeed)
				brake = accel;
			else
			{
				throttle = accel;
				reversing = false;
			}
		}
		else if (accel < 0f)
		{
			if (forwardSpeed > stoppedSpeed)
				brake = -accel;
			else
			{
				throttle = -accel;
				reversing = true;
			}
		}

		accelInput = Mathf.MoveTowards(accelInput, throttle, advanced.accelChangeSmoothing * dt);

		float topSpeed = reversing ? maxSpeed * advanced.reversingSpeedFactor : maxSpeed;
		float speedRatio = topSpeed > 0f ? CurrentSpeed / topSpeed : 1f;
		float torque = speedRatio >= 1f ? 0f : Mathf.Lerp(maxTorque, minTorque, speedRatio);
		torque *= accelInput * (reversing ? -1f : 1f);
		if (brake > 0f)
			torque = 0f;

		for (int i = 0; i < wheels.Length; i++)
		{
			colliders[i].motorTorque = wheels[i].powered ? torque : 0f;
			colliders[i].brakeTorque = brake * brakePower;
		}
	}

	// Gear g covers speed factors ShiftPoint(g) to ShiftPoint(g + 1). One shift a step at most,
	// none while AvgSkid is over skidGearLockFactor. Reverse stays in the first gear.
	private void UpdateGear()
	{
		int numGears = GearCount;
		if (gearNum > numGears - 1)
			gearNum = numGears - 1;

		if (reversing)
		{
			gearNum = 0;
			return;
		}
		if (AvgSkid > advanced.skidGearLockFactor)
			return;

		float speedFactor = SpeedFactor;
		if (gearNum < numGears - 1 && speedFactor > ShiftPoint(gearNum + 1))
			gearNum++;
		else if (gearNum > 0 && speedFactor < ShiftPoint(gearNum))
			gearNum--;
	}

	// Speed factor where gear i begins, i = 0..numGears: i / numGears bent by
	// gearDistributionBias toward 1 - (1 - x)^2, which lengthens the low gears.
	private float ShiftPoint(int i)
	{
		float x = (float)i / GearCount;
		return Mathf.Lerp(x, 1f - (1f - x) * (1f - x), advanced.gearDistributionBias);
	}

	// The revs are the speed as a share of the current gear's top speed (the reverse top speed
	// in reverse), eased at gearFactorSmoothing, and reach revRangeBoundary at the top of the gear.
	private void UpdateRevs(float dt)
	{
		float gearTop = reversing ? advanced.reversingSpeedFactor : ShiftPoint(gearNum + 1);
		float target = gearTop > 0f ? Mathf.Clamp01(SpeedFactor / gearTop) : 0f;
		gearFactor = Mathf.Lerp(gearFactor, target, Mathf.Clamp01(advanced.gearFactorSmoothing * dt));
	}

	// Burnout (throttle near a standstill) lowers the powered wheels' forward grip; a wheel's own
	// skid (spin-out) and the car's sideways slide lower the sideways grip.
	private void UpdateGrip()
	{
		float standing = 1f - Mathf.Clamp01(SpeedFactor / burnoutSpeedFactor);
		float burnout = Mathf.Clamp01(accelInput * advanced.burnoutTendency * standing);

		float speed = CurrentSpeed;
		float slide = speed > stoppedSpeed ? Mathf.Abs(Vector3.Dot(rigidbody.velocity, transform.right)) / speed : 0f;
		float slideGrip = Mathf.Clamp01(1f - slide * advanced.sideSlideEffect);

		for (int i = 0; i < wheels.Length; i++)
		{
			WheelFrictionCurve forward = colliders[i].forwardFriction;
			float burnoutGrip = wheels[i].powered ? Mathf.Clamp01(1f - burnout * advanced.burnoutSlipEffect) : 1f;
			forward.stiffness = baseForwardStiffness[i] * burnoutGrip;
			colliders[i].forwardFriction = forward;

			WheelFrictionCurve sideways = colliders[i].sidewaysFriction;
			float spinoutGrip = Mathf.Clamp01(1f - wheels[i].SkidFactor * advanced.spinoutSlipEffect);
			sideways.stiffness = baseSidewaysStiffness[i] * spinoutGrip * slideGrip;
			colliders[i].sidewaysFriction = sideways;
		}
	}

	private int GearCount { get { return advanced.numGears > 1 ? advanced.numGears : 1; } }

	private bool AnyWheelGrounded()
	{
		foreach (WheelCollider wc in colliders)
			if (wc.isGrounded)
				return true;
		return false;
	}

	// In the air, turn the car to face along its motion (backwards when reversing).
	private void PreserveDirection(float forwardSpeed)
	{
		Vector3 velocity = rigidbody.velocity;
		if (velocity.magnitude > stoppedSpeed)
			transform.rotation = Quaternion.LookRotation(forwardSpeed < 0f ? -velocity : velocity, transform.up);
	}
}

// Stand-in for UnityCar's CarController (vehicle-physics asset), the base of VehicleInputManager and TrafficLogic:
// a small speed/heading model in place of the asset's wheel physics. Each fixed step it asks GetInput, shifts to
// the gear asked for, then changes the speed along the vehicle's forward axis: the engine's force through the
// gear (throttle; negative in reverse) over the body's mass, less brake, handbrake, rolling resistance and air
// drag; steering turns the heading in proportion to the speed (front axle's maxSteeringAngle, a 2.7 m
// wheelbase). The speed goes to the Rigidbody's velocity (read back next step, so whatever stops the body stops
// the vehicle); a kinematic body holds the vehicle still. Drivetrain keeps velo, FakeVeloKmh, rpm and gear, and
// the fuel tank loses fuel with distance and throttle.
using UnityEngine;

public class CarController : MonoBehaviour
{
	const float Wheelbase = 2.7f;
	const float DefaultSteeringAngle = 30f;
	const float DefaultMass = 1500f;
	const float BrakeDeceleration = 8f;		// m/s² at full brake
	const float HandbrakeDeceleration = 5f;
	const float RollingResistance = 0.15f;
	const float AirDrag = 0.0004f;			// per metre: deceleration = AirDrag * speed²

	public float throttle;
	protected bool _stopped;

	Drivetrain _drivetrain;
	Axles _axles;
	Rigidbody _body;

	protected Drivetrain drivetrain
	{
		get
		{
			if (_drivetrain == null)
				_drivetrain = GetComponent<Drivetrain>();
			return _drivetrain;
		}
	}

	// The driver: the vehicles of the game override this; on its own the controller gets no input and keeps its gear.
	protected virtual void GetInput(out float throttleInput, out float brakeInput, out float steerInput, out float handbrakeInput, out float clutchInput, out bool startEngineInput, out int targetGear)
	{
		throttleInput = brakeInput = steerInput = handbrakeInput = clutchInput = 0f;
		startEngineInput = false;
		targetGear = drivetrain != null ? drivetrain.gear : 0;
	}

	protected virtual void Awake()
	{
	}

	protected virtual void Start()
	{
		_axles = GetComponent<Axles>();
		_body = GetComponent<Rigidbody>();
	}

	protected virtual void Update()
	{
	}

	protected virtual void FixedUpdate()
	{
		float throttleInput, brakeInput, steerInput, handbrakeInput, clutchInput;
		bool startEngineInput;
		int targetGear;
		GetInput(out throttleInput, out brakeInput, out steerInput, out handbrakeInput, out clutchInput, out startEngineInput, out targetGear);
		Drivetrain dt = drivetrain;
		if (dt == null || !dt.enabled)
			return;

		float step = Time.fixedDeltaTime;
		throttle = Mathf.Clamp01(throttleInput);
		dt.Shift(targetGear);

		bool held = _body != null && _body.isKinematic;
		float speed = 0f;
		if (!held)
		{
			speed = _body != null ? Vector3.Dot(_body.velocity, transform.forward) : dt.velo;
			speed += dt.DriveForce(throttle) / (_body != null ? _body.mass : DefaultMass) * step;
			float slowing = Mathf.Clamp01(brakeInput) * BrakeDeceleration + Mathf.Clamp01(handbrakeInput) * HandbrakeDeceleration
				+ RollingResistance + AirDrag * speed * speed;
			speed = Mathf.MoveTowards(speed, 0f, slowing * step);

			float steerAngle = Mathf.Clamp(steerInput, -1f, 1f) * (_axles != null ? _axles.frontAxle.maxSteeringAngle : DefaultSteeringAngle);
			transform.Rotate(0f, speed / Wheelbase * Mathf.Tan(steerAngle * Mathf.Deg2Rad) * Mathf.Rad2Deg * step, 0f);
			if (_body != null)
				_body.velocity = transform.forward * speed;
			else
				transform.position += transform.forward * speed * step;
		}

		dt.UpdateState(speed, throttle, step);
		dt.BurnFuel(Mathf.Abs(speed) * step, throttle);
		_stopped = Mathf.Abs(speed) < 0.1f;
	}
}

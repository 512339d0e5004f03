// Stand-in for UnityCar's CarController (vehicle-physics asset), the base of VehicleInputManager and TrafficLogic:
// a small speed/heading model in place of the asset's wheel physics. Each fixed step it asks GetInput, shifts to
// the gear asked for, then changes the speed along the vehicle's forward axis: the engine's force through the
// gear (throttle; negative in reverse) over the body's mass, less brake, handbrake, rolling resistance and air
// drag; steering turns the heading in proportion to the speed (front axle's maxSteeringAngle, a 2.7 m wheelbase),
// as far as the tyres' grip allows (0.8 g sideways). The speed goes to the Rigidbody's velocity (read back next
// step, so whatever stops the body stops the vehicle); a kinematic body holds the vehicle still. Drivetrain keeps
// velo, FakeVeloKmh, rpm and gear, and the fuel tank loses fuel with distance and throttle. An automatic gearbox
// with autoReverse engages reverse when held on the brake at a standstill and first again on the throttle; in
// reverse the pedals swap (the brake drives, the throttle stops).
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
	const float MaxLateralAcceleration = 8f;

	public float throttle;
	protected bool _stopped;

	Drivetrain _drivetrain;
	Axles _axles;
	Rigidbody _body;
	float _speed;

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
		float brake = Mathf.Clamp01(brakeInput);
		dt.Shift(targetGear);

		bool held = _body != null && _body.isKinematic;
		float speed = 0f;
		if (!held)
		{
			speed = _body != null ? Vector3.Dot(_body.velocity, transform.forward) : _speed;
			if (dt.automatic && dt.autoReverse)
				AutoReverse(dt, speed, ref brake);
			speed += dt.DriveForce(throttle) / (_body != null ? _body.mass : DefaultMass) * step;
			float slowing = brake * BrakeDeceleration + Mathf.Clamp01(handbrakeInput) * HandbrakeDeceleration
				+ RollingResistance + AirDrag * speed * speed;
			speed = Mathf.MoveTowards(speed, 0f, slowing * step);

			float steerAngle = Mathf.Clamp(steerInput, -1f, 1f) * (_axles != null ? _axles.frontAxle.maxSteeringAngle : DefaultSteeringAngle);
			float turnRate = speed / Wheelbase * Mathf.Tan(steerAngle * Mathf.Deg2Rad);
			if (Mathf.Abs(speed) > 0.1f)
				turnRate = Mathf.Clamp(turnRate, -MaxLateralAcceleration / Mathf.Abs(speed), MaxLateralAcceleration / Mathf.Abs(speed));
			transform.Rotate(0f, turnRate * Mathf.Rad2Deg * step, 0f);
			if (_body != null)
				_body.velocity = transform.forward * speed;
			else
				transform.position += transform.forward * speed * step;
		}

		_speed = speed;
		dt.UpdateState(speed, throttle, step);
		dt.BurnFuel(Mathf.Abs(speed) * step, throttle);
		_stopped = Mathf.Abs(speed) < 0.1f;
	}

	void AutoReverse(Drivetrain dt, float speed, ref float brake)
	{
		bool standing = Mathf.Abs(speed) < 0.5f;
		if (standing && brake > 0.1f && throttle < 0.1f && dt.gear >= dt.first)
			dt.Shift(dt.firstReverse);
		else if (standing && throttle > 0.1f && dt.gear == dt.firstReverse)
			dt.Shift(dt.first);
		if (dt.gear == dt.firstReverse)
			(throttle, brake) = (brake, throttle);
	}
}

// Stand-in for UnityCar's Drivetrain (vehicle-physics asset, with this game's additions FakeVeloKmh,
// SetTorqueCurve and SetGearRatios): the gearbox, the engine and the state that CarController keeps in it.
// gearRatios holds the reverse gears (negative), neutral (0) and the forward gears, in that order; firstReverse,
// neutral and first index them. The engine's torque follows the torque curve between its lowest (idle) and
// highest rpm. An automatic gearbox shifts up near the top of the rpm range and down low in it; each shift
// takes shiftTime, without drive, and so does a grind of the gears (grindGears, set by the driver's code, clears
// itself after it). velo is the speed in either direction, as the callers test `velo > 1` for "moving". Fuel is
// drawn from the first fuel tank that holds some; when the tanks are empty the engine stops (a vehicle without a
// tank needs no fuel).
using System;
using UnityEngine;

public class Drivetrain : MonoBehaviour
{
	internal const float WheelRadius = 0.35f;
	const float ShiftUpRatio = 0.8f;
	const float ShiftDownRatio = 0.45f;

	public float[] gearRatios = { -3.2f, 0f, 3.2f, 2.1f, 1.5f, 1.1f, 0.9f };
	public float finalDriveRatio = 3.5f;
	public int gear = 1;
	public int firstReverse = 0;
	public int neutral = 1;
	public int first = 2;
	public bool automatic = true;
	public bool autoReverse;
	public bool shifter;
	public bool canStall;
	public bool grindGears;
	public float shiftTime = 0.5f;
	public float fuelConsumptionAtConstantSpeed = 10f;	// litres per 100 km

	FuelTank[] _fuelTanks;
	float[] _curveRpm = { 800f, 6000f };
	float[] _curveTorque = { 200f, 200f };
	float _torqueFactor = 1f;
	float _idleRpm = 800f;
	float _maxRpm = 6000f;
	float _shiftTimer;
	float _grindTimer;

	public float velo { get; internal set; }			// m/s, forwards or backwards
	public float FakeVeloKmh { get; internal set; }		// the speed shown, km/h
	public float rpm { get; internal set; }
	public bool burnClutch { get; internal set; }

	// The tanks of the vehicle, found on it and its children when none were given.
	public FuelTank[] fuelTanks
	{
		get
		{
			if (_fuelTanks == null)
				_fuelTanks = GetComponentsInChildren<FuelTank>();
			return _fuelTanks;
		}
		set { _fuelTanks = value; }
	}

	internal float Ratio
	{
		get { return gearRatios[gear] * finalDriveRatio; }
	}

	internal bool HasFuel
	{
		get { return fuelTanks.Length == 0 || Array.Exists(fuelTanks, t => t.currentFuel > 0); }
	}

	public void Shift(int targetGear)
	{
		targetGear = Mathf.Clamp(targetGear, 0, gearRatios.Length - 1);
		if (targetGear == gear)
			return;
		gear = targetGear;
		_shiftTimer = shiftTime;
	}

	public void SetGearRatios(float[] gears, float finalDrive)
	{
		gearRatios = gears;
		finalDriveRatio = finalDrive;
		neutral = Array.IndexOf(gearRatios, 0f);
		firstReverse = neutral - 1;
		first = neutral + 1;
		gear = Mathf.Clamp(gear, 0, gearRatios.Length - 1);
	}

	// The points are the game's TorqueCurveData (int rpm, int torque in Nm), a type of the game that this
	// assembly cannot name; any array of points with those two members serves.
	public void SetTorqueCurve<T>(T[] curve, bool calcValues)
	{
		_curveRpm = new float[curve.Length];
		_curveTorque = new float[curve.Length];
		for (int i = 0; i < curve.Length; i++)
		{
			dynamic point = curve[i];
			_curveRpm[i] = point.rpm;
			_curveTorque[i] = point.torque;
		}
		if (calcValues)
			CalcValues(_torqueFactor, true);
	}

	// Scales the curve's torque by factor; with setRpmRange the engine also takes the curve's highest rpm as its limit.
	public void CalcValues(float factor, bool setRpmRange)
	{
		_torqueFactor = factor;
		if (setRpmRange && _curveRpm.Length > 0)
			_maxRpm = _curveRpm[_curveRpm.Length - 1];
	}

	// The engine idles at the curve's lowest rpm.
	public void CalcIdleThrottle()
	{
		if (_curveRpm.Length > 0)
			_idleRpm = _curveRpm[0];
	}

	internal float TorqueAt(float engineRpm)
	{
		if (_curveRpm.Length == 0 || engineRpm > _maxRpm)
			return 0f;
		if (engineRpm <= _curveRpm[0])
			return _curveTorque[0] * _torqueFactor;
		for (int i = 1; i < _curveRpm.Length; i++)
		{
			if (engineRpm <= _curveRpm[i])
				return Mathf.Lerp(_curveTorque[i - 1], _curveTorque[i], Mathf.InverseLerp(_curveRpm[i - 1], _curveRpm[i], engineRpm)) * _torqueFactor;
		}
		return _curveTorque[_curveTorque.Length - 1] * _torqueFactor;
	}

	// Force at the wheels (N, signed like the gear) for a throttle of 0..1.
	internal float DriveForce(float throttle)
	{
		if (_shiftTimer > 0 || grindGears || !HasFuel || rpm >= _maxRpm)
			return 0f;
		return throttle * TorqueAt(rpm) * Ratio / WheelRadius;
	}

	internal void UpdateState(float speed, float throttle, float deltaTime)
	{
		velo = Mathf.Abs(speed);
		FakeVeloKmh = velo * 3.6f;
		_shiftTimer -= deltaTime;
		_grindTimer = grindGears ? _grindTimer + deltaTime : 0f;
		if (_grindTimer > shiftTime)
			grindGears = false;

		float wheelRpm = Mathf.Abs(speed) / WheelRadius * 60f / (2f * Mathf.PI);
		float geared = wheelRpm * Mathf.Abs(Ratio);
		if (!HasFuel)
			rpm = 0f;
		else if (Ratio == 0f)
			rpm = Mathf.Lerp(_idleRpm, _maxRpm, throttle);
		else
			rpm = Mathf.Clamp(geared, _idleRpm, _maxRpm);
		burnClutch = !automatic && gear > first && throttle > 0 && geared < _idleRpm;

		if (automatic && gear >= first && _shiftTimer <= 0)
		{
			if (rpm > _maxRpm * ShiftUpRatio && gear < gearRatios.Length - 1)
				Shift(gear + 1);
			else if (rpm < _maxRpm * ShiftDownRatio && gear > first)
				Shift(gear - 1);
		}
	}

	internal void BurnFuel(float distance, float throttle)
	{
		float litres = fuelConsumptionAtConstantSpeed / 100000f * distance * (0.5f + throttle);
		if (litres <= 0)
			return;
		FuelTank tank = Array.Find(fuelTanks, t => t.currentFuel > 0);
		if (tank == null)
			return;
		litres = Mathf.Min(litres, tank.currentFuel);
		tank.currentFuel -= litres;
		tank.FuelConsumed += litres;
	}
}

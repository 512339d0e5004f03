/*
 * Drives a traffic vehicle along a chain of TrafficWaypoint triggers. Entering the expected
 * waypoint's trigger advances the target waypoint and a one-step look-ahead, moves the vehicle's
 * registration between waypoints and sets the speed limit and turn signal. Each physics step keeps
 * the car on the ground, steers toward the target, eases speed toward the limit, casts rays for
 * traffic ahead and lets UpdateTrafficObstacles cap speed for stop points, occupied priority
 * waypoints and characters. Two stopped vehicles blocking each other are cleared by letting one
 * creep forward. The same step also turns the wheels, sets engine pitch and volume, and sets brake
 * and turn-light intensity. Until the first waypoint trigger the vehicle stays idle.
 */
using UnityEngine;

public class SimpleTraffic : MonoBehaviour
{
	public Transform[] Wheels;
	public float MaxSpeed = 0;
	public float WheelRadius = 0.25f;
	public LayerMask Ground;
	public LayerMask Traffic;
	public Transform RaycastOrigin;

	public Transform Raycast1;

	public Transform Raycast2;

	public float BaseVolume = 0.2f;
	public float BasePitch = 1;
	public float TravelDistance = 0.0f;
	public float GroundOffset = 1;
	public int Priority = 0;
	public int BodyColorSlot = 1;
	public Renderer Body;
	public Renderer BrakeLight;
	public Renderer TurnLeftLight;
	public Renderer TurnRightLight;

	Transform _transf;
	Rigidbody _body;
	/// <summary>
	/// Braking rate and reason code (1 stop point, 2 and 3 priority sides, 4 characters); -1 and 0
	/// mean no braking in progress.
	/// </summary>
	float _brakeAmount = -1;
	/// <summary>
	/// _next is the current target, _forward the waypoint after it, _last the one just passed.
	/// </summary>
	TrafficWaypoint _next = null;
	TrafficWaypoint _forward = null;
	TrafficWaypoint _last = null;
	float _totalDistance = 0;
	/// <summary>
	/// Speed limit in km/h, converted to m/s when used.
	/// </summary>
	float _speedLimit = 0;
	float _trafficCheckDistance = 0;
	float _speed = 0;
	float _distance = 0;
	float _fwddistance = 0;
	float _desiredSpeed = 0;
	bool _forced_drive = false;
	int _brakeType = 0;
	bool _visible = false;
	/// <summary>
	/// Time before which the obstacle rays are not recast; _lastHit and _hit keep the previous
	/// result until then.
	/// </summary>
	float _nextRay = 0;
	RaycastHit _lastHit;
	RaycastHit _groundHit;
	bool _hit = false;
	Material _brakeMat;
	Material _turnLeftMat;
	Material _turnRightMat;
	float _brakeIntensity = 0;
	float _turnIntensity = 0;
	float _turnBlinkTime = 0;
	AudioSource _audio;
	TurnDirection _turn = TurnDirection.None;
	IWGameManager _iwg;

	void Awake()
	{
		_transf = transform;
		_body = GetComponent<Rigidbody>();
		_audio = GetComponent<AudioSource>();
		_iwg = GameManager.Instance() as IWGameManager;
	}

	void Start()
	{
		// int.MaxValue means no priority assigned yet; the first waypoint trigger replaces it with
		// a random value.
		Priority = int.MaxValue;
		if (BrakeLight)
		{
			// Reading Renderer.material makes a per-renderer copy, so light intensity changes
			// affect only this vehicle.
			_brakeMat = BrakeLight.material;
			BrakeLight.material = _brakeMat;
		}
		if (TurnLeftLight != null && TurnRightLight != null)
		{ 
			_turnLeftMat = TurnLeftLight.material;
			TurnLeftLight.material = _turnLeftMat;
			_turnRightMat = TurnRightLight.material;
			TurnRightLight.material = _turnRightMat;
		}
	}
	
	void FixedUpdate()
	{
		if (_next == null)
			return;
		// The speed before this step decides the brake light and whether audio needs updating.
		float oldSpeed = _desiredSpeed;
		// cling to ground
		if (Physics.Raycast(_transf.position, -_transf.up, out _groundHit, 5, Ground.value) && _groundHit.transform.name != "SpeedBump")
		{
			// Snaps to the hit point, lifts by GroundOffset and tilts up to the surface normal;
			// hits on an object named SpeedBump are skipped.
			_transf.position = _groundHit.point;
			_transf.Translate(_transf.up * GroundOffset, Space.World);
			_transf.rotation = Quaternion.FromToRotation(_transf.up, _groundHit.normal) * _transf.rotation;
		}
		// Update speed and traffic distances
		_speed = _desiredSpeed * 3.6f; // Transform in km/h
		// Ray length grows with speed, e.g. 10 m/s is 36 km/h and gives 18 m, kept within 5 to 30
		// m.
		_trafficCheckDistance = Mathf.Clamp(_speed / 2, 5, 30);
		// Update path, looking forward
		Vector3 simplyForward = _transf.forward;
		Vector3 targetForward;
		if (_iwg.NeedFreeRoad(_transf.position))
		{
			targetForward = _next.Transf.position;
			// When the road must be cleared, the car aims 2 units to the waypoint's right and
			// signals right.
			targetForward += _next.Transf.TransformDirection(Vector3.right * 2);
			targetForward -= _transf.position;
			_turn = TurnDirection.Right;
		}
		else
		{
			targetForward = _next.Transf.position - _transf.position;
		}
		// Update speed
		float newSpeedLimit = _speedLimit / 3.6f;
		if (_desiredSpeed > newSpeedLimit)
		{
			// Slows toward a lower limit at 4 m/s per second but speeds up at only 2.
			_desiredSpeed = Mathf.MoveTowards(_desiredSpeed, newSpeedLimit, Time.deltaTime * 4);
		}
		else
		{
			_desiredSpeed = Mathf.MoveTowards(_desiredSpeed, newSpeedLimit, Time.deltaTime * 2);
		}
		// Rays are recast every 0.04 s while something is ahead and every 0.08 s otherwise; any
		// one of the three rays counts as a hit.
		if (_nextRay < Time.time)
		{
			// Check for obstacles ahead using raycasting
			if (Physics.Raycast(RaycastOrigin.position, simplyForward, out _lastHit, _trafficCheckDistance, Traffic.value) ||
				Physics.Raycast(Raycast1.position, simplyForward, out _lastHit, _trafficCheckDistance, Traffic.value) ||
				Physics.Raycast(Raycast2.position, simplyForward, out _lastHit, _trafficCheckDistance, Traffic.value))
			{				
				_nextRay = Time.time + 0.04f;
				_hit = true;
			}
			else
			{
				_hit = false;
				_nextRay = Time.time + 0.08f;
			}
		}
		float decel = -1;
		if (_hit)
		{
			// Hit bands slow the car harder the closer the obstacle, and waypoint-based braking
			// may only lower speed further; a hit beyond 16 m but within ray range leaves speed at
			// the limit and skips waypoint checks.
			if (_lastHit.distance < 16 && _lastHit.distance >= 10)
			{
				_desiredSpeed = Mathf.MoveTowards(_desiredSpeed, _desiredSpeed / 3, Time.deltaTime * 10);
				decel = UpdateTrafficObstacles();
				if (decel >= 0 && decel < _desiredSpeed)
					_desiredSpeed = decel;
			}
			else if (_lastHit.distance < 10 && _lastHit.distance >= 3)
			{
				_desiredSpeed = Mathf.MoveTowards(_desiredSpeed, _desiredSpeed / 4, Time.deltaTime * 12);
				decel = UpdateTrafficObstacles();
				if (decel >= 0 && decel < _desiredSpeed)
					_desiredSpeed = decel;
			}
			else if (_lastHit.distance < 3 && _lastHit.distance >= 0.5f)
			{
				_desiredSpeed = Mathf.MoveTowards(_desiredSpeed, 0, Time.deltaTime * 24);
				decel = UpdateTrafficObstacles();
				if (decel >= 0 && decel < _desiredSpeed)
					_desiredSpeed = decel;
			}
			else if (_lastHit.distance < 0.5f)
			{
				_desiredSpeed = 0;
			}

			// Edge case everything is clogged
			if (_forced_drive)
			{
				// While forced, the car creeps toward 3 m/s even though the ray still hits.
				_desiredSpeed = Mathf.MoveTowards(_desiredSpeed, 3, Time.deltaTime);
			}
			else if (_speed < 0.1f)
			{
				// Get the other vehicle
				GameObject go = GetRigidbodyGameObject(_lastHit.transform);
				if (go != null)
				{
					SimpleTraffic st = go.GetComponent<SimpleTraffic>();
					// Only a standstill between two vehicles can start a forced drive: this car
					// goes if the other yields to it at a priority waypoint, or if this car's
					// Priority value is higher.
					if (st && st._speed < 0.1f)
					{
						if (st.Depends(this))
						{
							// This vehicle is allowed to force the drive because the other is already waiting for it
							_forced_drive = true;
						}
						else if (Priority > st.Priority)
						{
							// This vehicle is allowed to force the drive because of it's more negative priority
							_forced_drive = true;
						}
					}
				}
			}
		}
		else
		{
			_forced_drive = false;
			// With nothing ahead, waypoint rules alone may lower speed; -1 means no cap.
			decel = UpdateTrafficObstacles();
			// Only break the vehicle when on it's way to a slow waypoint
			if (decel >= 0)
			{
				_desiredSpeed = decel;
			}
		}

		// Update wheel rotations based on speed
		if (_desiredSpeed > 0 && _visible)
		{
			float distance = Time.deltaTime * _desiredSpeed;
			// Spin follows distance over circumference, e.g. radius 0.25 and 10 m/s over 0.02 s
			// gives 0.2 m, about 0.127 turns or 46 degrees.
			float rotationFraction = distance / (2 * Mathf.PI * WheelRadius);

			foreach (var wheel in Wheels)
			{
				wheel.Rotate(360 * rotationFraction, 0, 0);
			}
		}
		if (oldSpeed != _desiredSpeed && _audio)
		{
			// Scaled by speed, e.g. 10 m/s with defaults gives volume 0.2 times the player's
			// effect volume and pitch 1.5.
			_audio.volume = Mathf.Clamp01(BaseVolume * (_desiredSpeed) / 10) * LocalPlayer.Instance().SoundFxVolume;
			_audio.pitch = 0.5f + (BasePitch * _desiredSpeed / 10);
		}
			
		// Update rigidbody - apply velocity
		_body.velocity = simplyForward * _desiredSpeed;
		// Velocity is always along the current facing; angular velocity is cleared so collisions
		// don't spin the body.
		_body.angularVelocity = Vector3.zero;

		// Rotate towards next waypoint
		if (_desiredSpeed > 0.1f)
		{
			targetForward.y = 0;
			// Turn rate scales with the remaining angle, times speed/10 above 20 km/h (3 at 30
			// km/h) or 2 otherwise; only horizontal direction is used.
			_transf.rotation = Quaternion.RotateTowards(_transf.rotation, Quaternion.LookRotation(targetForward), Time.deltaTime * Vector3.Angle(targetForward, (simplyForward)) * (_speed > 20 ? _speed / 10 : 2));
		}

		if (oldSpeed > _desiredSpeed)
		{
			if (_brakeIntensity != 1 && _brakeMat != null)
			{
				_brakeIntensity = 1;
				_brakeMat.SetFloat("_Intensity", _brakeIntensity);
			}
		}
		else
		{
			if (_brakeIntensity != 0 && _brakeMat != null)
			{
				_brakeIntensity = 0;
				_brakeMat.SetFloat("_Intensity", _brakeIntensity);
			}
		}

		if (_turnLeftMat != null && _turnRightMat != null)
		{
			if (_turn != TurnDirection.None)
			{
				if (_turnBlinkTime < Time.time)
				{
					_turnBlinkTime = Time.time + 0.4f;
					// Toggles between 0 and 1 every 0.4 s to blink the active side while the other
					// stays off.
					_turnIntensity = 1 - _turnIntensity;
					if (_turn == TurnDirection.Left)
					{
						_turnLeftMat.SetFloat("_Intensity", _turnIntensity);
						_turnRightMat.SetFloat("_Intensity", 0);
					}
					else
					{
						_turnLeftMat.SetFloat("_Intensity", 0);
						_turnRightMat.SetFloat("_Intensity", _turnIntensity);
					}
				}
			}
			else
			{
				if (_turnIntensity != 0)
				{
					_turnIntensity = 0;
					_turnRightMat.SetFloat("_Intensity", _turnIntensity);
					_turnLeftMat.SetFloat("_Intensity", _turnIntensity);
				}
			}
		}
	}

	void OnTriggerEnter(Collider col)
	{
		TrafficWaypoint wp = col.GetComponent<TrafficWaypoint>();
		if (wp == null)
			return;
		// Waypoints facing 90 degrees or more away belong to the opposite direction and are
		// ignored.
		float angle = Vector3.Angle(_transf.forward, wp.transform.forward);
		if (angle >= 90)
			return;
		if (_next == null)
		{
			if (Priority == int.MaxValue)
				Priority = Random.Range(0, int.MaxValue);
			_next = wp;
		}
		// Only the expected target advances the path, so other waypoint triggers passed on the way
		// are ignored.
		if (_next != wp)
		{
			// These vehicles are not ready for next target point yet.
			return;
		}
		_last = _next;
		TrafficWaypoint next;
		if (_forward != null)
		{
			// The cached look-ahead becomes the new target, avoiding a second lookup that could
			// choose a different branch.
			next = _forward;
		}
		else
		{
			next = GetNextWaypoint(_next);
		}
		if (next)
		{
			_forward = GetNextWaypoint(next);
			if (_forward)
			{
				// Length of the next leg, used to estimate distance to the look-ahead's priority
				// waypoints.
				_fwddistance = (next.transform.position - _forward.transform.position).magnitude;
				UpdateNextWaypoint(next);
			}
			else
			{
				// Reached end
				TrafficSystem.Instance().RemoveRunning(gameObject);
			}
		}
		else
		{
			// Reached end
			_next = next;
			TrafficSystem.Instance().RemoveRunning(gameObject);
		}
		// Turn signal comes from the waypoint just passed, else the new target, else the
		// look-ahead.
		if (_last != null)
		{
			if (_last.Turn != TurnDirection.None)
				_turn = _last.Turn;
			else if (_next != null)
			{
				if (_next.Turn != TurnDirection.None)
					_turn = _next.Turn;
				else if (_forward != null)
				{
					_turn = _forward.Turn;
				}
			}
		}
	}

	TrafficWaypoint GetNextWaypoint(TrafficWaypoint wp)
	{
		TrafficWaypoint next = null;
		int count = 0;
		do
		{
			// Retries the same waypoint's lookup while the result has a negative speed limit;
			// after 101 calls the last result is returned as is.
			next = wp.GetNextWaypoint();
			++count;
			if (count > 100)
				break;
		} while (next != null && next.SpeedLimit < 0);
		return next;
	}

	void UpdateNextWaypoint(TrafficWaypoint next)
	{
		// Remove the vehicle at the waypoint from old waypoint and adds it to new waypoint
		_next.RemoveSimpleVehicle(this);
		next.AddSimpleVehicle(this);
		_next = next;
		// Update travel distance and traffic ray length
		TravelDistance += _totalDistance; // Set de DistanceTraveled to the last recorded _totalDistance
		_totalDistance = (_next.transform.position - _transf.position).magnitude; // Set the _totalDistance to total distance to the next waypoint
		// A slower look-ahead within 8 m blends the limit using squared distance over 64, e.g. 4 m
		// apart gives 0.25, so limits 20 ahead and 60 now give 30.
		if (_forward.SpeedLimit < _next.SpeedLimit)
		{
			float dist = (_forward.transform.position - _next.transform.position).sqrMagnitude;
			if (dist < 64) // 8 meters
			{
				_speedLimit = Mathf.Lerp(_forward.SpeedLimit, _next.SpeedLimit, dist / 64);
			}
			else
			{
				_speedLimit = _next.SpeedLimit;
			}
		}
		else
		{
			_speedLimit = _next.SpeedLimit;
		}
	}

	private float UpdateTrafficObstacles()
	{
		float newMaxSpeed = -1;
		// Distance from the ray origin to the target waypoint, shared by all braking rules below.
		_distance = (_next.Transf.position - RaycastOrigin.position).magnitude;
		if (_next.Stop)
		{
			// Determine approximate time to impact
			float timeToImpact = GetTimeToImpact(_desiredSpeed, _distance);
			newMaxSpeed = StopVehicleImpact(timeToImpact, 1);
			// Stop safe distance from next or stop the vehicle
			if (_distance < 1)
			{
				_body.velocity = Vector3.zero;
				_body.angularVelocity = Vector3.zero;
				newMaxSpeed = 0;
			}
			// Stop immediatly
			return newMaxSpeed;
		}

		// Additional priorities - Left side
		if (_next != null && _next.AdditionalPriorities != null && _next.AdditionalPriorities.Length > 0)
		{
			foreach (TrafficWaypoint w in _next.AdditionalPriorities)
			{
				// Any vehicle registered at one of the target's priority waypoints makes this car
				// yield.
				if (w.GetSimpleVehicleCount() > 0)
				{
					float timeToImpact = GetTimeToImpact(_desiredSpeed, _distance);
					newMaxSpeed = StopVehicleTime(timeToImpact, 2);
					return newMaxSpeed;
				}
			}
		}

		// Additional priorities - Right side
		
		if (_forward != null && _forward.AdditionalPriorities != null && _forward.AdditionalPriorities.Length > 0)
		{

			foreach (TrafficWaypoint w in _forward.AdditionalPriorities)
			{
				if (w == null)
					continue;
				if (w.GetSimpleVehicleCount() > 0)
				{
					// The look-ahead's priority waypoints are farther off, so half the next leg is
					// added to the braking distance.
					float timeToImpact = GetTimeToImpact(_desiredSpeed, _distance + _fwddistance / 2);
					newMaxSpeed = StopVehicleTime(timeToImpact, 3);					
					return newMaxSpeed;
				}
			}
			
		}

		// Stop if characters are using the waypoint
		if (_next.Characters.Count > 0)
		{
			float timeToImpact = GetTimeToImpact(_desiredSpeed, _distance);
			newMaxSpeed = StopVehicleImpact(timeToImpact, 4);
			return newMaxSpeed;
		}

		// Update speed
		if (_forward != null)
		{
			if (_forward.Stop || _forward.Characters.Count > 0)
			{
				// Halves the limit in advance when the look-ahead is a stop point or has
				// characters on it.
				_speedLimit = _next.SpeedLimit / 2;
			}
			else
			{
				_speedLimit = _next.SpeedLimit;
			}
		}
		else
		{
			_speedLimit = _next.SpeedLimit;
		}

		// No rule applied, so braking state resets and the next brake recomputes its rate.
		_brakeAmount = -1;
		_brakeType = 0;

		return newMaxSpeed;
	}

	private float StopVehicleImpact(float tti, int type)
	{
		if (_brakeAmount < 0 || type != _brakeType)
		{
			_brakeAmount = _desiredSpeed / tti;
			_brakeType = type;
		}
		// Lerp fraction is speed over time to impact, e.g. 10 m/s and 2 s over 0.02 s gives 0.1,
		// so speed becomes 9.
		return Mathf.Lerp(_desiredSpeed, 0, _desiredSpeed / tti * Time.deltaTime);
	}

	private float StopVehicleTime(float brakeTime, int type)
	{
		if (_brakeAmount < 0 || _brakeType != type)
		{
			_brakeAmount = _desiredSpeed / brakeTime;
			_brakeType = type;
		}
		// Subtracts a fixed amount instead, e.g. 10 m/s and 2 s over 0.02 s gives 9.9, a gentler
		// yield than at a stop point.
		return Mathf.MoveTowards(_desiredSpeed, 0, _desiredSpeed / brakeTime * Time.deltaTime);
	}

	private float GetTimeToImpact(float speed, float distance)
	{
		// A stopped car gets a huge time, giving near-zero braking; zero distance gives 0, making
		// the braking fraction infinite so speed drops to 0.
		if (speed <= 0)
			return 10000;
		if (distance <= 0.0f)
			return 0;
		return distance / speed;
	}

	private bool Depends(SimpleTraffic other)
	{
		// True when the other vehicle is registered at one of this car's target priority
		// waypoints, meaning this car is yielding to it.
		if (_next == null || _next.AdditionalPriorities.Length == 0)
			return false;
		foreach (TrafficWaypoint w in _next.AdditionalPriorities)
		{
			foreach (var v in w.SimpleVehicles)
			{
				if (v == other)
				{
					return true;
				}
			}
		}
		return false;
	}

	public void Suspend()
	{
		// Kinematic freezes physics and disabling the component stops FixedUpdate; Resume reverses
		// both.
		GetComponent<Rigidbody>().isKinematic = true;
		if (GetComponent<AudioSource>())
			GetComponent<AudioSource>().enabled = false;
		this.enabled = false;
	}

	public void Resume()
	{
		if (GetComponent<AudioSource>())
			GetComponent<AudioSource>().enabled = true;
		this.enabled = true;
		GetComponent<Rigidbody>().isKinematic = false;
	}

	public void Reset()
	{
		// Clears the path so the car idles until a waypoint trigger again; Priority keeps its
		// value, so it isn't re-randomized.
		_next = null;
		_forward = null;
	}

	public void SetVisible(bool visible)
	{
		_visible = visible;
	}
	
	public static GameObject GetRigidbodyGameObject(Transform tf)
	{
		Transform tempTransf = tf;
		// Walks up from the hit collider to the first object with a Rigidbody, falling back to the
		// root.
		if (tempTransf.GetComponent<Rigidbody>() != null)
			return tempTransf.gameObject;
		while (tempTransf.parent != null)
		{
			tempTransf = tempTransf.transform.parent;
			if (tempTransf.GetComponent<Rigidbody>() != null)
				return tempTransf.gameObject;
		}
		return tempTransf.gameObject;
	}
	
	public bool IsDepending(Transform transf)
	{
		// Checks the target and look-ahead waypoint transforms against the given transform with
		// SSTools.IsParentTransform.
		if(_next != null && SSTools.IsParentTransform(_next.Transf, transf))
			return true;
		if(_forward != null && SSTools.IsParentTransform(_forward.Transf, transf))
			return true;

		return false;
	}
}

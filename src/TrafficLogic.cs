/*
 * Drives a car along a chain of TrafficWaypoint objects by producing throttle, brake and steering
 * values for the CarController base class. Each FixedUpdate derives a target speed in m/s from two
 * sources: a forward sphere cast against the Traffic layer, and rules on the current and following
 * waypoints (stop flags, priority waypoints, characters, speed limits). It then steers toward the
 * next waypoint and writes the result into _control, which GetInput hands to the base class.
 * Entering the trigger of the expected waypoint advances _next and _forward. Start must run before
 * FixedUpdate, and nothing happens until Next is assigned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turn-signal state: Right and Left blink the matching light in FixedUpdate, and None turns both
/// lights off.
/// </summary>
public enum TurnDirection
{
    None,
    Right,
    Left
}

public class TrafficLogic : CarController
{
    public float GroundOffset = 0f;
    public LayerMask Traffic;
    public float AccelerationTime = 8f;
    public float LightBrakeTime = 5f;
    public float StrongBrakeTime = 2f;
    public float HitDetectionOffset = 2f;
    public Transform RaycastOrigin;
    public Transform Raycast1;
    public Transform Raycast2;
    public float TravelDistance;
    /// <summary>
    /// Random tiebreaker set in Start. When two stopped cars block each other, the one with the
    /// higher value is allowed to creep forward.
    /// </summary>
    public int Priority;
    public int BodyColorSlot = 1;
    public GameObject[] Suspendables;
    public Renderer Body;
    public Renderer BrakeLight;
    public Renderer TurnLeftLight;
    public Renderer TurnRightLight;

    /// <summary>
    /// _next is the waypoint the car steers to. _forward is the one after it, fetched ahead of time
    /// so the next advance can reuse it. _last is the one just passed.
    /// </summary>
    private TrafficWaypoint _next;
    private TrafficWaypoint _forward;
    private TrafficWaypoint _last;
    /// <summary>
    /// _control holds the inputs computed in FixedUpdate, and _lastControl holds the values
    /// GetInput saw on its previous call.
    /// </summary>
    private CarControlStub _control;
    private float _speed;
    /// <summary>
    /// Target speed in m/s. It is compared directly with drivetrain.velo and with speed limits
    /// divided by 3.6.
    /// </summary>
    private float _desiredSpeed;
    private float _distance;
    private float _fwddistance;
    private float _totalDistance;
    private float _trafficCheckDistance;
    /// <summary>
    /// Speed limit in km/h taken from waypoints, converted to m/s where it becomes a target.
    /// </summary>
    private float _speedLimit;
    private Transform _transf;
    private Rigidbody _body;
    /// <summary>
    /// Set when this car is chosen to break a standstill with another car, and cleared only once
    /// the sphere cast stops hitting.
    /// </summary>
    private bool _forced_drive = false;
    private CarControlStub _lastControl = null;
    /// <summary>
    /// A negative _brakeAmount means no deceleration is running. _brakeType records which rule (2,
    /// 3 or 4) started it, so a different rule starts a new one.
    /// </summary>
    private float _brakeAmount = -1f;
    private int _brakeType = 0;
    /// <summary>
    /// Time before which the sphere cast is not repeated; _hit and _lastHit keep the previous
    /// result in between.
    /// </summary>
    private float _nextRay;
    private RaycastHit _lastHit;
    private RaycastHit _groundHit;
    private bool _hit;
    private Material _brakeMat;
    private Material _turnLeftMat;
    private Material _turnRightMat;
    private float _brakeIntensity = 0f;
    private float _turnIntensity = 0f;
    private float _turnBlinkTime;
    private TurnDirection _turn;
    private IWGameManager _iwg;
    /// <summary>
    /// Audio sources that were playing when Suspend ran, re-enabled by Resume.
    /// </summary>
    private List<AudioSource> _audioState = new List<AudioSource>();

    public float Speed { get { return _speed; } }
    public float Distance { get { return _distance; } }

    public TrafficWaypoint Next { 
        get {
        return _next;
        }
        set {
        _next = value;
        }
    }

    /// <summary>
    /// Forwards the values in _control to the base class. While almost stationary (velo at most
    /// 0.5), the first call on which brake or throttle rises from zero passes zero for both, so a
    /// new input takes effect one call later. At higher speed the values pass through unchanged.
    /// </summary>
    protected override void GetInput(out float throttleInput, out float brakeInput, out float steerInput, out float handbrakeInput, out float clutchInput, out bool startEngineInput, out int targetGear)
    {
        handbrakeInput = 0;
        clutchInput = 0;
        targetGear = drivetrain.gear;
        startEngineInput = false;

        steerInput = _control.steerInput;

        if (drivetrain.velo <= 0.5f)
        {
            if (_control.brakeInput > 0 && _lastControl.brakeInput == 0)
            {
                brakeInput = 0;
                throttleInput = 0;
            }
            else if (_control.motorInput > 0 && _lastControl.motorInput == 0)
            {
                brakeInput = 0;
                throttleInput = 0;
            }
            else
            {
                throttleInput = _control.motorInput;
                brakeInput = _control.brakeInput;
            }
        }
        else
        {
            throttleInput = _control.motorInput;
            brakeInput = _control.brakeInput;
        }
        // Recorded on every call, so the rising-edge checks above always compare against the
        // immediately previous call.
        _lastControl.brakeInput = _control.brakeInput;
        _lastControl.motorInput = _control.motorInput;
    }

    protected override void Start()
    {
        base.Start();

        Priority = UnityEngine.Random.Range(0, int.MaxValue);

        _control = new CarControlStub();
        _lastControl = new CarControlStub();

        if (RaycastOrigin == null)
        {
            RaycastOrigin = transform;
        }

        // steerMax turns the steering angle in degrees into the -1..1 steer input in FixedUpdate.
        _control.steerMax = GetComponent<Axles>().frontAxle.maxSteeringAngle;
        _transf = transform;
        _stopped = true;
        _body = GetComponent<Rigidbody>();
        if (BrakeLight)
        {
            // Reading Renderer.material gives this renderer its own material instance, so setting
            // _Intensity later changes only this car's lights.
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

        drivetrain.Shift(drivetrain.first); 

        // FixedUpdate calls NeedFreeRoad on this value, so the game manager has to be an
        // IWGameManager.
        _iwg = GameManager.Instance() as IWGameManager;
    }

    protected override void FixedUpdate()
    {
        if (_next == null)
        {
            return;
        }
        // convert kmh
        _speed = _desiredSpeed * 3.6f;

        // Look-ahead grows with speed: a target of 10 m/s is 36 km/h and gives 18 m, and the clamp
        // keeps it between 5 and 50 m.
        _trafficCheckDistance = Mathf.Clamp(_speed / 2, 5, 50);

        Vector3 fwd = _transf.forward;
        Vector3 nextFwd;
        // When the game manager asks for a free road at this position, the car aims 1.25 units to
        // the right of the waypoint, in the waypoint's own orientation, and signals right.
        if (_iwg.NeedFreeRoad(_transf.position))
        {
            nextFwd = _next.Transf.position;
            nextFwd += _next.Transf.TransformDirection(Vector3.right * 1.25f);
            nextFwd -= _transf.position;
            _turn = TurnDirection.Right;
        }
        else
        {
            nextFwd = _next.Transf.position - _transf.position;
        }

        // The sphere cast (radius 1.5 along the car's forward axis) repeats at most every 0.04 s
        // while something is ahead and every 0.08 s otherwise.
        if (_nextRay < Time.time)
        {
            float size = 1.5f;
            if (Physics.SphereCast(RaycastOrigin.position, size, fwd, out _lastHit, _trafficCheckDistance, Traffic.value, QueryTriggerInteraction.Ignore))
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
        float decel = -1f;
        // Closer hits pull the target harder, as the three bands below show. A limit from
        // UpdateTrafficObstacles is applied only when it is lower than the eased target.
        if (_hit)
        {
            // 1. distance between 20 and 12 => moderate the speed to avoid large differences in the speed when it reaches the obstacle.
            if (_lastHit.distance < 20 && _lastHit.distance >= 12)
            {
                _desiredSpeed = Mathf.MoveTowards(_desiredSpeed, _desiredSpeed / 3, Time.deltaTime * 10f);
                decel = UpdateTrafficObstacles();
                if (decel >= 0 && decel < _desiredSpeed)
                {
                    _desiredSpeed = decel;
                }
            }
            // 2. distance between 12 and 3 => reduce the speed further
            else if (_lastHit.distance < 12 && _lastHit.distance >= 3)
            {
                _desiredSpeed = Mathf.MoveTowards(_desiredSpeed, _desiredSpeed / 4, Time.deltaTime * 12f);
                decel = UpdateTrafficObstacles();
                if (decel >= 0 && decel < _desiredSpeed)
                {
                    _desiredSpeed = decel;
                }
            }
            // 3. distance between 3 and 0.5 => speed should trend towards 0
            else if (_lastHit.distance < 3 && _lastHit.distance >= 0.5)
            {
                _desiredSpeed = Mathf.MoveTowards(_desiredSpeed, 0, Time.deltaTime * 24f);
                decel = UpdateTrafficObstacles();
                if (decel >= 0 && decel < _desiredSpeed)
                {
                    _desiredSpeed = decel;
                }
            }
            else if (_lastHit.distance < 0.5)
            {
                _desiredSpeed = 0;
            }

            // A car granted forced driving creeps its target toward 3 m/s even though something is
            // still ahead.
            if (_forced_drive)
            {
                _desiredSpeed = Mathf.MoveTowards(_desiredSpeed, 3, Time.deltaTime);
            }
            else
            {
                // Standstill resolution applies only when this car and the car that was hit are
                // both nearly stopped. This car may then move if the other car waits on a priority
                // waypoint that holds this car, or if this car's Priority is higher.
                if (drivetrain.velo < 0.1f)
                {
                    GameObject go = GetRigidbodyGameObject(_lastHit.transform);
                    if (go != null)
                    {
                        TrafficLogic other = go.GetComponent<TrafficLogic>();
                        if (other != null)
                        {
                            if (other.drivetrain.velo < 0.1f)
                            {
                                if (other.Depends(this))
                                {
                                    _forced_drive = true;
                                }
                                else if (Priority > other.Priority)
                                {
                                    _forced_drive = true;
                                }
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // With nothing ahead, any waypoint rule sets the target directly. Otherwise the target
            // moves toward the speed limit in m/s, falling at 4 m/s per second and rising at 2.
            _forced_drive = false;

            decel = UpdateTrafficObstacles();
            if (decel >= 0)
            {
                _desiredSpeed = decel;
            }
            else
            {
                float speedmslimit = _speedLimit / 3.6f;
                if (_desiredSpeed > speedmslimit)
                {
                    _desiredSpeed = Mathf.MoveTowards(_desiredSpeed, speedmslimit, Time.deltaTime * 4f);
                }
                else
                {
                    _desiredSpeed = Mathf.MoveTowards(_desiredSpeed, speedmslimit, Time.deltaTime * 2f);
                }
            }
        }

        // Steering aims halfway between the direction to the waypoint and the waypoint's own
        // facing. The averaged angle is scaled by steerMax and given its sign: a 15 degree blend
        // with a 30 degree steerMax gives 0.5, and anything beyond steerMax saturates at 1.
        float angleBlend = SidedAngle(fwd, nextFwd);
        float tempAngle = SidedAngle(fwd, _next.Transf.forward);
        angleBlend = (angleBlend + tempAngle) / 2;
        _control.steerInput = Mathf.Lerp(0f, 1f, Math.Abs(angleBlend) / _control.steerMax);
        _control.steerInput = angleBlend > 0 ? _control.steerInput : -_control.steerInput;
        _control.steerInput = Mathf.Clamp(_control.steerInput, -1f, 1f);

        // A zero target always brakes fully. Otherwise throttle or brake grows with the gap
        // between target and actual speed: a 2 m/s shortfall gives 0.1 + 0.9 * 0.5 = 0.55
        // throttle, and a gap of 4 m/s or more gives full input.
        if (_desiredSpeed == 0)
        {
            _control.brakeInput = 1f;
            _control.motorInput = 0f;
        }
        else
        {
            float dspeedms = _desiredSpeed - drivetrain.velo;
            if (drivetrain.velo < _desiredSpeed)
            {
                _control.brakeInput = 0f;
                _control.motorInput = Mathf.Lerp(0.1f, 1f, dspeedms / 4f);
            }
            else
            {
                _control.brakeInput = Mathf.Lerp(0.1f, 1f, -dspeedms / 4f);
                _control.motorInput = 0f;
            }
        }

        // The brake light material is written only when its state changes, with 0.1 brake as the
        // threshold.
        if (_control.brakeInput > 0.1f)
        {
            if (_brakeIntensity != 1)
            {
                _brakeIntensity = 1;
                if (_brakeMat != null)
                {
                    _brakeMat.SetFloat("_Intensity", _brakeIntensity);
                }
            }
        }
        else
        {
            if (_brakeIntensity != 0)
            {
                _brakeIntensity = 0;
                if (_brakeMat != null)
                {
                    _brakeMat.SetFloat("_Intensity", _brakeIntensity);
                }
            }
        }

        if (_turnLeftMat != null && _turnRightMat != null)
        {
            if (_turn != TurnDirection.None)
            {
                // _turnIntensity flips between 0 and 1 every 0.4 s, and only the light on the
                // signalled side blinks.
                if (_turnBlinkTime < Time.time)
                {
                    _turnBlinkTime = Time.time + 0.4f;
                    _turnIntensity = 1 - _turnIntensity;
                    if (_turn == TurnDirection.Left)
                    {
                        _turnLeftMat.SetFloat("_Intensity", _turnIntensity);
                        _turnRightMat.SetFloat("_Intensity", 0f);
                    }
                    else
                    {
                        _turnLeftMat.SetFloat("_Intensity", 0f);
                        _turnRightMat.SetFloat("_Intensity", _turnIntensity);
                    }
                }
            }
            else
            {
                if (_turnIntensity != 0)
                {
                    _turnIntensity = 0f;
                    _turnRightMat.SetFloat("_Intensity", _turnIntensity);
                    _turnLeftMat.SetFloat("_Intensity", _turnIntensity);
                }
            }
        }

        base.FixedUpdate();
    }

    /// <summary>
    /// Returns a maximum speed in m/s imposed by waypoint rules, or -1 when none applies, and
    /// refreshes _distance on the way. Rules are checked in order and the first match wins: a stop
    /// flag on _next, occupied priority waypoints of _next, those of _forward, then characters on
    /// _next. When none applies it updates _speedLimit and clears the running deceleration state.
    /// </summary>
    private float UpdateTrafficObstacles()
    {
        float newMaxSpeed = -1f;
        _distance = (_next.Transf.position - RaycastOrigin.position).magnitude;

        if (_next.Stop)
        {
            // Approaching a stop, the cap slides from the waypoint's limit down to 2 m/s as
            // distance shrinks. t = 5/(d+0.1) is 0.5 at 9.9 m and reaches 1 at 4.9 m and closer.
            newMaxSpeed = Mathf.Lerp(_next.SpeedLimit / 3.6f, 2f, 5f / (_distance + 0.1f));
            // Within 1 m and below 5.5 m/s the rigidbody is halted outright and the cap is 0.
            if (_distance < 1 && drivetrain.velo < 5.5)
            {
                _body.velocity = Vector3.zero;
                _body.angularVelocity = Vector3.zero;
                newMaxSpeed = 0;
            }
        
            return newMaxSpeed;
        }

        if (_next != null && _next.AdditionalPriorities != null && _next.AdditionalPriorities.Length > 0)
        {
            foreach (TrafficWaypoint tw in _next.AdditionalPriorities)
            {
                if (tw.GetSimpleVehicleCount() > 0)
                {
                    // Deceleration is paced so the target reaches zero over the time the car needs
                    // to cover the remaining distance at its current target.
                    float brakeTime = GetTimeToImpact(_desiredSpeed, _distance);
                    newMaxSpeed = StopVehicleTime(brakeTime, 2);
                    return newMaxSpeed;
                }
            }
        }

        if (_forward != null && _forward.AdditionalPriorities != null && _forward.AdditionalPriorities.Length > 0)
        {
            foreach (TrafficWaypoint tw in _forward.AdditionalPriorities)
            {
                if (tw == null) continue;
                if (tw.GetSimpleVehicleCount() > 0)
                {
                    // For a priority waypoint on _forward, the stopping distance runs to the
                    // halfway point between _next and _forward.
                    float brakeTime = GetTimeToImpact(_desiredSpeed, _distance + _fwddistance / 2);
                    newMaxSpeed = StopVehicleTime(brakeTime, 3);
                    return newMaxSpeed;
                }
            }
        }

        if (_next.Characters.Count > 0)
        {
            float tti = GetTimeToImpact(_desiredSpeed, _distance);
            newMaxSpeed = StopVehicleImpact(tti, 4);
            return newMaxSpeed;
        }

        if (_forward != null)
        {
            if (_forward.Stop || _forward.Characters.Count > 0)
            {
                _speedLimit = _next.SpeedLimit / 2;
            }
            else
            {
                // Blends the limits by closeness to _next with t = 1/(d+0.1). Far away the current
                // limit dominates, and at about 0.9 m or closer the forward limit applies fully. A
                // stop or characters on _forward halve the current limit instead.
                _speedLimit = Mathf.Lerp(_next.SpeedLimit, _forward.SpeedLimit, 1f / (_distance + 0.1f));
            }
        }
        else
        {
            _speedLimit = _next.SpeedLimit;
        }

        _brakeAmount = -1f;
        _brakeType = 0;

        return newMaxSpeed;
    }

    /// <summary>
    /// Scales the target by (1 - target/tti*dt). A 10 m/s target with 2 s to impact at dt 0.02
    /// drops by 10%, to 9 m/s.
    /// </summary>
    private float StopVehicleImpact(float tti, int type)
    {
        if (_brakeAmount < 0 || type != _brakeType)
        {
            _brakeAmount = _desiredSpeed / tti;
            _brakeType = type;
        }

        return Mathf.Lerp(_desiredSpeed, 0, _desiredSpeed / tti * Time.deltaTime);
    }

    /// <summary>
    /// Lowers the target linearly by target/brakeTime*dt: 10 m/s with 2 s at dt 0.02 loses 0.1 m/s.
    /// Both values are recomputed every step, so the cut keeps changing as the car closes in.
    /// </summary>
    private float StopVehicleTime(float brakeTime, int type)
    {
        if (_brakeAmount < 0 || _brakeType != type)
        {
            _brakeAmount = _desiredSpeed / brakeTime;
            _brakeType = type;
        }

        return Mathf.MoveTowards(_desiredSpeed, 0, _desiredSpeed / brakeTime * Time.deltaTime);
    }

    /// <summary>
    /// Writes brake and motor directly into _control instead of returning a speed. Returns true
    /// when a rule applied: a counted priority vehicle, a stop flag, or characters on _next.
    /// Otherwise it adjusts _speedLimit when _next has exactly one destination, then returns false.
    /// </summary>
    private bool CheckTrafficObstacles()
    {
        if (_next != null && _next.AdditionalPriorities != null && _next.AdditionalPriorities.Length > 0)
        {
            foreach (TrafficWaypoint tw in _next.AdditionalPriorities)
            {
                if (tw.GetPriorityVehicleCount() > 0)
                {
                    StopVehicleTime(StrongBrakeTime);
                    return true;
                }
            }
        }

        if (_next.Stop)
        {
            float tti = GetTimeToImpact(_speed / 3.6f, _distance);
            StopVehicleImpact(tti);

            if (_speed < 1f)
            {
                _control.brakeInput = 0f;
            }

            // Within 0.7 m of a stop the rigidbody is halted and both inputs cleared.
            if (_distance < 0.7f)
            {
                GetComponent<Rigidbody>().velocity = Vector3.zero;
                GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
                _control.motorInput = 0f;
                _control.brakeInput = 0f;
            }

            return true;
        }

        if (_next.Characters.Count > 0)
        {
            float tti = GetTimeToImpact(_speed / 3.6f, _distance);
            StopVehicleImpact(tti);
            return true;
        }

        if (_next.Destinations != null && _next.Destinations.Length == 1)
        {
            if (_next.Destinations[0].Stop || _next.Destinations[0].Characters.Count > 0)
            {
                _speedLimit = _next.SpeedLimit / 2;
            }
            else
            {
                _speedLimit = _next.SpeedLimit;
            }
        }

        return false;
    }

    /// <summary>
    /// Brake from time to impact: 1 s or less gives full brake, 3 s or more gives none, and 2 s
    /// gives 0.5.
    /// </summary>
    private void StopVehicleImpact(float tti)
    {
        _control.gearInput = 0;
        _control.motorInput = 0;
        _control.brakeInput = Mathf.Lerp(1, 0, (tti - 1) / 2);
    }

    /// <summary>
    /// Brake rises by dt/brakeTime per call, going from 0 to full over brakeTime seconds, clamped
    /// to 0..1.
    /// </summary>
    private void StopVehicleTime(float brakeTime)
    {
        _control.gearInput = 0;
        _control.motorInput = 0;
        _control.brakeInput += Time.deltaTime / brakeTime;
        _control.brakeInput = Mathf.Clamp01(_control.brakeInput);
    }

    /// <summary>
    /// Seconds to cover the distance at the given speed. A non-positive speed yields 10000 and a
    /// non-positive distance yields 0.
    /// </summary>
    private float GetTimeToImpact(float speed, float distance)
    {
        if (speed <= 0) return 10000;
        if (distance <= 0) return 0;
        return distance / speed;
    }

    /// <summary>
    /// Moves _speed (km/h) toward _speedLimit. It accelerates over AccelerationTime while below the
    /// limit and brakes over StrongBrakeTime above 120% of it. In between it eases both inputs off
    /// over LightBrakeTime.
    /// </summary>
    private void UpdateSpeed()
    {
        if (_speed < _speedLimit)
        {
            _control.motorInput += Time.deltaTime / AccelerationTime;
            _control.brakeInput = 0;
        }
        else if (_speed > _speedLimit * 1.2)
        {
            _control.motorInput = 0;
            _control.brakeInput += Time.deltaTime / StrongBrakeTime;
        }
        else
        {
            _control.brakeInput -= Time.deltaTime / LightBrakeTime;
            _control.motorInput -= Time.deltaTime / LightBrakeTime;
        }
    }

    /// <summary>
    /// Walks up from tf and returns the game object of the first transform that has a Rigidbody; if
    /// none has one, it returns the root object.
    /// </summary>
    public static GameObject GetRigidbodyGameObject(Transform tf)
    {
        Transform parent = tf;
        if (parent.GetComponent<Rigidbody>() != null)
        {
            return parent.gameObject;
        }

        while (parent.parent != null)
        {
            if (parent.GetComponent<Rigidbody>() != null)
            {
                return parent.gameObject;
            }

            parent = parent.transform.parent;
        }

        return parent.gameObject;
    }

    /// <summary>
    /// Signed horizontal angle in degrees from vec1 to vec2, with y dropped from both. The sign is
    /// positive when vec2 points toward Cross(up, vec1), which is +x for vec1 = +z.
    /// </summary>
    public static float SidedAngle(Vector3 vec1, Vector3 vec2)
    {
        vec1.y = 0;
        Vector3 left = Vector3.Cross(Vector3.up, vec1);
        vec2.y = 0;
        float ang = Vector3.Angle(vec2, vec1);
        float sign = (Vector3.Dot(vec2, left) > 0) ? 1.0F : -1.0F;
        return sign * ang;
    }

    private void OnTriggerEnter(Collider col)
    {
        TrafficWaypoint tw = col.GetComponent<TrafficWaypoint>();
        if (tw == null)
        {
            return;
        }

        _SetNextWaypoint(tw);
    }

    /// <summary>
    /// Advances the route when the car enters the trigger of its current _next. Waypoints facing 90
    /// degrees or more away from the car are ignored, and so is any other waypoint.
    /// </summary>
    private void _SetNextWaypoint(TrafficWaypoint tw)
    {
        float f = Vector3.Angle(_transf.forward, tw.transform.forward);
        if (f >= 90)
        {
            return;
        }

        if (_next != tw)
        {
            return;
        }

        _last = _next;

        // The prefetched _forward becomes the new _next, and the waypoint after it becomes the new
        // _forward. With no further waypoint the car is removed from TrafficSystem's running set;
        // if only the forward one is missing, _next stays as it was.
        TrafficWaypoint next;
        if (_forward != null)
        {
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
                _fwddistance = (next.transform.position - _forward.transform.position).magnitude;
                UpdateNextWaypoint(next);
            }
            else
            {
                TrafficSystem.Instance().RemoveRunning(gameObject);
            }
        }
        else
        {
            _next = next;
            TrafficSystem.Instance().RemoveRunning(gameObject);
        }

        // The turn signal comes from _last, then _next, whichever has a turn set. Failing both,
        // _forward's value is copied as is, so a None there switches the signal off.
        if (_last != null)
        {
            if (_last.Turn != TurnDirection.None)
            {
                _turn = _last.Turn;
            }
            else if (_next != null)
            {
                if (_next.Turn != TurnDirection.None)
                {
                    _turn = _next.Turn;
                }
                else if (_forward != null)
                {
                    _turn = _forward.Turn;
                }
            }
        }
    }


    /// <summary>
    /// Asks wp for a successor again and again until it returns null or one with a non-negative
    /// SpeedLimit. After 101 calls it stops and returns the last result as is.
    /// </summary>
    private TrafficWaypoint GetNextWaypoint(TrafficWaypoint wp)
    {
        TrafficWaypoint ret = null;
        int counter = 0;
        do
        {
            ret = wp.GetNextWaypoint();
            counter++;
            if (counter > 100) break;
        }
        while (ret != null && ret.SpeedLimit < 0);

        return ret;
    }

    /// <summary>
    /// Moves this car's registration from the old _next to the new one, so other cars' priority
    /// checks see it on the waypoint it is heading for.
    /// </summary>
    private void UpdateNextWaypoint(TrafficWaypoint next)
    {
        _next.RemovePriorityVehicle(this);
        next.AddPriorityVehicle(this);

        _next = next;

        // Adds the straight-line length measured at the previous advance, from the car to the
        // waypoint it was then heading for.
        TravelDistance += _totalDistance;

        _totalDistance = (_next.transform.position - _transf.position).magnitude;

        if (_forward != null)
        {
            if (_forward.SpeedLimit < _next.SpeedLimit)
            {
                // 64 is a squared distance, so this applies when the slower forward waypoint is
                // within 8 m. The limit then blends from the forward limit up to the next one by
                // squared distance: 4 m away gives t = 16/64 = 0.25, mostly the forward limit.
                float dist = (_forward.transform.position - _transf.position).sqrMagnitude;
                if (dist < 64f)
                {
                    _speedLimit = Mathf.Lerp(_forward.SpeedLimit, _next.SpeedLimit, dist / 64f);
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
        else
        {
            _speedLimit = _next.SpeedLimit;
        }
    }

    /// <summary>
    /// Unregisters from the current waypoint so a destroyed car no longer counts as a vehicle
    /// there.
    /// </summary>
    private void OnDestroy()
    {
        if (_next != null)
        {
            _next.RemovePriorityVehicle(this);
        }
    }

    /// <summary>
    /// True when other is among the vehicles registered on any priority waypoint of this car's
    /// _next.
    /// </summary>
    private bool Depends(TrafficLogic other)
    {
        if (_next == null || _next.AdditionalPriorities.Length == 0) return false;

        foreach (TrafficWaypoint tw in _next.AdditionalPriorities)
        {
            foreach (TrafficLogic v in tw.Vehicles)
            {
                if (v == other)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Freezes the car without destroying it. Physics becomes kinematic, the vehicle components are
    /// disabled, and playing audio sources are disabled and remembered. Suspendables are
    /// deactivated, and this component is disabled so FixedUpdate stops.
    /// </summary>
    public void Suspend()
    {
        GetComponent<Rigidbody>().isKinematic = true;
        GetComponent<Drivetrain>().enabled = false;
        GetComponent<CarDynamics>().enabled = false;
        GetComponent<Axles>().enabled = false;
        GetComponent<SoundController>().enabled = false;

        AudioSource[] audios = GetComponentsInChildren<AudioSource>();
        foreach(AudioSource audio in audios)
        {
            if (audio.isPlaying)
            {
                _audioState.Add(audio);
                audio.enabled = false;
            }
        }

        foreach(GameObject go in Suspendables)
        {
            go.SetActive(false);
        }

        enabled = false;
    }

    /// <summary>
    /// Reverses Suspend. Only the audio sources recorded there are re-enabled, and the list is
    /// cleared for the next Suspend. The rigidbody turns dynamic last, after the components are
    /// back.
    /// </summary>
    public void Resume()
    {
        GetComponent<Drivetrain>().enabled = true;
        GetComponent<CarDynamics>().enabled = true;
        GetComponent<Axles>().enabled = true;
        GetComponent<SoundController>().enabled = true;

        foreach (AudioSource audio in _audioState)
        {
            audio.enabled = true;
        }

        _audioState.Clear();

        foreach (GameObject go in Suspendables)
        {
            go.SetActive(true);
        }

        enabled = true;
        GetComponent<Rigidbody>().isKinematic = false;
    }

    /// <summary>
    /// Clears the route; FixedUpdate does nothing until Next is assigned again.
    /// </summary>
    public void Reset()
    {
        _next = null;
        _forward = null;
    }

    /// <summary>
    /// True when transf relates to the Transf of _next or _forward according to
    /// SSTools.IsParentTransform.
    /// </summary>
    public bool IsDepending(Transform transf)
    {
        if (_next != null)
        {
            if (SSTools.IsParentTransform(_next.Transf, transf))
            {
                return true;
            }
        }

        if (_forward != null)
        {
            if (SSTools.IsParentTransform(_forward.Transf, transf))
            {
                return true;
            }
        }
        return false;
    }
}

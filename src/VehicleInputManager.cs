/*
 * Drives a player vehicle on top of CarController: it turns player input into throttle, brake,
 * steering and gear requests, runs cruise control, and keeps the fuel gauge, speed label, exhaust
 * particles, dirt, paint, wheels, accessories, cameras and lights in step with the car. Awake
 * caches components and shader property IDs and takes MainCamera from the game manager. Initialize
 * must then be called with the vehicle properties, PlayerInput, camera index and gearbox mode,
 * because GetInput reads _input and SetCamera reads MainCamera. Gear requests wait in _gear until
 * GetInput resolves them, and FixedUpdate computes the cruise throttle that GetInput then
 * substitutes for the player's throttle. SerializeState and DeserializeState save and restore only
 * position and rotation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VehicleInputManager : CarController
{
	// Game elements
	public GameObject[] Headlamps;
	public Renderer[] ShadowCasters;
	public Renderer[] PaintDirtTargets;		// Renderers that have paint or dirt applied to them
	public Material[] PaintTextureTargets;	// These materials have paint applied to them (no dirt)
	public Material Aluminium;
	public Material Chrome;
	public Transform[] DrivingCameras;
	public GameObject[] InteriorObjects;
	public GameObject[] ExteriorObjects;
	public VehicleDashboard Dashboard;
	public AudioSource HornAudio;
	public GameObject AccessoryRoot;

	// protected members
	protected PlayerInput _input;
	protected Transform _transf;
	protected MonoBehaviour MainCamera;
	protected Vector3 _prevPos;
	protected CarGameManager _gm;
	protected TrafficWaypoint _currentWaypoint;
	/// <summary>
	/// A value of -1 means no request is pending; GetInput consumes a request and resets it to -1.
	/// </summary>
	protected int _gear = -1;					// used to remember gear attempted before final gear operation
	protected IWManager _iw;					// reference to the player's internet watch device
	protected UISprite _fuelui;
	protected UILabel _speedui;
	protected AccessoryProperties[] _accessories;

	// Player tracking
	protected float _travelDistance = 0f;
	protected FuelTank _fuelTank;
	protected Rain _rain;
	protected Axles _axles;
	protected AlarmBeacons _beacons;

	// dirt
	protected int _dirtid, _basetexid, _reflectcolorid, _colorid;
	/// <summary>
	/// Shader dirt amount, clamped to 0..1 in FixedUpdate and pushed to the materials by ApplyDirt.
	/// </summary>
	protected float _dirt = 0f;

	// JalreFen
	protected IWGameManager _ggm;

	// Particle systems for visual cues
	protected ParticleSystem[] _exhausts;

	// Cameras
	protected int _cam;

	// Lights
	Flare _flare;
	/// <summary>
	/// It is also an index into Headlamps, advanced modulo Headlamps.Length by ChangeBeam.
	/// </summary>
	protected int _beam;			// 0 - low beam, 1 - high beam

	// Cruise control
	float _cruiseVelo = 0f;
	/// <summary>
	/// Told true when cruise engages and false when it disengages; a zero _cruiseVelo means cruise
	/// is off.
	/// </summary>
	SSTools.CallbackArg _cruiseStatusCallback;
	/// <summary>
	/// Set in FixedUpdate from the speed gap and put in place of the player's throttle in GetInput,
	/// so each step uses the previous step's value.
	/// </summary>
	float _cruiseThrottle;

	// Serialization

	public virtual IDictionary SerializeState()
	{
		// Positions and angles are stored as three-float arrays rounded to two decimals, so
		// 12.3456 is saved as 12.35.
		Dictionary<string, object> vid = new Dictionary<string, object>();

		// Below y -100 an empty dictionary is returned, so a vehicle that has fallen out of the
		// world is not saved, and DeserializeState then leaves it where it spawns.
		if( _transf.position.y < -100 )
			return vid;

		vid.Add( "pos", new float[] {
			(float)System.Math.Round( _transf.position.x, 2 ),
			(float)System.Math.Round( _transf.position.y, 2 ),
			(float)System.Math.Round( _transf.position.z, 2 )
		});

		// eulerAngles are in degrees and come back in the 0..360 range.
		vid.Add( "rot", new float[] {
			(float)System.Math.Round( _transf.eulerAngles.x, 2 ),
			(float)System.Math.Round( _transf.eulerAngles.y, 2 ),
			(float)System.Math.Round( _transf.eulerAngles.z, 2 )
		});

		return vid;
	}

	public virtual void DeserializeState(IDictionary d)
	{
		if( d == null )
			return;

		if( d.Contains("pos") )
		{
			IList pos = d["pos"] as IList;
			// A saved height below -100 drops the "trailer" entry from the caller's dictionary and
			// returns before rotation is read.
			if( ( SSTools.ToFloat( pos[1] ) ) < -100 )
			{
				d.Remove("trailer");
				return;
			}

			_transf.position = new Vector3( SSTools.ToFloat( pos[0] ), SSTools.ToFloat( pos[1] ), SSTools.ToFloat( pos[2] ) );
		}

		if( d.Contains("rot") )
		{
			IList rot = d["rot"] as IList;
			_transf.eulerAngles = new Vector3( SSTools.ToFloat( rot[0] ), SSTools.ToFloat( rot[1] ), SSTools.ToFloat( rot[2] ) );
		}
	}

	public virtual Bounds GetBounds()
	{
		return SSTools.CalculateBounds( gameObject );
	}

	/// <summary>
	/// Every rain method does nothing when no Rain child was found in Awake; here the rain also
	/// needs to know whether the camera is in the cabin.
	/// </summary>
	public void StartRain( bool rain )
	{
		if( !_rain )
			return;

		_rain.SetRaining( rain, IsFirstPersonCamera() );
	}

	public void PauseRain()
	{
		if( !_rain )
			return;

		_rain.Pause();
	}

	public void ResumeRain()
	{
		if( !_rain )
			return;

		_rain.Resume();
	}

	/// <summary>
	/// Returns 0 without a rain system, otherwise the value SwitchWipers returns.
	/// </summary>
	public int OnWipers()
	{
		if( !_rain )
			return 0;

		return _rain.SwitchWipers();
	}

	public bool IsRainSystemAvailable()
	{
		return _rain != null;
	}

	#region Properties

	public int TravelDistance
	{
		get	{
			// Only the getter scales; the setter stores the raw value, so setting 108 then reading
			// gives 1000.
			return Mathf.RoundToInt( _travelDistance * 1000f / 108f );
		}
		set	{
			_travelDistance = value;
		}
	}

	/// <summary>
	/// FixedUpdate measures distance from _prevPos, so call this after teleporting or the jump is
	/// counted as travel and also reduces dirt.
	/// </summary>
	public void ResetDistancePosition()
	{
		_prevPos = _transf.position;
	}

	public TrafficWaypoint Waypoint
	{
		get {
			return _currentWaypoint;
		}
		set {
			_currentWaypoint = value;
		}
	}

	public Drivetrain Drivetrain
	{
		get {
			return drivetrain;
		}
	}

	public float Dirt
	{
		set	{
			// The value is not clamped here; FixedUpdate clamps it on its next step.
			_dirt = value;
			ApplyDirt();
		}
		get	{
			return _dirt;
		}
	}

	public AlarmBeacons Beacons
	{
		get	{
			return _beacons;
		}
	}

	public FuelTank FuelTank
	{
		get	{
			// Lazily takes the drivetrain's first tank; with no tanks it stays null and is looked
			// up again on every access.
			if( _fuelTank == null && drivetrain.fuelTanks.Length > 0 )
				_fuelTank = drivetrain.fuelTanks[0];

			return _fuelTank;
		}
	}

	public MonoBehaviour CameraScript
	{
		get	{
			return MainCamera;
		}
	}

	public float Velocity
	{
		get {
			// Reads 0 when no drivetrain is attached.
			if( drivetrain )
				return drivetrain.velo;

			return 0.0f;
		}
	}
	
	public AccessoryProperties[] Accessories
	{
		get
		{
			if( AccessoryRoot )
			{
				// An empty result is searched again on every access; the search includes inactive
				// children.
				if( _accessories == null || _accessories.Length == 0 )
					_accessories = AccessoryRoot.GetComponentsInChildren<AccessoryProperties>( true );
			}
			else if( _accessories == null ) {
				// Without AccessoryRoot an empty array is cached, so callers can loop without null
				// checks.
				_accessories = new AccessoryProperties[0];
			}
		
			return _accessories;
		}
	}
	#endregion


	#region MonoBehaviour
	protected override void Awake()
	{
		base.Awake();
		
		_transf = transform;

		_gm = GameManager.Instance() as CarGameManager;
		// Without a CarGameManager MainCamera stays null, and Initialize and SetCamera, which call
		// MainCamera.GetComponent, cannot run.
		if( _gm )
			MainCamera = _gm.MainCamera.GetComponent<CameraSmoothFollow>();
		_ggm = _gm as IWGameManager;

		_rain = GetComponentInChildren<Rain>();
		_axles = GetComponent<Axles>();
		_beacons = GetComponent<AlarmBeacons>();
		if( _beacons )
		{
			// Starts with no UI button; SetAccessories may later replace _beacons with an
			// accessory's beacons and a button.
			_beacons.Initialize( null );
			SoundController sc = GetComponent<SoundController>();
			if( sc )
				sc.alarm = _beacons;
		}

		// IDs are looked up once so the per-step SetFloat and SetColor calls avoid string lookups.
		_dirtid = Shader.PropertyToID( "_DirtAmount" );
		_basetexid = Shader.PropertyToID( "_BaseTex" );
		_reflectcolorid = Shader.PropertyToID( "_ReflectColor" );
		_colorid = Shader.PropertyToID( "_Color" );
	}

	protected override void Start()
	{
		base.Start();

		if( GameMenuHelper.Instance )
		{
			_fuelui = GameMenuHelper.Instance.Fuel;
			// The fuel gauge's parent is hidden when the vehicle has no fuel tank.
			_fuelui.transform.parent.gameObject.SetActive( FuelTank != null );
			_speedui = GameMenuHelper.Instance.Speed;
		}

		// turn off shadow casting inside cabin
		foreach( Renderer r in ShadowCasters )
			r.receiveShadows = false;
		
		// Seeds the distance origin so the first FixedUpdate does not measure from the world
		// origin.
		_prevPos = _transf.position;
	}

	protected override void Update()
	{
		base.Update();
		
		// Update effects to visually represent the speed of the engine
		if( _exhausts != null )
		{
			// _exhausts is only filled once SetAccessories shows an exhaust accessory.
			foreach( ParticleSystem es in _exhausts )
			{
				if( FuelTank == null || FuelTank.currentFuel > 0 )
				{
					// At 3000 rpm the emission rate is 36 and the start speed 1.5; smoke goes from
					// white at zero throttle to black at full throttle.
					es.emissionRate = drivetrain.rpm * 0.012f;
					es.startSpeed = drivetrain.rpm * 0.0005f;
					es.startColor = Color.Lerp( Color.white, Color.black, throttle );
				}
				else
				{
					// An empty tank stops the smoke.
					es.emissionRate = 0;
				}
			}
		}

		if( FuelTank != null && _fuelui != null )
		{
			// 30 of 60 litres gives 0.5 and dark green; 0.2 falls through to orange at the 0.15
			// threshold; below 0.15 it turns red.
			_fuelui.fillAmount = FuelTank.currentFuel / FuelTank.tankCapacity;
			if( _fuelui.fillAmount >= 0.5f ) _fuelui.color = SSTools.darkgreen;
			else if( _fuelui.fillAmount >= 0.3f ) _fuelui.color = Color.yellow;
			else if( _fuelui.fillAmount >= 0.15f ) _fuelui.color = SSTools.orange;
			else _fuelui.color = Color.red;
		}
	}
	protected override void FixedUpdate()
	{
		base.FixedUpdate();

		if( _speedui != null )	// allow for debugging without UI present
		{
			_speedui.text = Mathf.RoundToInt(drivetrain.FakeVeloKmh).ToString();
		}

		// Cruise Control
		if( _cruiseVelo > 0 )
		{
			// Below 3 cruise is cancelled and the method returns early, which skips this step's
			// distance, dirt and grip updates.
			if( drivetrain.velo < 3.0f )	// stopped
			{
				_cruiseVelo = 0;
				if( _cruiseStatusCallback != null )
					_cruiseStatusCallback( false );
				return;
			}

			float vdiff = _cruiseVelo - drivetrain.velo;
			// Lerp clamps its factor to 0..1: at or above the target speed the throttle is 0.1, 2
			// below it is 0.55, and 4 or more below it is 1.
			_cruiseThrottle = Mathf.Lerp( 0.1f, 1, vdiff / 4 );
		}

		// calculate travel distance
		float d = (_transf.position - _prevPos).magnitude;
		// Distance is in world units since the last physics step.
		_travelDistance += d;
		_prevPos = _transf.position;

		// 100 units of travel removes 0.01 dirt.
		_dirt -= d * 0.0001f;	// dirt decreases over distance
		_dirt = Mathf.Clamp01( _dirt );
		ApplyDirt();

		float maxslip = 0;
		// Above 30 km/h the largest absolute lateral slip of any wheel is clamped, halved and
		// given to every wheel; gripVelo grows 0.001 per km/h, so 80 km/h gives 0.05. Below 30
		// km/h both values stay as last set.
		if( drivetrain.FakeVeloKmh > 30 )
		{
			foreach( Wheel w in _axles.allWheels )
			{
				float slip = Mathf.Abs( w.lateralSlip );
				if( slip > maxslip )
					maxslip = slip;
			}

			foreach( Wheel w in _axles.allWheels )
			{
				w.gripSlip = Mathf.Clamp01( maxslip ) * 0.5f;
				w.gripVelo = (drivetrain.FakeVeloKmh - 30) * 0.001f;
			}
		}
	}

	protected override void GetInput( out float throttleInput, out float brakeInput, out float steerInput, out float handbrakeInput, out float clutchInput, out bool startEngineInput, out int targetGear )
	{
		// Handbrake, brake and steering come straight from PlayerInput; clutch and engine start
		// are fixed further down.
		_input.GetInput( out throttleInput, out brakeInput, out steerInput, out handbrakeInput );
		if( _gear >= 0 )
		{
			// Asking for a forward gear while reversing faster than 1 sets grindGears and keeps
			// the current gear; at lower speed the request goes through.
			if( drivetrain.gear == drivetrain.firstReverse )
			{
				if( _gear >= drivetrain.first && drivetrain.velo > 1 )
				{
					drivetrain.grindGears = true;
					targetGear = drivetrain.gear;
				}
				else
				{
					targetGear = _gear;
				}
			}
			else
			{
				if( drivetrain.gear >= drivetrain.first )
				{
					// The reverse case mirrored: reverse requested while moving forward faster
					// than 1 grinds and keeps the gear.
					if( _gear == drivetrain.firstReverse && drivetrain.velo > 1 )
					{
						drivetrain.grindGears = true;
						targetGear = drivetrain.gear;
					}
					else
					{
						targetGear = _gear;
					}
				}
				else
				{
					// From neutral, or any gear below first that is not first reverse, the request
					// is applied at once.
					targetGear = _gear;
				}
			}
			
			// Each request is used once; a refused request is dropped, not retried.
			_gear = -1;
		}
		else
			targetGear = drivetrain.gear;
		
		// Once the drivetrain has reached the target gear, the input's gear display is synced and
		// the follow camera is locked while reversing.
		if( drivetrain.gear == targetGear && _input.Gear != drivetrain.gear )
		{
			_input.SetGear( drivetrain.gear );

			// Lock while reversing
			if( drivetrain.gear == drivetrain.firstReverse )
			{
				CameraSmoothFollow sf = CameraScript as CameraSmoothFollow;
				if( sf )
					sf.LockWhenOrbited = true;
			}
			else
			{
				CameraSmoothFollow sf = CameraScript as CameraSmoothFollow;
				if( sf )
					sf.LockWhenOrbited = false;
			}
		}
		
		// Cruise Control
		if( _cruiseVelo > 0 )
		{
			// Braking above 0.2 lowers the target by 4 per second; once it falls below 5, cruise
			// switches off and notifies the callback.
			if( brakeInput > 0.2f )
			{
				_cruiseVelo -= 4 * Time.deltaTime;
				if( _cruiseVelo < 5.0f )
				{
					_cruiseVelo = 0;
					if( _cruiseStatusCallback != null )
						_cruiseStatusCallback( false );
				}
			}
			else if( throttleInput > 0.9f )
			{
				// Holding throttle above 0.9 raises the target by 1 per second.
				_cruiseVelo += Time.deltaTime;
			}

			// While cruise is on, the player's throttle is replaced; braking still passes through.
			throttleInput = _cruiseThrottle;
		}

		clutchInput = 0;
		startEngineInput = false;
	}

	#endregion

	#region Initialisation

	/// <summary>
	/// Call this after Awake: it reads MainCamera and _transf, and everything that reads _input
	/// depends on it.
	/// </summary>
	public virtual void Initialize( VehicleProperties vp, PlayerInput input, int Cam, int gearbox )
	{
		_input = input;

		// Link outselves to components that need it
		SteeringWheel s = GetComponentInChildren<SteeringWheel>();
		if( s != null )
			s.carController = this;
		TurnSignals t = GetComponent<TurnSignals>();
		if( t )
			t.SetSignalsCallback( OnTurnSignals );

		// Link the cameras to us
		CameraFreeView freeview = MainCamera.GetComponent<CameraFreeView>();
		if( freeview != null )
			freeview.Controller = this;				// freeview doesn't overwrite parent variables - need to set static cams to use CameraFreeView

		// Only an index that is too high is reset to 0.
		if( Cam >= DrivingCameras.Length )		// protect against corrupt config files
			Cam = 0;
		_cam = SetCamera( Cam );
		
		Drivetrain dt = GetComponent<Drivetrain>();

		// SetProperties runs first so the drivetrain exists in its tuned state before the gearbox
		// flags are changed.
		SetProperties( vp );
		if( vp.ID == 20 && gearbox > 1 )
			gearbox = 1;	// no shifter trike option
		if( gearbox > 0 )	// 0 = ignore config, otherwise 1 = auto, 2 = manual, 3 = manual + shifter
		{
			// Mode 1 turns off auto reverse and keeps the prefab's automatic setting; mode 2 also
			// turns off automatic; mode 3 also sets the shifter.
			dt.autoReverse = false;
		}
		if( gearbox > 2 )
			dt.shifter = true;
		if( gearbox > 1 )
			dt.automatic = false;

		dt.gear = dt.first;	// set this so we don't think we're in neuteral as we switch to manual/auto mode. Stick it in first initially
		_input.SetGearbox( gearbox, dt );
		_input.SetGear( dt.gear );
		// A GearboxAction already set on the input is kept.
		if( input.GearboxAction == null )
			input.GearboxAction = PerformGearboxAction;

		_input.BindCallbacks( PerformDirLeftAction, PerformDirRightAction, PerformHornAction );
		
		Rigidbody r = GetComponent<Rigidbody>();
		// The rear suspension is made 10 percent stiffer than the front.
		SetSuspensionProperties( r.mass, 1, 1.1f );
		
		_iw = IWManager.Instance;
		_iw.OnTargetReached += OnIWTargetReached;

		// The vehicle starts with a small forward velocity of 0.25.
		r.velocity = _transf.forward * 0.25f;
	}

	public void SetSuspensionProperties( float mass, float frontCoef = 1, float rearCoef = 1 )
	{
		Wheel[] wheels = _axles.allWheels;
		// Each wheel's static load is divided by rear suspension travel and raised by 25 percent.
		// For example, 1200 kg on 4 wheels gives 2940 N; with 0.2 travel that is 14700, times 1.25
		// gives 18375; a rear coefficient of 1.1 makes 20212.5.
		float force = (mass * 9.8f) / wheels.Length;
		float forceFactor = force / _axles.rearAxle.suspensionTravel;
		forceFactor *= 1.25f;
		_axles.frontAxle.suspensionRate = forceFactor * frontCoef;
		_axles.rearAxle.suspensionRate = forceFactor * rearCoef;
		// Extra axles use the rear coefficient; each axle and each of its wheels gets the rate.
		foreach( Axle a in _axles.otherAxles )
		{
			a.suspensionRate = forceFactor * rearCoef;
			foreach( Wheel w in a.wheels )
				w.suspensionRate = forceFactor * rearCoef;
		}
		foreach( Wheel w in _axles.frontAxle.wheels )
			w.suspensionRate = forceFactor * frontCoef;
		foreach( Wheel w in _axles.rearAxle.wheels )
			w.suspensionRate = forceFactor * rearCoef;
	}

	public void SetProperties( VehicleProperties vp )
	{
		WheelProperties wheel = vp.GetWheel( vp.ActiveWheel );
		PaintProperties paint = vp.GetPaint();

		Drivetrain drivetrain = GetComponent<Drivetrain>();
		// Torque curve, gears and consumption are set before CalcValues and CalcIdleThrottle so
		// those calculations use the new data.
		drivetrain.shiftTime = vp.GetShiftTime();
		drivetrain.SetTorqueCurve( vp.GetTorqueCurve(), true );
		drivetrain.SetGearRatios( vp.GetGears(), vp.GetFinalDrive() );
		drivetrain.fuelConsumptionAtConstantSpeed = vp.GetFuelConsumption();
		drivetrain.CalcValues( 1, true );
		drivetrain.CalcIdleThrottle();

		FuelTank tank = GetComponent<FuelTank>();
		if( tank )
		{
			tank.tankCapacity = vp.GetTankCapacity();
			tank.currentFuel = vp.Fuel;
		}

		// Set before SetPaint so the freshly assigned paint material picks up the saved dirt.
		_dirt = vp.Dirt;

		// apply custom paint
		if( paint.Custom )
			paint.Mat.color = vp.CustomColor;

		SetPaint( paint );
		SetWheels( wheel );
		SetAccessories( vp.Accessories );
		SetLifeSupport( vp.LifeSupportArray );
	}

	#endregion

	// Controls

	/// <summary>
	/// Perform the gearshift action on the drivetrain this frame.
	/// </summary>
	/// <param name="args">Array of a flag for selecting a gear directly and either that gear or the shift direction (above 0 for up)</param>
	protected void PerformGearboxAction( object args )
	{
		// Direct selection stores the chosen gear outright; sequential shifting only moves from
		// reverse or neutral up to first, or from forward or neutral down to reverse, and any
		// other up or down shift leaves _gear untouched.
		object[] pars = args as object[];
		if( (bool)pars[0] )
		{
			_gear = (int)pars[1];
		}
		else
		{
			int up = (int)pars[1];
			if( up > 0 )
			{	// shift up
				if( drivetrain.gear == drivetrain.firstReverse || drivetrain.gear == drivetrain.neutral )
					_gear = drivetrain.first;	// wait till we stop before engaging first gear
			}
			else
			{	// shift down
				if( drivetrain.gear >= drivetrain.first || drivetrain.gear == drivetrain.neutral )
					_gear = drivetrain.firstReverse;	// wait till we stop before engaging reverse
			}
		}
	}

	// JalreFen
	void OnIWTargetReached( object arg )
	{
		// Expects an object array: destination, route data, the index reached and the waypoint
		// count. Index 1 of 3 moves to target 2; index 2 of 3 clears the route.
		object[] args = arg as object[];
		IWDestination target = args[0] as IWDestination;
		IWManager.IWRouteData route = args[1] as IWManager.IWRouteData;
		int index = (int)args[2];
		int wpcount = (int)args[3];
		
		Debug.Log( "OnIWTargetReached: " + index + ", " + wpcount );
		if( index + 1 < wpcount )
			_iw.SetRouteTarget( index + 1 );
		else
			_iw.ClearRoute();
	}

	// Signals
	void OnTurnSignals( object arg )
	{
		object[] args = arg as object[];
		// The three flags are passed to PlayerInput in the order received.
		_input.SetDirLights( (bool)args[0], (bool)args[1], (bool)args[2] );
	}

	// Input callbacks
	void PerformHornAction( object args )
	{
		// The horn loops while the button is held and stops on release.
		bool press = (bool)args;
		if( HornAudio )
		{
			if( press )
			{
				HornAudio.loop = true;
				HornAudio.Play();
			}
			else
			{
				HornAudio.Stop();
			}
		}
	}

	void PerformDirLeftAction()
	{
		TurnSignals t = GetComponent<TurnSignals>();
		if( t )
			t.SetDirLights( !t.Left, false );
	}
	
	void PerformDirRightAction()
	{
		TurnSignals t = GetComponent<TurnSignals>();
		if( t )
			t.SetDirLights( false, !t.Right );
	}

	// Fuel
	public void AddFuel( float f )
	{
		if( FuelTank != null )
		{
			// Fuel is added without clamping to tankCapacity.
			FuelTank.currentFuel += f;
		}
	}

	public float GetFuelLevel()
	{
		if( FuelTank != null )
			return FuelTank.currentFuel;
		else
			return 0;
	}
	
	public float GetFuelConsumed()
	{
		if( FuelTank != null )
			return FuelTank.FuelConsumed;
		else
			return 0;
	}

	public void ResetFuelConsumed()
	{
		if( FuelTank != null )
			FuelTank.FuelConsumed = 0;
	}

	public int ActiveCamera
	{
		get {
			return _cam;
		}
	}

	#region Cameras

	public virtual int ChangeCamera()
	{
		// With a single camera, 0 is returned and nothing changes.
		if( DrivingCameras.Length <= 1 )	// Don't bother switching if only one choice
			return 0;
		
		_cam++;
		// With 3 cameras, index 2 wraps to 0.
		_cam = _cam % DrivingCameras.Length; 
		SetCamera( _cam );
		
		if( _rain )
			_rain.SetCamraLocation( IsFirstPersonCamera() );
		
		return _cam;
	}

	public virtual int GetMaxCameras()
	{
		return DrivingCameras.Length;
	}

	public virtual bool IsFirstPersonCamera()
	{
		return DrivingCameras[_cam].tag == "FirstPersonCamera";
	}

	public virtual int GetActiveCamera()
	{
		return _cam;
	}

	public int SetCamera( int Cam )
	{
		// The three camera scripts are taken from MainCamera's GameObject, so they share one
		// transform whichever script MainCamera currently holds.
		CameraSmoothFollow follow = MainCamera.GetComponent<CameraSmoothFollow>();
		CameraFreeView freeview = MainCamera.GetComponent<CameraFreeView>();
		CameraTopFollow topsFollow = MainCamera.GetComponent<CameraTopFollow>();
		// "FirstPersonObjects" shows the cabin but falls through to the fixed-mount branch below.
		bool FPObject = DrivingCameras[Cam].tag == "FirstPersonObjects";
		bool FPCamera = DrivingCameras[Cam].tag == "FirstPersonCamera";
		bool StaticFollow = !FPCamera && DrivingCameras[Cam].tag == "FollowCamera";
		ActivateFirstPersonObjects( FPCamera || FPObject );
		// Puts back a flare that a top camera stripped from the headlamps.
		foreach( GameObject G in Headlamps )
			if( G.activeSelf && _flare )
				G.GetComponent<Light>().flare = _flare;
		if( _beacons )
			_beacons.SetFirstPersonCamera( FPCamera );

		// set it up
		if( FPCamera )
		{
			// First person: the free-view script is parented to the vehicle and aims from the
			// marker transform.
			MainCamera = freeview;
			MainCamera.transform.parent = _transf;
			freeview.Target = DrivingCameras[Cam];
			freeview.enabled = true;
			follow.enabled = false;
			topsFollow.enabled = false;
			freeview.Reset();
			return Cam;
		}

		if( StaticFollow )
		{
			follow.enabled = true;
			freeview.enabled = false;
			topsFollow.enabled = false;
			MainCamera = follow;
			MainCamera.transform.parent = null;
			CameraSettings S = DrivingCameras[Cam].GetComponent<CameraSettings>();
			follow.Target = _transf;
			// The follow distance and height come from the marker's local position as magnitudes;
			// 0.5 is the height ratio when there are no CameraSettings.
			follow.Distance = Mathf.Abs( DrivingCameras[Cam].localPosition.z );
			follow.Height = Mathf.Abs( DrivingCameras[Cam].localPosition.y );
			if( S != null )
			{
				follow.TargetHeightRatio = S.HeightRatio;
			}
			else
			{
				follow.TargetHeightRatio = 0.5f;
			}
			follow.Reset();
			return Cam;
		}
		
		// Any other tag is a fixed mount: the camera is snapped to the marker and parented to the
		// vehicle. MainCamera changes only for the top camera.
		freeview.enabled = false;
		follow.enabled = false;

		MainCamera.transform.position = DrivingCameras[Cam].position;
		MainCamera.transform.rotation = DrivingCameras[Cam].rotation;
		MainCamera.transform.parent = _transf;

		if( DrivingCameras[Cam].tag == "TopCamera" )
		{
			topsFollow.enabled = true;

			// remove flares that sit on camera for top down views
			foreach( GameObject G in Headlamps )
			{
				if( G.activeSelf )
				{
					// The flare is stored once so SetCamera can restore it later.
					if( _flare == null )
						_flare = G.GetComponent<Light>().flare;
					G.GetComponent<Light>().flare = null;
				}
			}
			topsFollow.Reset();
			MainCamera = topsFollow;
		}
		else
		{
			topsFollow.enabled = false;
		}
		return Cam;
	}

	protected void ActivateFirstPersonObjects( bool active )
	{
		foreach( GameObject G in InteriorObjects )
			G.SetActive( active );
		
		foreach( GameObject G in ExteriorObjects )
			G.SetActive( !active );
		
		if( Dashboard )
			Dashboard.ShowNeedles( active );
		
		foreach( Renderer R in ShadowCasters )
		{
			// Each shadow caster's parent must have a Renderer.
			Renderer rend = R.transform.parent.GetComponent<Renderer>();
			rend.receiveShadows = !active;	// turn off shadow casting when we're in the car
			R.enabled = !active;
		}
	}
	#endregion

	#region Waypoint Triggering
	protected bool CheckValidWaypoint( TrafficWaypoint tw )
	{
		// A waypoint is rejected when it is null, the same as the last one, or facing 90 degrees
		// or more away from the vehicle; an accepted one becomes the current waypoint.
		if( tw == null )
			return false;
		if( tw == _currentWaypoint ) // already stopped here once
			return false;

		float a = Vector3.Angle( _transf.forward, tw.Transf.forward );
		if( a >= 90.0f )
			return false;
		
		_currentWaypoint = tw;
		return true;
	}

	void OnTriggerEnter( Collider col )
	{
		TrafficWaypoint tw = col.GetComponent<TrafficWaypoint>();
		// The only effect of entering a trigger is that CheckValidWaypoint records the waypoint.
		if( !CheckValidWaypoint( tw ) )
			return;
	}
	#endregion

	public void OnMapShift( Vector3 shift )
	{
		// Only a smooth-follow camera is reset; other camera modes are left as they are.
		CameraSmoothFollow follow = MainCamera as CameraSmoothFollow;
		if( follow )
		{
			follow.Reset();
		}
	}

	#region Lights
	// Headlight / Taillight control
	public bool ChangeHeadlights()
	{
		bool on = false;
		for( int i = 0; i < Headlamps.Length; i++ )
		{
			// Toggles the lights: if the current beam's lamp was off it turns on, and every other
			// lamp is switched off. With _beam 1, lamp 1 turns on, lamp 0 turns off, and true is
			// returned.
			Headlamps[i].SetActive( !Headlamps[i].activeSelf && i == _beam );
			on = on || Headlamps[i].activeSelf;
		}
		
		return on;
	}
	
	public int ChangeBeam()
	{
		// With two lamps, beam 0 becomes 1 and 1 becomes 0; the new lamp is switched on even if
		// the lights were off.
		Headlamps[ _beam ].SetActive( false );
		_beam = ( _beam + 1 ) % Headlamps.Length;
		Headlamps[ _beam ].SetActive( true );
		return _beam;
	}

	public bool IsHeadlamps()
	{
		// Only a vehicle with exactly two headlamps can report its lights as on.
		if( Headlamps != null && Headlamps.Length == 2 )
			return Headlamps[0].activeSelf || Headlamps[1].activeSelf;
		else
			return false;
	}

	public int GetHeadlampBeam()
	{
		return _beam;
	}
	#endregion

	#region Cruise Control
	public void SetCruiseControl( SSTools.CallbackArg stateCallback )
	{
		// Toggle: cruise engages only above a speed of 5 and holds the current speed; calling
		// again disengages it and clears the throttle.
		if( _cruiseVelo == 0 )
		{
			if( drivetrain.velo > 5 )
			{
				_cruiseStatusCallback = stateCallback;
				_cruiseVelo = drivetrain.velo;
				if( _cruiseStatusCallback != null )
					_cruiseStatusCallback( true );
			}
		}
		else
		{
			_cruiseVelo = 0;
			_cruiseThrottle = 0;
			if( _cruiseStatusCallback != null )
				_cruiseStatusCallback( false );
		}
	}
	#endregion

	#region Props
	public void SetWheels( WheelProperties p )
	{
		if( !p )
			return;

		Axles ax = GetComponent<Axles>();
		
		foreach( Wheel w in ax.frontAxle.wheels)
		{
			// Front wheels use FrontMesh; rear and extra axles use RearMesh. The second material
			// slot is added or removed to match SecondMaterial.
			MeshFilter mf = w.model.GetComponentInChildren<MeshFilter>();
			mf.mesh = p.FrontMesh;
			if( p.SecondMaterial != null )
			{
				Renderer r = mf.GetComponent<Renderer>();
				Material[] m = r.sharedMaterials;
				// A single-slot array is grown to two, keeping slot 0.
				if( m.Length == 1 )
				{
					Material[] tmp = new Material[2];
					tmp[0] = m[0];
					m = tmp;
				}
				m[1] = p.SecondMaterial;
				r.sharedMaterials = m;
			}
			else
			{
				Renderer r = mf.GetComponent<Renderer>();
				Material[] m = r.sharedMaterials;
				// Dropping back to one slot keeps the first material.
				if( m.Length == 2 )
				{
					Material[] tmp = new Material[1];
					tmp[0] = m[0];
					r.sharedMaterials = tmp;
				}
			}
		}

		foreach( Wheel w in ax.rearAxle.wheels)
		{
			MeshFilter mf = w.model.GetComponentInChildren<MeshFilter>();
			mf.mesh = p.RearMesh;
			if( p.SecondMaterial != null )
			{
				Renderer r = mf.GetComponent<Renderer>();
				Material[] m = r.sharedMaterials;
				if( m.Length == 1 )
				{
					Material[] tmp = new Material[2];
					tmp[0] = m[0];
					m = tmp;
				}
				m[1] = p.SecondMaterial;
				r.sharedMaterials = m;
			}
			else
			{
				Renderer r = mf.GetComponent<Renderer>();
				Material[] m = r.sharedMaterials;
				if( m.Length == 2 )
				{
					Material[] tmp = new Material[1];
					tmp[0] = m[0];
					r.sharedMaterials = tmp;
				}
			}
		}

		foreach( Axle a in ax.otherAxles )
		{
			foreach( Wheel w in a.wheels)
			{
				MeshFilter mf = w.model.GetComponentInChildren<MeshFilter>();
				mf.mesh = p.RearMesh;
				if( p.SecondMaterial != null )
				{
					Renderer r = mf.GetComponent<Renderer>();
					Material[] m = r.sharedMaterials;
					if( m.Length == 1 )
					{
						Material[] tmp = new Material[2];
						tmp[0] = m[0];
						m = tmp;
					}
					m[1] = p.SecondMaterial;
					r.sharedMaterials = m;
				}
				else
				{
					Renderer r = mf.GetComponent<Renderer>();
					Material[] m = r.sharedMaterials;
					if( m.Length == 2 )
					{
						Material[] tmp = new Material[1];
						tmp[0] = m[0];
						r.sharedMaterials = tmp;
					}
				}
			}
		}
	}

	public void SetPaint( PaintProperties p )
	{
		if( !p )
			return;

		for( int i = 0; i < PaintDirtTargets.Length; i++ )
		{
			Renderer r = PaintDirtTargets[i];
			if( r )
			{
				// Slot 0 of each target gets the paint's shared material, so every target shares
				// one material and one dirt value.
				Material[] M = r.sharedMaterials;
				M[ 0 ] = p.Mat;
				M[ 0 ].SetFloat ( _dirtid, _dirt );
				r.sharedMaterials = M;
			}
		}

		for( int i = 0; i < PaintTextureTargets.Length; i++ )
		{
			Material M = PaintTextureTargets[i];
			if( M != null )
			{
				// Texture-only targets copy the paint's _BaseTex and _Color.
				M.mainTexture = p.Mat.GetTexture( _basetexid );
				M.color = p.Mat.GetColor( _colorid );
			}
		}

		if( Aluminium )
			Aluminium.SetFloat( _dirtid, _dirt );

		if( Chrome )
			Chrome.SetColor( _reflectcolorid, Color.Lerp( SSTools.reflectiongrey, Color.black, 1 - _dirt ) );
	}

	void ApplyDirt()
	{
		// The same dirt writes as SetPaint, without swapping materials; FixedUpdate calls this on
		// every step it reaches.
		for( int i = 0; i < PaintDirtTargets.Length; i++ )
		{
			Renderer r = PaintDirtTargets[i];
			if( r )
			{
				Material[] M = r.sharedMaterials;
				M[ 0 ].SetFloat ( _dirtid, _dirt );
				r.sharedMaterials = M;
			}
		}

		if( Aluminium )
			Aluminium.SetFloat( _dirtid, _dirt );

		if( Chrome )
			Chrome.SetColor( _reflectcolorid, Color.Lerp( SSTools.reflectiongrey, Color.black, 1 - _dirt ) );
	}

	public void SetAccessories( int [] accessories )
	{
		AccessoryProperties[] A = Accessories;
		foreach( AccessoryProperties AP in A )
		{
			// The array is indexed by accessory type and holds the chosen ID, so an accessory is
			// shown only when its ID matches the slot for its type.
			bool show = accessories[ (int)AP.Type ] == AP.ID;
			AP.Show( show );
			if( AP.Type == AccessoryType.eExhaust && show )
			{
				ParticleSystem[] systems = AP.gameObject.GetComponentsInChildren<ParticleSystem>( true );
				// Exhaust particles are replaced by those of the shown exhaust, including inactive
				// ones.
				_exhausts = new ParticleSystem[ systems.Length ];
				for( int i = 0; i < systems.Length; i++ )
				{
					_exhausts[ i ] = systems[ i ];
				}
			}
			
			if( AP.Type == AccessoryType.eBeacons && show )
			{
				// The accessory's beacons replace those found in Awake and get the menu button
				// when a menu exists.
				_beacons = AP.gameObject.GetComponent<AlarmBeacons>();
				if( _beacons )
					_beacons.Initialize( GameMenuHelper.Instance != null ? GameMenuHelper.Instance.BeaconsBtn : null );

				SoundController sc = GetComponent<SoundController>();
				if( sc )
					sc.alarm = _beacons;
			}
		}
	}

	public void SetLifeSupport( LifeSupportProperties [] lspa )
	{
		Transform t = _transf;
		for( int i = 0; i < lspa.Length; i++ )
		{
			LifeSupportProperties lsp = lspa[i];
			// Each entry is searched under the transform found for the previous one, so the array
			// describes a nested path; for ["A","B"], B is looked for inside A. The loop stops at
			// the first name not found.
			t = SSTools.FindChildTransform( lsp.name, t, true );
			if( t != null )
			{
				t.gameObject.SetActive( lsp.Owned );
			}
			else
				break;
		}
	}
	#endregion

}

/*
 * Turns touch input on an NGUI steering wheel and on accelerator and brake buttons into throttle,
 * brake and steering values. The press and drag callbacks only set flags and the wheel angle.
 * Update ramps the pedal values toward 0 or 1 and springs a released wheel back to center.
 * GetInput maps the wheel angle, clamped to plus or minus MaxSteerAngle degrees, onto a steering
 * value between -1 and 1.
 */
using UnityEngine;

public class WheelPlayerInput : PlayerInput {

	public float MaxSteerAngle = 500.0f;
	
	protected float _accelValue;
	protected float _brakeValue;
	
	protected bool _accelActive;
	protected bool _brakeActive;
	
	protected bool _wheelActive;
	
	protected float _prevWheelAngle;
	protected float _wheelAngle;
	
	protected Transform _wheelTransf;
	
	//
	//GameObjects
	//
	public GameObject WheelObject;
	public GameObject AccelObject;
	public GameObject BrakeObject;
	
	protected UIWidget _wheelWidget;
	
	protected override void Start(){
		base.Start ();
		
		//Register Events
		UIEventListener.Get(WheelObject).onDrag += OnWheelDrag;
		UIEventListener.Get(WheelObject).onPress += OnWheelPress;
		
		UIEventListener.Get(AccelObject).onPress += OnAccelPress;
		UIEventListener.Get(BrakeObject).onPress += OnBrakePress;
		
		_wheelTransf = WheelObject.transform;
		
		_wheelWidget = WheelObject.GetComponent<UIWidget>();
	}
	
	public override void Initialize ()
	{
		base.Initialize ();
		
		UIHelper.Instance.Add(WheelObject);
		UIHelper.Instance.Add(AccelObject);
		UIHelper.Instance.Add(BrakeObject);
	}
	
	public override void GetInput (out float throttleInput, out float brakeInput, out float steerInput, out float handbrakeInput)
	{
		throttleInput = 0.0f;
		steerInput = 0.0f;
		brakeInput = 0.0f;
		handbrakeInput = 0.0f;
		
		brakeInput += _brakeValue;
		// A negative angle gives positive steering, so at -250 of 500 degrees the value is -250 /
		// -500 = 0.5; a positive angle maps the same way onto 0 to -1.
		steerInput += (_wheelAngle <= 0) ? Mathf.Lerp(0.0f,1.0f,_wheelAngle/-MaxSteerAngle) : Mathf.Lerp(0.0f,-1.0f,_wheelAngle/MaxSteerAngle);
		throttleInput += _accelValue;
	}
	
	protected override void Update(){
		base.Update();
			
		if(!_accelActive){
			// Pedals release faster than they press: the throttle takes 0.5 s to reach 1 and 0.25
			// s to fall to 0, and the brake takes 0.8 s and 0.5 s.
			_accelValue = Mathf.MoveTowards(_accelValue,0.0f,Time.deltaTime*4);
		}else{
			_accelValue =  Mathf.MoveTowards(_accelValue,1.0f,Time.deltaTime*2);
		}
		
		if(!_brakeActive){
			_brakeValue = Mathf.MoveTowards(_brakeValue,0.0f,Time.deltaTime*2);
		}
		else
			_brakeValue =  Mathf.MoveTowards(_brakeValue,1.0f,Time.deltaTime*1.25f);
		
		//Steering
		if(!_wheelActive){
			//Return wheel to center
			float speed = Time.deltaTime * 270.0f;
			// Moves 270 degrees per second toward zero and clamps at zero, so the wheel stops at
			// center instead of swinging past it.
			if(_wheelAngle > 0){
				_wheelAngle -= speed;
				if(_wheelAngle < 0){
					_wheelAngle = 0;
				}
			}else{
				_wheelAngle += speed;
				if(_wheelAngle > 0){
					_wheelAngle = 0;	
				}
			}
			
			_wheelTransf.rotation = Quaternion.Euler(new Vector3(0,0,_wheelAngle));
		}
		
		
	}
	
	void OnAccelPress(GameObject go, bool state){
		_accelActive = state;
	}
	
	void OnBrakePress(GameObject go, bool state){
		_brakeActive = state;	
	}
	
	void OnWheelPress(GameObject go, bool state){
		_wheelActive = state;
		
		if(state){
			//Initialize
			UIWidget w = _wheelWidget;
			UIHelperHit h = UICamera.helperLastHit;
			
			
			h.point.z = 0;
			// Touches within 0.1 units of the wheel center (0.01 squared) are skipped, because the
			// direction to the center is unreliable there.
			if((h.point - w.worldCenter).sqrMagnitude > 0.01f)
				_prevWheelAngle = Vector3.Angle(Vector3.up,(h.point - w.worldCenter));
			
		}
	}
	
	void OnWheelDrag(GameObject go, Vector2 delta){
		//Calculate the angle covered
		UIWidget w = _wheelWidget;
		UIHelperHit h = UICamera.helperLastHit;
		
		
		h.point.z = 0;
		Debug.Log (h.point + ", " + w.worldCenter);
		if((h.point - w.worldCenter).sqrMagnitude > 0.01f){
			// Vector3.Angle is unsigned (0 to 180), so the side of the center decides the sign: on
			// the right a growing angle turns the wheel negative, on the left positive.
			float newang = Vector3.Angle(Vector3.up,(h.point - w.worldCenter));
			if(h.point.x > w.worldCenter.x)
				_wheelAngle -= (newang - _prevWheelAngle) * _local.SSensitivity;
			else
				_wheelAngle += (newang - _prevWheelAngle) * _local.SSensitivity;
				
			_prevWheelAngle = newang;
			
			if(_wheelAngle > MaxSteerAngle)
				_wheelAngle = MaxSteerAngle;
			if(_wheelAngle <-MaxSteerAngle)
				_wheelAngle = -MaxSteerAngle;
			
			_wheelTransf.rotation = Quaternion.Euler(new Vector3(0,0,_wheelAngle));

			
		}
	}

	public override void Show (bool show)
	{
		base.Show (show);
		
		// Showing the controls zeroes the pedals and the wheel so no input carries over from
		// before they were hidden.
		if(show){
			_wheelAngle = 0;
			_prevWheelAngle = 0;
			_brakeActive = false;
			_brakeValue = 0;
			_accelActive = false;
			_accelValue = 0;	
		}
	}
}

/*
 * Drives throttle, brake and steering from four held buttons, easing each value toward its target
 * every frame rather than jumping, and never setting handbrake.
 */
using UnityEngine;

public class ButtonPlayerInput : PlayerInput 
{
	public GameObject SteerLeftObject;
	public GameObject SteerRightObject;
    public GameObject AccelObject;
	public GameObject BrakeObject;

    protected float _steerValue;
    protected float _accelValue;
	protected float _brakeValue;
    protected bool _steerLeftActive;
	protected bool _steerRightActive;
    protected bool _accelActive;
    protected bool _brakeActive;

	protected override void Start()
	{
		base.Start();

		UIEventListener.Get(SteerLeftObject).onPress += OnSteerLeftPress;
		UIEventListener.Get(SteerRightObject).onPress += OnSteerRightPress;
        UIEventListener.Get(AccelObject).onPress += OnAccelPress;
		UIEventListener.Get(BrakeObject).onPress += OnBrakePress;
	}
    
    public override void Initialize()
    {
        base.Initialize();
        UIHelper.Instance.Add(SteerLeftObject);
        UIHelper.Instance.Add(SteerRightObject);
        UIHelper.Instance.Add(AccelObject);
        UIHelper.Instance.Add(BrakeObject);
	}

    public override void GetInput(out float throttleInput, out float brakeInput, out float steerInput, out float handbrakeInput)
    {
        throttleInput = 0.0f;
        steerInput = 0.0f;
        brakeInput = 0.0f;
        handbrakeInput = 0.0f;

		// Reports the eased values from Update, so a held button reaches full value only after its
		// ramp time.
		brakeInput += _brakeValue;
		steerInput += _steerValue;
        throttleInput += _accelValue;
	}
	
	protected override void Update()
	{
		base.Update();

		// Left wins if both steer buttons are held; released steering returns to centre at twice
		// the press rate, and both rates are scaled by the player's steering sensitivity.
		if (_steerLeftActive)
			_steerValue = Mathf.MoveTowards(_steerValue, -1f, Time.deltaTime*_local.SSensitivity);
		else if (_steerRightActive)
			_steerValue = Mathf.MoveTowards(_steerValue, 1f, Time.deltaTime*_local.SSensitivity);
		else
			_steerValue = Mathf.MoveTowards(_steerValue, 0f, Time.deltaTime*2.0f*_local.SSensitivity);

		// Throttle reaches 1 in 0.5 s and drops back in 0.25 s; brake takes 0.8 s to reach 1 and
		// 0.25 s to release.
		if (!_accelActive)
			_accelValue = Mathf.MoveTowards(_accelValue, 0f, Time.deltaTime*4.0f);
		else
			_accelValue = Mathf.MoveTowards(_accelValue, 1f, Time.deltaTime*2.0f);

		if (!_brakeActive)
			_brakeValue = Mathf.MoveTowards(_brakeValue, 0f, Time.deltaTime*4.0f);
		else
			_brakeValue = Mathf.MoveTowards(_brakeValue, 1f, Time.deltaTime*1.25f);

	}

	private void OnSteerLeftPress(GameObject go, bool state)
	{
		_steerLeftActive = state;
    }

	private void OnSteerRightPress(GameObject go, bool state)
	{
		_steerRightActive = state;
	}

	private void OnAccelPress(GameObject go, bool state)
	{
		_accelActive = state;
	}

	private void OnBrakePress(GameObject go, bool state)
    {
		_brakeActive = state;
    }

    /// <summary>
    /// Showing the controls clears every flag and value, so they start neutral each time they are
    /// shown.
    /// </summary>
    public override void Show(bool show)
    {
        base.Show(show);

        if (show)
        {
            _accelValue = 0f;
            _accelActive = false;
            _brakeValue = 0f;
            _brakeActive = false;
            _steerLeftActive = false;
            _steerRightActive = false;
            _steerValue = 0f;
        }
	}
}

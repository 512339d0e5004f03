/*
 * Turns two sliders into throttle, brake and steering, with press listeners that stop each slider
 * from springing back to centre while it is held.
 */
using UnityEngine;

public class AxisPlayerInput : PlayerInput 
{
    public UISlider Steering;
    public UISlider Accelerator;
    public GameObject SteerObject;
    public GameObject AccelObject;
	
    protected bool _steeringActive;
    protected bool _accelActive;

	protected override void Start()
	{
		base.Start();

        UIEventListener.Get(SteerObject).onPress += OnSteerPress;
        UIEventListener.Get(AccelObject).onPress += OnAccelPress;
	}

    public override void Initialize()
    {
        base.Initialize();
        UIHelper.Instance.Add(SteerObject);
        UIHelper.Instance.Add(AccelObject);
	}

    public override void GetInput(out float throttleInput, out float brakeInput, out float steerInput, out float handbrakeInput)
    {
        throttleInput = 0.0f;
        steerInput = 0.0f;
        brakeInput = 0.0f;
        handbrakeInput = 0.0f;

        // Slider 0..1 maps to -1..1 with 0.5 as neutral; values within 0.1 of zero are dropped as
        // a dead zone.
        float sa = Mathf.Lerp(-1.0f, 1.0f, Steering.value);
        float aa = Mathf.Lerp(-1.0f, 1.0f, Accelerator.value);

        if (Mathf.Abs(sa) < 0.1f)
            sa = 0f;

        if (Mathf.Abs(aa) < 0.1f)
            aa = 0f;

        // A negative accelerator value counts as both negative throttle and brake. Example: slider
        // 0.3 gives -0.4, so throttle is -0.4 and brake is 0.4.
        throttleInput += aa;
        if (aa < 0)
            brakeInput += -aa;

        steerInput += sa;
    }

	protected override void Update()
	{
		base.Update();

		// Released sliders drift back to 0.5: steering at 2 per second (0.25 s from an end), the
		// accelerator at 4 per second.
		if (!_steeringActive)
        {
            Steering.value = Mathf.MoveTowards(Steering.value, 0.5f, Time.deltaTime*2f);
		}

        if (!_accelActive)
        {
            Accelerator.value = Mathf.MoveTowards(Accelerator.value, 0.5f, Time.deltaTime * 4f);
        }
	}

	protected override void OnDisable()
	{
		base.OnDisable();
	}
	
	protected override void OnEnable()
	{
		base.OnEnable();
	}
	
	private void OnSteerPress(GameObject go, bool state)
	{
		_steeringActive = state;
	}

    private void OnAccelPress(GameObject go, bool state)
    {
        _accelActive = state;
	}
}

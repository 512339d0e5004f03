/*
 * Steers from device tilt and drives throttle and brake from two on-screen buttons. The press
 * events only set _accelActive and _brakeActive; Update ramps _accelValue and _brakeValue toward 1
 * while a button is held and back to 0 after release, and GetInput reports the ramped values.
 */
using UnityEngine;

public class TiltPlayerInput : PlayerInput
{
    public GameObject AccelObject;

    public GameObject BrakeObject;

    protected float _accelValue;

    protected float _brakeValue;

    protected int _steerIdx;

    protected bool _accelActive;

    protected bool _brakeActive;

    protected float[] _steerVals = new float[10];

    protected override void Start()
    {
        base.Start();
        
        UIEventListener.Get(AccelObject).onPress += OnAccelPress;
        UIEventListener.Get(BrakeObject).onPress += OnBrakePress;
    }

    public override void Initialize()
    {
        base.Initialize();

        UIHelper.Instance.Add(AccelObject);
        UIHelper.Instance.Add(BrakeObject);
    }

    /// <summary>
    /// Throttle and brake are the ramped values in 0..1, handbrake is always 0, and steering is the
    /// sideways acceleration times _local.SSensitivity times 2, clamped to -1..1; with sensitivity
    /// 1, a reading of 0.25 gives 0.5 and readings of 0.5 or more saturate.
    /// </summary>
    public override void GetInput(out float throttleInput, out float brakeInput, out float steerInput, out float handbrakeInput)
    {
        throttleInput = 0f;
        steerInput = 0f;
        brakeInput = 0f;
        handbrakeInput = 0f;

        brakeInput = brakeInput + this._brakeValue;
        throttleInput = throttleInput + this._accelValue;

        steerInput = steerInput + Mathf.Clamp(this._local.SSensitivity * Input.acceleration.x * 2f, -1f, 1f);
    }

    protected override void Update()
    {
        base.Update();

        // Throttle rises from 0 to 1 in 0.5 s and brake in 0.8 s, while both fall back to 0 within
        // 0.25 s of release.
        if (!this._accelActive)
        {
            this._accelValue = Mathf.MoveTowards(this._accelValue, 0f, Time.deltaTime * 4f);
        }
        else
        {
            this._accelValue = Mathf.MoveTowards(this._accelValue, 1f, Time.deltaTime * 2f);
        }


        if (!this._brakeActive)
        {
            this._brakeValue = Mathf.MoveTowards(this._brakeValue, 0f, Time.deltaTime * 4f);
        }
        else
        {
            this._brakeValue = Mathf.MoveTowards(this._brakeValue, 1f, Time.deltaTime * 1.25f);
        }
    }

    private void OnAccelPress(GameObject go, bool state)
    {
        this._accelActive = state;
    }

    private void OnBrakePress(GameObject go, bool state)
    {
        this._brakeActive = state;
    }

    public override void Show(bool show)
    {
        base.Show(show);

        // Clearing the state when shown makes both ramps start from zero even if a press was still
        // recorded when the controls were hidden.
        if (show)
        {
            this._accelActive = false;
            this._accelValue = 0.0f;
            this._brakeActive = false;
            this._brakeValue = 0.0f;
        }
    }
}

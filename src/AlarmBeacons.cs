/*
 * Pulses a blue and red beacon pair, made of shader materials and lights, while active. Update
 * moves _intensityValue up at 5 units/s to the start value plus 1, pauses 0.2 s, moves it back
 * down to the start value, pauses 0.2 s, and repeats. Blue is driven by the value and red by its
 * complement. An optional UIButton is tinted between red and blue in step. Initialize must run
 * before the first Activate, because it sets the start intensity that Activate(false) restores and
 * the rise and fall use as their bounds.
 */
using UnityEngine;

public class AlarmBeacons : MonoBehaviour
{
    public bool IsActive
    {
        get
        {
            return _active;
        }
    }

    public Material BlueBeacon;
    public Material RedBeacon;
    public Light BlueLight;
    public Light RedLight;
    public float InitialIntensity = 0.01f;

    /// <summary>
    /// Lower bound of the pulse and the rest value restored on deactivation.
    /// </summary>
    private float _startValue;
    private float _intensityValue;
    private bool _onphase;
    private bool _active;
    /// <summary>
    /// No phase change happens before this time; since it starts at 0, the first active frame
    /// begins rising at once.
    /// </summary>
    private float _phaseTime;
    private UIButton _ui;

    // Use this for initialization
    public void Initialize(UIButton ui=null)
    {

        _ui = ui;
        _startValue = InitialIntensity;
        // All materials and lights start at the same base intensity, and the lights stay off until
        // Activate(true).
        _intensityValue = InitialIntensity;

        if (BlueBeacon)
        {
            BlueBeacon.SetFloat("_Intensity", _startValue);
        }

        if (RedBeacon)
        {
            RedBeacon.SetFloat("_Intensity", _startValue);
        }

        if (BlueLight)
        {
            BlueLight.intensity = _startValue;
            BlueLight.enabled = false;
        }

        if (RedLight)
        {
            RedLight.intensity = _startValue;
            RedLight.enabled = false;
        }

    }

    public void SetFirstPersonCamera(bool set)
    {
        if (BlueLight)
        {
            if (!set)
            {
                // Bit 11 is layer 11. With set false the lights include that layer in their
                // culling mask; with set true they exclude it. Example: a mask of 0 becomes 2048
                // when the layer is added.
                BlueLight.cullingMask = BlueLight.cullingMask | (1 << 11);
            }
            else
            {
                BlueLight.cullingMask = BlueLight.cullingMask & ~(1 << 11);
            }
        }
        if (RedLight)
        {
            if (!set)
            {
                RedLight.cullingMask = RedLight.cullingMask | (1 << 11);
            }
            else
            {
                RedLight.cullingMask = RedLight.cullingMask & ~(1 << 11);
            }
        }
    }


    private void Update()
    {
        if (!_active)
        {
            return;
        }

        if (_onphase)
        {
            if(_phaseTime < Time.time)
            {
                // With the default 0.01, rising from 0.01 to 1.01 at 5/s takes about 0.2 s.
                // Together with the two 0.2 s pauses and the fall, one full cycle takes about 0.8
                // s. The value can overshoot the bound by one frame's step before the phase flips.
                if (_intensityValue < (_startValue + 1.0f))
                {
                    _intensityValue += Time.deltaTime * 5.0f;
                    if (BlueBeacon != null && _active)
                    {
                        BlueBeacon.SetFloat("_Intensity", _intensityValue);
                    }

                    if (RedBeacon != null && _active)
                    {
                        // The red material gets the complement, so it dims while blue brightens.
                        // At the top of the pulse it reaches about -0.01.
                        RedBeacon.SetFloat("_Intensity", 1.0f - _intensityValue);
                    }

                    if(_ui)
                    {
                        // Color.Lerp clamps its factor to 0..1, so the button goes from red at the
                        // bottom of the pulse to blue at the top.
                        _ui.defaultColor = Color.Lerp(Color.red, Color.blue, _intensityValue);
                        _ui.UpdateColor(true);
                    }
                }
                else
                {
                    _onphase = false;
                    _phaseTime = Time.time + 0.2f;
                }
            }
        }
        else
        {
            if (_phaseTime < Time.time)
            {
                if (_intensityValue > _startValue)
                {
                    _intensityValue -= Time.deltaTime * 5.0f;
                    if (BlueBeacon != null && _active)
                    {
                        BlueBeacon.SetFloat("_Intensity", _intensityValue);
                    }

                    if (RedBeacon != null && _active)
                    {
                        RedBeacon.SetFloat("_Intensity", 1.0f - _intensityValue);
                    }

                    if (_ui)
                    {
                        _ui.defaultColor = Color.Lerp(Color.red, Color.blue, _intensityValue);
                        _ui.UpdateColor(true);
                    }
                }
                else
                {
                    _onphase = true;
                    _phaseTime = Time.time + 0.2f;
                }
            }
        }

        // The lights are rescaled every active frame, including during the pauses. Blue ranges
        // from about 0 to 2 and red from about 2 to 0.
        if (RedLight)
        {
            RedLight.intensity = (1.0f - _intensityValue) * 2.0f;
        }
        if (BlueLight)
        {
            BlueLight.intensity = (_intensityValue) * 2.0f;
        }
    }

    public void Activate(bool active)
    {
        _active = active;

        if (!_active)
        {
            // Deactivation puts both materials and both lights back to the start value. The pulse
            // value and phase are kept, so a later Activate(true) resumes from where the pulse
            // stopped.
            if (BlueBeacon)
            {
                BlueBeacon.SetFloat("_Intensity", _startValue);
            }

            if (RedBeacon)
            {
                RedBeacon.SetFloat("_Intensity", _startValue);
            }
            if (BlueLight)
            {
                BlueLight.intensity = _startValue;
            }
            if (RedLight)
            {
                RedLight.intensity = _startValue;
            }
        }

        // The lights are switched on and off with the active state, while the materials stay
        // visible either way.
        if (BlueLight)
        {
            BlueLight.enabled = active;
        }
        if (RedLight)
        {
            RedLight.enabled = active;
        }
    }
}

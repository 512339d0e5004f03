/*
 * Pulses a beacon's material intensity and light while active: ramp up by one unit, hold 0.2 s,
 * ramp back to the start value, hold 0.2 s, and repeat.
 */
using UnityEngine;

public class BeaconLight : MonoBehaviour 
{
    public float InitialIntensity = 0.01f;
	public Material BeaconMat;
	public Light Beacon;

	private float _startValue;
	private float _intensityValue;
	private bool _onphase = false;
	private bool _active;
	private float _phaseTime;
	
	void Awake()
	{
		_startValue = InitialIntensity;
		_intensityValue = InitialIntensity;
		BeaconMat.SetFloat("_Intensity",_startValue);
		Beacon.intensity = _startValue;
		Beacon.enabled = false;
	}

	void Start()
	{

	}


	void Update()
	{
		if (!_active)
			return;
			
		if (_onphase)
		{
			if (_phaseTime < Time.time)
			{
				if (_intensityValue < _startValue+1.0f)
				{
					// At 5 units per second, each ramp takes about 0.2 s.
					_intensityValue+=Time.deltaTime*5.0f;
					if (BeaconMat!=null && _active) 
						BeaconMat.SetFloat("_Intensity",_intensityValue);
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
					_intensityValue-=Time.deltaTime*5.0f;
					if (BeaconMat!=null && _active) 
						BeaconMat.SetFloat("_Intensity",_intensityValue);
				}
				else
				{
					_onphase = true;
					_phaseTime = Time.time + 0.2f;
				}
			}
		}
			
		// The light runs at twice the material value.
		Beacon.intensity = _intensityValue*2.0f;
	}

	/// <summary>
	/// Deactivating restores the start value and disables the light, but the ramp state is kept, so
	/// reactivation resumes the cycle where it stopped.
	/// </summary>
	public void Activate(bool active)
	{
		_active = active;
		if (!_active)
		{
			BeaconMat.SetFloat("_Intensity",_startValue);
			Beacon.intensity = _startValue;
		}
		
		Beacon.enabled = active;
	}
}

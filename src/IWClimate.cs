/*
 * Time of day and weather. TimeOfDay runs from 0 to 1 (0 midnight, 0.5 noon) and goes round once
 * every DayLength seconds while enabled and not paused; Night is the half of the day around
 * midnight. While CanRain is on, the weather may change between dry and rain every couple of
 * minutes; SwitchRain changes it at once. Outside tells whether rain reaches the player (effect
 * 0, off inside the depot). Each change of either is reported to RainCallback as
 * object[] { raining, falling on the player }. Snow and Outside are the state a vehicle keeps.
 */
using UnityEngine;

public class IWClimate : MonoBehaviour
{
	public SSTools.CallbackArg RainCallback;

	const float WeatherTime = 120f;
	const float RainChance = 0.3f;

	private static IWClimate _instance;

	private float _time = 0.5f;
	private float _dayLength = 1200f;
	private bool _paused;
	private bool _canRain;
	private bool _raining;
	private bool _snow;
	private bool _outside = true;
	private float _nextWeather = WeatherTime;

	public static IWClimate Instance
	{
		get { return _instance; }
	}

	public float TimeOfDay
	{
		get { return _time; }
	}

	public float DayLength
	{
		set { _dayLength = value; }
	}

	public bool Night
	{
		get { return _time < 0.25f || _time > 0.75f; }
	}

	public bool CanRain
	{
		set
		{
			_canRain = value;
			if (!value)
				SetRain(false);
		}
	}

	public bool Snow
	{
		get { return _snow; }
	}

	public bool Outside
	{
		get { return _outside; }
	}

	void Awake()
	{
		_instance = this;
	}

	void Update()
	{
		if (!_paused)
		{
			SetTime(_time + Time.deltaTime / _dayLength);
		}

		if (_canRain && Time.time >= _nextWeather)
		{
			_nextWeather = Time.time + WeatherTime;
			SetRain(Random.value < RainChance);
		}
	}

	public void SetTime(float time)
	{
		_time = time - Mathf.Floor(time);
	}

	public void Pause()
	{
		_paused = true;
	}

	public void Resume()
	{
		_paused = false;
	}

	public void SetState(bool snow, bool outside)
	{
		_snow = snow;
		_outside = outside;
	}

	public void SwitchRain()
	{
		_nextWeather = Time.time + WeatherTime;
		SetRain(!_raining);
	}

	public void OnEffectChanged(int effect, bool on)
	{
		if (effect == 0 && _outside != on)
		{
			_outside = on;
			if (_raining)
				ReportRain();
		}
	}

	void SetRain(bool rain)
	{
		if (_raining == rain)
			return;

		_raining = rain;
		ReportRain();
	}

	void ReportRain()
	{
		if (RainCallback != null)
		{
			RainCallback(new object[] { _raining, _raining && _outside });
		}
	}
}

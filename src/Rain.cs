/*
 * Rain on the vehicle: drops on the windscreen seen from the cockpit (InsideRain) or rain around
 * the vehicle in the outside views (OutsideRain), and the wipers, which SwitchWipers cycles
 * through off (0), slow (1) and fast (2). Pause hides the rain while the weather stays rainy,
 * Resume shows it again. Switched off, the wipers finish their sweep and rest at 0 degrees.
 */
using UnityEngine;

public class Rain : MonoBehaviour
{
	public GameObject InsideRain;
	public GameObject OutsideRain;
	public Transform[] Wipers = new Transform[0];

	const float WiperAngle = 90f;

	bool _raining;
	bool _paused;
	bool _firstPerson;
	int _wipers;
	float _sweep;

	public void SetRaining(bool raining, bool firstPerson)
	{
		_raining = raining;
		_paused = false;
		_firstPerson = firstPerson;
		UpdateRain();
	}

	public void Pause()
	{
		_paused = true;
		UpdateRain();
	}

	public void Resume()
	{
		_paused = false;
		UpdateRain();
	}

	public void SetCamraLocation(bool firstPerson)
	{
		_firstPerson = firstPerson;
		UpdateRain();
	}

	public int SwitchWipers()
	{
		_wipers = (_wipers + 1) % 3;
		return _wipers;
	}

	void Update()
	{
		if (_wipers == 0 && _sweep == 0f)
			return;

		// One sweep out and back takes two seconds slow and one fast.
		_sweep += Time.deltaTime * (_wipers == 2 ? 2f : 1f);
		if (_sweep >= 2f)
		{
			_sweep = (_wipers == 0) ? 0f : _sweep - 2f;
		}
		float angle = ((_sweep > 1f) ? 2f - _sweep : _sweep) * WiperAngle;
		foreach (Transform w in Wipers)
		{
			w.localEulerAngles = new Vector3(0f, 0f, angle);
		}
	}

	void UpdateRain()
	{
		bool show = _raining && !_paused;
		if (InsideRain)
			InsideRain.SetActive(show && _firstPerson);
		if (OutsideRain)
			OutsideRain.SetActive(show && !_firstPerson);
	}
}

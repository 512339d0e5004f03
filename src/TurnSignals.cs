/*
 * Blinks the vehicle's left or right indicator lamps and reports each phase to the signals
 * callback as object[] { left, right, on }. Switching both off reports once with on false.
 */
using UnityEngine;

public class TurnSignals : MonoBehaviour
{
	public GameObject[] LeftLamps = new GameObject[0];
	public GameObject[] RightLamps = new GameObject[0];

	const float BlinkTime = 0.4f;

	bool _left;
	bool _right;
	bool _on;
	float _nextBlink;
	SSTools.CallbackArg _signalsCallback;

	public bool Left
	{
		get { return _left; }
	}

	public bool Right
	{
		get { return _right; }
	}

	public void SetSignalsCallback(SSTools.CallbackArg callback)
	{
		_signalsCallback = callback;
	}

	public void SetDirLights(bool left, bool right)
	{
		_left = left;
		_right = right;
		SetPhase(left || right);
	}

	void Update()
	{
		if ((_left || _right) && Time.time >= _nextBlink)
		{
			SetPhase(!_on);
		}
	}

	void SetPhase(bool on)
	{
		_on = on;
		_nextBlink = Time.time + BlinkTime;
		foreach (GameObject g in LeftLamps)
		{
			g.SetActive(_left && on);
		}
		foreach (GameObject g in RightLamps)
		{
			g.SetActive(_right && on);
		}
		if (_signalsCallback != null)
		{
			_signalsCallback(new object[] { _left, _right, on });
		}
	}
}

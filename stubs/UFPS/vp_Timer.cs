// Stand-in for UFPS vp_Timer, in the form this game calls it: In(delay, callback[, iterations
// [, interval]]) returns the timer. Timers fire from the frame loop in game (scaled) time, through a hidden
// DontDestroyOnLoad object that is made again once destroyed (timers of the old one are dropped).
// A timer that has fired its last time or was cancelled tests false and equals null.
using System.Collections.Generic;
using UnityEngine;

public class vp_Timer
{
	public delegate void Callback();

	static readonly List<vp_Timer> _timers = new List<vp_Timer>();
	static Runner _runner;

	Callback _callback;
	float _remaining;
	float _interval;
	int _iterations;
	bool _done;
	Runner _owner;

	// iterations <= 0 repeats until cancelled; interval < 0 repeats every delay.
	public static vp_Timer In(float delay, Callback callback, int iterations = 1, float interval = -1f)
	{
		if (_runner == null)
		{
			foreach (vp_Timer t in _timers)
				t._done = true;
			_timers.Clear();
			GameObject go = new GameObject("vp_Timer");
			go.hideFlags = HideFlags.HideAndDontSave;
			Object.DontDestroyOnLoad(go);
			_runner = go.AddComponent<Runner>();
		}
		vp_Timer timer = new vp_Timer
		{
			_callback = callback,
			_remaining = delay,
			_interval = interval < 0f ? delay : interval,
			_iterations = iterations,
			_owner = _runner,
		};
		_timers.Add(timer);
		return timer;
	}

	public bool Active => !_done && _owner != null;

	public void Cancel()
	{
		_done = true;
		_timers.Remove(this);
	}

	// At most one firing per timer and frame; the last one ends the timer before its callback runs.
	static void Tick(float dt)
	{
		foreach (vp_Timer t in _timers.ToArray())
		{
			if (t._done)
				continue;
			t._remaining -= dt;
			if (t._remaining > 0f)
				continue;
			if (t._iterations > 0 && --t._iterations == 0)
				t.Cancel();
			else
				t._remaining += t._interval;
			t._callback?.Invoke();
		}
	}

	public static implicit operator bool(vp_Timer timer) => !ReferenceEquals(timer, null) && timer.Active;

	public static bool operator ==(vp_Timer a, vp_Timer b)
	{
		bool liveA = a;
		bool liveB = b;
		if (!liveA || !liveB)
			return liveA == liveB;
		return ReferenceEquals(a, b);
	}

	public static bool operator !=(vp_Timer a, vp_Timer b) => !(a == b);

	public override bool Equals(object obj) => ReferenceEquals(this, obj);

	public override int GetHashCode() => base.GetHashCode();

	class Runner : MonoBehaviour
	{
		void Update()
		{
			if (this == _runner)
				Tick(Time.deltaTime);
		}
	}
}

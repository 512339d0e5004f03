/*
 * Singleton, created on first access, that routes keyed progress reports to the achievements
 * registered under each key. Every reported value is also kept as the latest value for its key. An
 * achievement added later is first primed with those values, and this same dictionary is what gets
 * serialized and restored. DeSerialize therefore has to run before Add for the priming to see
 * saved values.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AchievementManager
{
	Dictionary<string, BetterList<Achievement>>		_achievements = new Dictionary<string, BetterList<Achievement>>();
	Dictionary<string, object>						_tracked = new Dictionary<string, object>();

	SSTools.CallbackArg								_unlockCallback;

	static AchievementManager						_instance = null;

	AchievementManager ()
	{
	}

	public static AchievementManager Instance
	{
		get { 
			if (_instance == null)
				_instance = new AchievementManager(); 
			return (_instance);
		}
	}

	public SSTools.CallbackArg UnlockCallback
	{
		set {
			_unlockCallback = value;
		}
	}

	public void Add (Achievement a)
	{
		// Already-unlocked achievements are never registered.
		if (a.Unlocked) {
			return ;
		}

		BetterList<Achievement>				l = null;
		for (int n = 0; n < a.Keys.Length; n++)
		{
			string			key = a.Keys[n];

			if (_achievements.ContainsKey (key))
				l = _achievements [key];
			else {
				l = new BetterList<Achievement>();
				_achievements.Add (key, l);
			}

			// Priming runs once per key; if it unlocks the achievement, it is left out of that
			// key's list but stays in lists filled for earlier keys.
			InitializeAchievement (a, key);
			if (!a.Unlocked)
				l.Add (a);
		}
	}

	public void Report (string key, object args)
	{
		// Track whatever is needed for initialization
		ReportTrack(key, args);

		// Now report that to the given achievements
		if (_achievements.ContainsKey(key)) {
			BetterList<Achievement>		l = _achievements [key];
			for (int i = 0; i < l.Count; i++) {
				// The state before reporting is captured so the callback fires only on the change
				// to unlocked.
				bool unlocked = l[i].Unlocked;
				l[i].Report(key, args);
				if (_unlockCallback != null)
				{
					if (!unlocked && l[i].Unlocked)
						_unlockCallback(l[i]);
				}
			}
		}
	}

	void ReportTrack (string key, object args)
	{
		if (_tracked.ContainsKey(key))
			_tracked[key] = args;
		else
			_tracked.Add(key, args);
	}

	void InitializeAchievement (Achievement a, string key)
	{
		if (_tracked.ContainsKey(key))
			a.Initialize (key, _tracked [key]);
	}

	public System.Collections.IDictionary Serialize ()
	{
		// Returns the live dictionary itself.
		return _tracked;
	}

	public void DeSerialize (System.Collections.IDictionary d)
	{
		if (d == null)
			return ;

		// Replaces all tracked values; a null argument leaves them untouched.
		_tracked.Clear ();
		foreach (string key in d.Keys) {
			_tracked.Add (key, d [key]);
		}
	}
}

/*
 * Base for achievements that listen to one or more report keys; subclasses override Report to
 * update the completed flag and push progress to the platform through the protected helpers.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class Achievement
{
	/// <summary>
	/// Left unset when built with the keys-only constructor.
	/// </summary>
	string					_id;
	protected string[]		_keys;

	protected bool			_completed = false;

	public Achievement(string[] keys)
	{
		_keys = keys;
	}

	public Achievement(string id, string[] keys)
	{
		_id = id;
		_keys = keys;
	}

	public string[] Keys
	{
		get { return _keys; }
	}

	public bool Unlocked
	{
		get { return _completed; }
	}

	public virtual void	Report(string key, object args)
	{
	}

	public virtual void Reset()
	{
	}

	// This is only called for conditional achievements that rely on 2
	// keys
	public virtual void Initialize(string key, object arg)
	{
		Report (key, arg);
	}

	protected void UnlockAchievement ()
	{
		// Reports 100 percent progress, which unlocks it; the result is ignored.
		Social.ReportProgress(_id, 100, (bool success) => {
		});
	}

	protected void IncrementAchievement (int steps, int current, int total)
	{
		// A zero delta sends nothing.
		if (steps == 0)
			return ;
		PlayGamesPlatform.Instance.IncrementAchievement(_id, steps, (bool success) => {
		});
	}

	/// <summary>
	/// Reads the step count the platform holds for this id; subclasses seed their running totals
	/// from it.
	/// </summary>
	protected int GetCurrentAchievementsSteps ()
	{
		return (PlayGamesPlatform.Instance.GetAchievement(_id).CurrentSteps);
	}

	protected bool IsAchievementUnlocked ()
	{
		return (PlayGamesPlatform.Instance.GetAchievement(_id).IsUnlocked);
	}
}

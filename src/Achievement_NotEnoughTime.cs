/*
 * Unlocks when, with a patient on board, fuel is filled and a later 'time_remaining' report is at
 * least 100. Boarding clears the fuel flag and refueling clears the time flag, so these must
 * arrive in that order.
 */
using System;

public class Achievement_NotEnoughTime : Achievement
{
	bool			_fuel;
	bool			_patient;
	bool			_time;

	public Achievement_NotEnoughTime ()
		: base (
			"ACHIEVEMENT_ID_NOT_ENOUGH_TIME", 
			new string[] {
				"patient_on_board",
				"fill_fuel",
				"time_remaining"
			}
		)
	{
		_completed = IsAchievementUnlocked ();
	}

	public override void Report (string key, object args)
	{
		if (_completed)
			return ;

		if (key == "patient_on_board") {
			_patient = (bool)args;
			if (_patient)
				_fuel = false;
		}
		if (key == "fill_fuel" && _patient) {
			_fuel = true;
			_time = false;
		}
		if (key == "time_remaining") {
			_time = (Convert.ToInt32(args) >= 100);
		}
		if (_fuel && _patient && _time) {
			_completed = true;
			UnlockAchievement();
		}
	}

	/// <summary>
	/// Empty so that replayed stored values cannot set any of the three flags.
	/// </summary>
	public override void Initialize (string key, object arg)
	{
	}
}

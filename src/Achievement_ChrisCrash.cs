/*
 * Unlocks when a 'crash' value of at least 50 arrives while the last 'patient_on_board' report was
 * true.
 */
using System;

public class Achievement_ChrisCrash : Achievement
{
	bool				_patient;

	public Achievement_ChrisCrash ()
		: base (
			"ACHIEVEMENT_ID_CRASH", 
			new string[] {
				"crash",
				"patient_on_board"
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
		}

		if (key == "crash" && _patient) {
			int crash = Convert.ToInt32(args);
			if (crash >= 50) {
				_completed = true;
				UnlockAchievement();
			}
		}
	}

	/// <summary>
	/// Empty, so the manager's stored values never prime this achievement; only live reports set
	/// the patient flag.
	/// </summary>
	public override void Initialize (string key, object arg)
	{
	}
}

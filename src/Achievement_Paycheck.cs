/*
 * Unlocks once a 'funds_earned' report reaches 3000; lower values only leave it incomplete, with
 * no partial progress sent.
 */
using System;

public class Achievement_Paycheck : Achievement
{
	public Achievement_Paycheck ()
		: base (
			"ACHIEVEMENT_ID_PAYCHECK", 
			new string[] {
				"funds_earned"
			}
		)
	{
		_completed = IsAchievementUnlocked ();
	}

	public override void Report (string key, object args)
	{
		if (_completed)
			return ;

		if (key == "funds_earned") {
			int current = Convert.ToInt32(args);
			_completed = (current >= 3000);
			if (_completed)
				UnlockAchievement();
		}
	}
}

/*
 * Unlocks once a 'funds_spent' report reaches 50000; there is no partial progress, and an existing
 * unlock is read from the platform at construction.
 */
using System;

public class Achievement_BigSpender : Achievement
{
	public Achievement_BigSpender ()
		: base (
			"ACHIEVEMENT_ID_BIG_SPENDER", 
			new string[] {
				"funds_spent"
			}
		)
	{
		_completed = IsAchievementUnlocked ();
	}

	public override void Report (string key, object args)
	{
		if (_completed)
			return ;

		if (key == "funds_spent") {
			int current = Convert.ToInt32(args);
			_completed = (current >= 50000);
			if (_completed)
				UnlockAchievement();
		}
	}
}

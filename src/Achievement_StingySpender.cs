/*
 * Unlocks once a 'funds_spent' report reaches 10000, a lower goal on the same key the 50000
 * spending achievement uses.
 */
using System;

public class Achievement_StingySpender : Achievement
{
	public Achievement_StingySpender ()
		: base (
			"ACHIEVEMENT_ID_STINGY_SPENDER", 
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
			if (current >= 10000) {
				_completed = true;
				UnlockAchievement();
			}
		}
	}
}

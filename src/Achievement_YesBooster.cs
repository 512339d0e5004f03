/*
 * Unlocks on the first 'booster' report of at least 15; smaller values change nothing and send no
 * progress.
 */
using System;

public class Achievement_YesBooster : Achievement
{
	public Achievement_YesBooster ()
		: base (
			"ACHIEVEMENT_ID_YES_BOOSTER", 
			new string[] {
				"booster"
			}
		)
	{
		_completed = IsAchievementUnlocked ();
	}

	public override void Report (string key, object args)
	{
		if (_completed)
			return ;

		if (key == "booster") {
			int booster = Convert.ToInt32(args);
			if (booster >= 15) {
				_completed = true;
				UnlockAchievement();
			}
		}
	}
}

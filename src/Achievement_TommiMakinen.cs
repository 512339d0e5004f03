/*
 * Unlocks on the first 'speed' report of at least 160; smaller values change nothing and send no
 * progress.
 */
using System;

public class Achievement_TommiMakinen : Achievement
{
	public Achievement_TommiMakinen ()
		: base (
			"ACHIEVEMENT_ID_SPEED", 
			new string[] {
				"speed"
			}
		)
	{
		_completed = IsAchievementUnlocked ();
	}

	public override void Report (string key, object args)
	{
		if (_completed)
			return ;

		if (key == "speed") {
			int current = Convert.ToInt32(args);
			if (current >= 160) {
				_completed = true;
				UnlockAchievement ();
			}
		}
	}
}

/*
 * Incremental achievement on the 'distance' key, completing at 100. Each report sends the
 * difference from the last known total; for example, stored 40 and a report of 55 send 15 steps.
 */
using System;

public class Achievement_BabySteps : Achievement
{
	int					_current;

	public Achievement_BabySteps ()
		: base (
			"ACHIEVEMENT_ID_BABY_STEPS", 
			new string[] {
				"distance" 
			}
		)
	{
		_current = GetCurrentAchievementsSteps();
		_completed = (_current >= 100);
	}

	public override void Report (string key, object args)
	{
		if (_completed)
			return ;

		if (key == "distance") {
			int current = Convert.ToInt32(args);
			int steps = (current - _current);
			_completed = (current >= 100);
			IncrementAchievement(steps, _current, 100);
			_current = current;
		}
	}
}

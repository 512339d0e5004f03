/*
 * Incremental achievement on the 'fuel' key, completing at 1000, with its own running total seeded
 * from the platform. For example, stored 600 and a report of 750 send 150 steps.
 */
using System;

public class Achievement_LittleThirsty : Achievement
{
	int					_current;

	public Achievement_LittleThirsty ()
		: base (
			"ACHIEVEMENT_ID_LITTLE_THIRSTY", 
			new string[] {
				"fuel"
			}
		)
	{
		_current = GetCurrentAchievementsSteps();
		_completed = (_current >= 1000);
	}

	public override void Report (string key, object args)
	{
		if (_completed)
			return ;

		if (key == "fuel") {
			int current = Convert.ToInt32(args);
			int steps = (current - _current);
			_completed = (current >= 1000);
			IncrementAchievement(steps, _current, 1000);
			_current = current;
		}
	}
}

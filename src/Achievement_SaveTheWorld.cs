/*
 * Incremental achievement on 'total_patients', completing at 1000, with the running total seeded
 * from the platform's stored steps. A report below that total is ignored; for example, 990 then
 * 1004 sends 14 steps and completes it.
 */
using System;

public class Achievement_SaveTheWorld : Achievement
{
	int						_current;

	public Achievement_SaveTheWorld ()
		: base (
			"ACHIEVEMENT_ID_SAVE_THE_WORLD", 
			new string[] {
				"total_patients" 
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

		if (key == "total_patients") {
			int current = Convert.ToInt32(args);
			int steps = current - _current;
			if (steps >= 0)
			{
				_completed = (current >= 1000);
				IncrementAchievement(steps, _current, 1000);
				_current = current;
			}
		}
	}
}

/*
 * Incremental achievement on 'total_patients', completing at 100, with the running total seeded
 * from the platform's stored steps. A report below that total is ignored; for example, 90 then 101
 * sends 11 steps and completes it.
 */
using System;

public class Achievement_Residency : Achievement
{
	int						_current;

	public Achievement_Residency ()
		: base (
			"ACHIEVEMENT_ID_RESIDENCY", 
			new string[] {
				"total_patients" 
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

		if (key == "total_patients") {
			int current = Convert.ToInt32(args);
			int steps = current - _current;
			if (steps >= 0)
			{
				_completed = (current >= 100);
				IncrementAchievement(steps, _current, 100);
				_current = current;
			}
		}
	}
}

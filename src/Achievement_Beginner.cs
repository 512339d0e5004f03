/*
 * Incremental achievement on 'total_patients', completing at 10, with the running total seeded
 * from the platform's stored steps. A report below that total, such as 3 after 7, is ignored.
 */
using System;

public class Achievement_Beginner : Achievement
{
	int		_current;

	public Achievement_Beginner ()
		: base (
			"ACHIEVEMENT_ID_BEGINNER", 
			new string[] {
				"total_patients" 
			}
		)
	{
		_current = GetCurrentAchievementsSteps();
		_completed = (_current >= 10);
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
				_completed = (current >= 10);
				IncrementAchievement(steps, _current, 10);
				_current = current;
			}
		}
	}
}

/*
 * Incremental achievement on 'vehicle_count', completing at 5. Each report sends the difference
 * from the last known count; for example, stored 2 and a report of 3 send 1 step.
 */
using System;

public class Achievement_RoyalFlush : Achievement
{
	int						_current;

	public Achievement_RoyalFlush ()
		: base (
			"ACHIEVEMENT_ID_ROYAL_FLUSH", 
			new string[] {
				"vehicle_count" 
			}
		)
	{
		_current = GetCurrentAchievementsSteps();
		_completed = (_current >= 5);
	}

	public override void Report (string key, object args)
	{
		if (_completed)
			return ;

		if (key == "vehicle_count") {
			int current = Convert.ToInt32(args);
			int steps = current - _current;
			_completed = (current >= 5);
			IncrementAchievement(steps, _current, 5);
			_current = current;
		}
	}
}

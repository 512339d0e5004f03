/*
 * Incremental achievement on the 'distance' key, completing at 5000. Each report sends the
 * difference from the last total; for example, 4900 then 5000 sends 100 steps and completes it.
 */
using System;

public class Achievement_SeenItAll : Achievement
{
	int					_current;

	public Achievement_SeenItAll ()
		: base (
			"ACHIEVEMENT_ID_SEEN_IT_ALL", 
			new string[] {
				"distance" 
			}
		)
	{
		_current = GetCurrentAchievementsSteps();
		_completed = (_current >= 5000);
	}

	public override void Report (string key, object args)
	{
		if (_completed)
			return ;

		if (key == "distance") {
			int current = Convert.ToInt32(args);
			int steps = (current - _current);
			_completed = (current >= 5000);
			IncrementAchievement(steps, _current, 5000);
			_current = current;
		}
	}
}

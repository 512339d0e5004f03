/*
 * Incremental achievement on the 'distance' key, completing at 1000. Each report sends the
 * difference from the last total; for example, 950 then 1020 sends 70 steps and completes it.
 */
using System;

public class Achievement_YouGotIt : Achievement
{
	int					_current;

	public Achievement_YouGotIt ()
		: base (
			"ACHIEVEMENT_ID_YOU_GOT_IT", 
			new string[] {
				"distance" 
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

		if (key == "distance") {
			int current = Convert.ToInt32(args);
			int steps = (current - _current);
			_completed = (current >= 1000);
			IncrementAchievement(steps, _current, 1000);
			_current = current;
		}
	}
}

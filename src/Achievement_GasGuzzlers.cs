/*
 * Incremental achievement on the 'fuel' key, completing at 5000. Each report sends current minus
 * the last total; for example, 4800 then 5100 sends 300 steps and marks it completed.
 */
using System;

public class Achievement_GasGuzzlers : Achievement
{
	int					_current;

	public Achievement_GasGuzzlers ()
		: base (
			"ACHIEVEMENT_ID_GAS_GUZZLERS", 
			new string[] {
				"fuel"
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

		if (key == "fuel") {
			int current = Convert.ToInt32(args);
			int steps = (current - _current);
			_completed = (current >= 5000);
			IncrementAchievement(steps, _current, 5000);
			_current = current;
		}
	}
}

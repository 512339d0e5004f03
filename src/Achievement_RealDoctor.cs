using System;

/// <summary>
/// Incremental achievement on 'total_patients', completing at 250, with the running total seeded
/// from the platform's stored steps. A report below that total is ignored; for example, 240 then
/// 260 sends 20 steps and completes it.
/// </summary>
public class Achievement_RealDoctor : Achievement
{
	int						_current;

	public Achievement_RealDoctor ()
		: base (
			"ACHIEVEMENT_ID_REAL_DOCTOR", 
			new string[] {
				"total_patients" 
			}
		)
	{
		_current = GetCurrentAchievementsSteps();
		_completed = (_current >= 250);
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
				_completed = (current >= 250);
				IncrementAchievement(steps, _current, 250);
				_current = current;
			}
		}
	}
}

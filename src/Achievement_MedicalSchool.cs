/*
 * Incremental achievement on 'total_patients', completing at 50, with the running total seeded
 * from the platform's stored steps. A report below that total is ignored; for example, 48 then 52
 * sends 4 steps and completes it.
 */
using System;

public class Achievement_MedicalSchool : Achievement
{
	int						_current;

	public Achievement_MedicalSchool ()
		: base (
			"ACHIEVEMENT_ID_MEDICAL_SCHOOL", 
			new string[] {
				"total_patients" 
			}
		)
	{
		_current = GetCurrentAchievementsSteps();
		_completed = (_current >= 50);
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
				_completed = (current >= 50);
				IncrementAchievement(steps, _current, 50);
				_current = current;
			}
		}
	}
}

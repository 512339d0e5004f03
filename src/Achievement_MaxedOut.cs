/// <summary>
/// Unlocks on the first 'max' report regardless of its value, including a stored one replayed when
/// added.
/// </summary>
public class Achievement_MaxedOut : Achievement
{
	public Achievement_MaxedOut ()
		: base (
			"ACHIEVEMENT_ID_MAXED_OUT", 
			new string[] {
				"max"
			}
		)
	{
		_completed = IsAchievementUnlocked ();
	}

	public override void Report (string key, object args)
	{
		if (_completed)
			return ;

		if (key == "max") {
			_completed = true;
			UnlockAchievement();
		}
	}
}

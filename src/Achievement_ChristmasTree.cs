/// <summary>
/// Unlocks on the first 'beacons' report whatever its value, including a stored one replayed when
/// the manager adds it.
/// </summary>
public class Achievement_ChristmasTree : Achievement
{
	public Achievement_ChristmasTree ()
		: base (
			"ACHIEVEMENT_ID_CHRISTMAS_TREE", 
			new string[] {
				"beacons" 
			}
		)
	{
		_completed = IsAchievementUnlocked ();
	}

	public override void Report (string key, object args)
	{
		if (_completed)
			return ;

		if (key == "beacons") {
			_completed = true;
			UnlockAchievement();
		}
	}
}

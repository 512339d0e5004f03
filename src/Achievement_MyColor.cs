/// <summary>
/// Unlocks on the first 'custom_color' report, whatever its value, including a stored one replayed
/// when added.
/// </summary>
public class Achievement_MyColor : Achievement
{
	public Achievement_MyColor ()
		: base (
			"ACHIEVEMENT_ID_MY_COLOR", 
			new string[] {
				"custom_color"
			}
		)
	{
		_completed = IsAchievementUnlocked ();
	}

	public override void Report (string key, object args)
	{
		if (_completed)
			return ;

		if (key == "custom_color") {
			_completed = true;
			UnlockAchievement();
		}
	}
}

/// <summary>
/// Unlocks when a 'life_support' report carries true; the value is cast directly, so it must be a
/// boxed bool.
/// </summary>
public class Achievement_LifeSupport : Achievement
{
	public Achievement_LifeSupport ()
		: base (
			"ACHIEVEMENT_ID_LIFE_SUPPORT", 
			new string[] {
				"life_support"
			}
		)
	{
		_completed = IsAchievementUnlocked ();
	}

	public override void Report (string key, object args)
	{
		if (_completed)
			return ;

		if (key == "life_support") {
			bool ls = (bool)args;
			if (ls) {
				_completed = true;
				UnlockAchievement();
			}
		}
	}
}

/// <summary>
/// Unlocks on a 'wash' report while the last 'patient_on_board' report was true; Initialize is
/// emptied so stored values never set the patient flag.
/// </summary>
public class Achievement_Polished : Achievement
{
	bool			_patient;

	public Achievement_Polished ()
		: base (
			"ACHIEVEMENT_ID_POLISHED", 
			new string[] {
				"wash",
				"patient_on_board"
			}
		)
	{
		_completed = IsAchievementUnlocked ();
	}

	public override void Report (string key, object args)
	{
		if (_completed)
			return ;

		if (key == "patient_on_board") {
			_patient = (bool)args;
		}
		if (key == "wash" && _patient) {
			_completed = true;
			UnlockAchievement();
		}
	}

	public override void Initialize (string key, object arg)
	{
	}
}

/*
 * Unlocks on the first 'total_patients' report of at least 1. Since Initialize is not overridden,
 * a stored nonzero total replayed by the manager when it is added unlocks it at once.
 */
using System;

public class Achievement_LifeSaver : Achievement
{
    public Achievement_LifeSaver ()
        : base( 
        "ACHIEVEMENT_ID_LIFE_SAVER", 
        new string[]{ 
            "total_patients"
        }
    )
        
    {
        _completed = IsAchievementUnlocked ();
    }

    public override void Report (string key, object args)
    {
        if (_completed)
            return ;

        if (key == "total_patients") {
            int current = Convert.ToInt32 (args);
            if (current >= 1) {
                _completed = true;
                UnlockAchievement ();
            }
        }
    }
}

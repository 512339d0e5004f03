/*
 * Plays the quit transition: as the sheet starts fading in, the menu music fades out over one
 * second and the depot sounds are muted, and the application quits once the fade finishes.
 */
using UnityEngine;

public class ExitGameSheet : MenuSheet
{
	public TweenVolume		MenuVolume;
	public DepotConfigurator DepConf;

    public override void OnFadeInCompleted()
    {
        base.OnFadeInCompleted();
        Application.Quit();
    }

	public override void OnFadeInStarted()
	{
		base.OnFadeInStarted();
		// Sets the tween's to value to the current volume, so reversing it fades from this volume.
		MenuVolume.to 		= MenuVolume.audioSource.volume;
		MenuVolume.duration = 1f;
		MenuVolume.PlayReverse();

		DepConf.SetSoundVolume(0f);
	}
}

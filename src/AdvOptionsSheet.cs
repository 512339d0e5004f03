/*
 * Advanced options menu: a steering-sensitivity slider and buttons that cycle the day/night, rain,
 * shadow and mirror modes, each with an icon and a notification. Changes are written to the local
 * player at once. They are saved, and the main light's shadows updated, only when leaving by the
 * previous button with _changed set. Deleting the save opens the file through Google Play Games
 * saved games, deletes it in the callback and moves to the exit-game sheet.
 */
using GooglePlayGames.BasicApi.SavedGame;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;

public class AdvOptionsSheet : MenuSheet 
{
	public UISlider SteeringSensitivity;
	public UILabel SensitivityLbl;
	public UIButton DayNightBtn;
	public UIButton RainBtn;
	public UIButton ShadowsBtn;
	public UIButton MirrorsBtn;
	public Light MainLight;
	public ExitGameSheet ExitGame;
	public GameObject DeleteCloudSave;

	private bool _changed = false;

	public override void OnFadeInStarted ()
	{
		base.OnFadeInStarted();

		// The 0..1 slider holds half the sensitivity, so sensitivity runs 0..2 and 1.0 sits
		// mid-slider. The label shows sensitivity times 100, e.g. 100.00%.
		SteeringSensitivity.value = _local.SSensitivity / 2f;
		SensitivityLbl.text = (_local.SSensitivity * 100f).ToString ("N") + "%";
		SetDayNightIcon(_local.DayNightType);
		SetRainIcon(_local.RainMode);
		SetShadowIcon(_local.ShadowMode);
		SetMirrorIcon(_local.MirrorMode);
		DeleteCloudSave.SetActive(_local.Services);
		_changed = false;
	}

	public void OnSensitivityChanged()
	{
		float value = UIProgressBar.current.value;
		// Reverse of the same mapping: slider 0.75 gives sensitivity 1.5 and a 150.00% label.
		SensitivityLbl.text = (value * 200f).ToString("N") + "%";

		_local.SSensitivity = value * 2f;
		_changed = true;
	}

	public override void OnPrevButton()
	{
		if(_changed == true)
		{
			// Shadows on the main light are set here from the saved shadow mode, not on each
			// button press.
			MainLight.shadows = (_local.IsShadows() == true) ? LightShadows.Soft : LightShadows.None;
			_local.Save(_data);
		}

		base.OnPrevButton();
	}

	public void OnDayNightButton()
	{
		_changed = true;
		// Cycles 0, 1, 2, then back to 0: automatic, always day, always night.
		_local.DayNightType = (_local.DayNightType + 1);
		_local.DayNightType %= 3;
		SetDayNightIcon(_local.DayNightType);

		if(_local.DayNightType == 0)
        {
			_manager.Notification.Add("Dynamic day/night cycle", true);
        }
		else if(_local.DayNightType == 1)
        {
			_manager.Notification.Add("Always day", true);
        }
		else if(_local.DayNightType == 2)
        {
			_manager.Notification.Add("Always night", true);
        }
	}

	public void OnRainButton()
	{
		_changed = true;
		// With two modes this toggles between dynamic weather (0) and none (1).
		_local.RainMode = (_local.RainMode + 1);
		_local.RainMode %= 2;
		SetRainIcon(_local.RainMode);

		if(_local.RainMode == 0)
        {
			_manager.Notification.Add("Dynamic rain & snow", true);
        }
		else if(_local.RainMode == 1)
        {
			_manager.Notification.Add("No rain & no snow", true);
        }
	}

	private void SetDayNightIcon(int type)
	{
		if(type == 0)
		{
			DayNightBtn.normalSprite = "Time_Auto";
		}
		else if(type == 1)
		{
			DayNightBtn.normalSprite = "Time_Day";
		}
		else if(type == 2)
		{
			DayNightBtn.normalSprite = "Time_Night";
		}
	}

	private void SetRainIcon(int type)
	{
		if(type == 0)
		{
			RainBtn.normalSprite = "Rain_Button";
		}
		else if(type == 1)
		{
			RainBtn.normalSprite = "Clouds_Button";
		}
	}

	private void SetShadowIcon(int type)
	{
		if(type == 0)
		{
			ShadowsBtn.normalSprite = "Default_Shadows";
		}
		else if(type == 1)
		{
			ShadowsBtn.normalSprite = "Shadows_On";
		}
		else if(type == 2)
		{
		   ShadowsBtn.normalSprite = "Shadows_Off";
		}
	}

	private void SetMirrorIcon(int type)
	{
		if(type == 0)
		{
			MirrorsBtn.normalSprite = "Default_Mirrors";
		}
		else if(type == 1)
		{
			MirrorsBtn.normalSprite = "Mirrors_On";
		}
		else if(type == 2)
		{
			MirrorsBtn.normalSprite = "Mirrors_Off";
		}
	}

	public void OnShadowButton()
	{
		_changed = true;
		// Cycles 0 default, 1 forced on, 2 forced off; mirror mode uses the same three-step cycle.
		_local.ShadowMode = (_local.ShadowMode + 1);
		_local.ShadowMode %= 3;
		SetShadowIcon(_local.ShadowMode);

		if(_local.ShadowMode == 0)
		{
			_manager.Notification.Add("Default Shadows", false);
		}
		else if(_local.ShadowMode == 1)
		{
			_manager.Notification.Add("Force Shadows On", false);
		}
		else if(_local.ShadowMode == 2)
		{
			_manager.Notification.Add("Force Shadows Off", false);
		}
	}

	public void OnMirrorsButton()
	{
		_changed = true;
		_local.MirrorMode = (_local.MirrorMode + 1);
		_local.MirrorMode %= 3;
		SetMirrorIcon(_local.MirrorMode);

		if(_local.MirrorMode == 0)
		{
			_manager.Notification.Add("Default Mirrors", false);
		}
		else if(_local.MirrorMode == 1)
		{
			_manager.Notification.Add("Force Mirrors On", false);
		}
		else if(_local.MirrorMode == 2)
		{
			_manager.Notification.Add("Force Mirrors Off", false);
		}
	}

	public void OnDeleteCloudButton()
	{
		MessageManager.Instance.AddMessage("Delete your local and cloud save game?", "Warning", delegate () 
		{
			// The delete runs only when game services are signed in; otherwise the delegate does
			// nothing.
			if(_local.Services == true)
			{
				DeleteGameData("EAS.save");
			}
		}, "Delete & Exit game");
	}

	private void DeleteGameData(string filename)
	{
		ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
		// The file is opened to get the metadata Delete needs. Conflicts resolve to the copy with
		// the longest playtime, and the result goes to DeleteSavedGame.
		savedGameClient.OpenWithAutomaticConflictResolution(filename, DataSource.ReadCacheOrNetwork,
			ConflictResolutionStrategy.UseLongestPlaytime, DeleteSavedGame);
	}
		
	public void DeleteSavedGame(SavedGameRequestStatus status, ISavedGameMetadata game)
	{
		if(status == SavedGameRequestStatus.Success)
		{
			ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
			savedGameClient.Delete(game);

			// also delete local save game
			PlayerPrefs.DeleteKey("save");

			_manager.Notification.Add("Cloud save deleted successfully!", true);
			// Cleared so a later OnPrevButton won't save the settings again after the local save
			// key was removed.
			_changed = false;
			_manager.ActivateSheet(ExitGame, false, 0.0f);
		}
		else
		{
			_manager.Notification.Add("Unable to delete cloud save!", true);
		}
	}
}

/*
 * Runs the intro scene. It initialises in-app purchasing if needed and signs in to Google Play
 * Games with saved games enabled. It moves to the menu through the level loader only after both
 * the intro and service initialisation finish. If the intro ends first, EasTween plays forward and
 * Update reverses it once services complete. A second OnEASFinished call then allows the load.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

public class IntroManager : MonoBehaviour 
{
	public TweenAlpha EasTween;

	protected LocalPlayer _local;
	protected bool _canLoadLevel = false;
	protected bool _waiting = false;

	public void Awake()
	{
		Application.targetFrameRate = 30;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	public void Start()
	{
		_local = LocalPlayer.Instance();
		if (_local.SaveGameLoaded == false && Globals.BillerReady == false)
		{
			IAPManager.Instance.Initialize(_local);
		}

		PlayGamesClientConfiguration config = new
			PlayGamesClientConfiguration.Builder().EnableSavedGames().Build();

		PlayGamesPlatform.InitializeInstance(config);

// recommended for debugging:
		PlayGamesPlatform.DebugLogEnabled = Globals.Beta;

// Activate the Google Play Games platform
		PlayGamesPlatform.Activate();
		Social.localUser.Authenticate((bool success) =>
		{
			_local.Services = success;
			Debug.Log("Authenticate " + success);
			if(success == true)
			{
				_local.LoadCloudSaveGame();
				Debug.Log("Authenticated: " + Social.localUser.authenticated + ", ID: "
					+ Social.localUser.id + ", userName: " + Social.localUser.userName + ", State: " + Social.localUser.state);
			}
			else
			{
				// On failed sign-in, initialisation is marked complete here; on success this flag
				// is not set here.
				_local.ServiceInitializeCompleted = true;
			}
		});
	}

	void Update () 
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			Application.Quit();
		}

		if(_local.ServiceInitializeCompleted == true && _canLoadLevel == true)
		{
			// Disabling the component stops Update from loading the scene again on later frames.
			enabled = false;

			Globals.NextLevelName = "Menu";
			SceneManager.LoadScene("LevelLoader");
		}

		// Reverses only after the forward play has stopped, because an NGUI tween disables itself
		// when it finishes.
		if((_waiting == true) && (_local.ServiceInitializeCompleted == true) && (EasTween.enabled == false))
		{
			EasTween.PlayReverse();
		}
	}

	public void OnIntroFinished()
	{
		if(_local.ServiceInitializeCompleted == true)
		{
			_canLoadLevel = true;
		}
		else
		{
			EasTween.PlayForward();
		}
	}

	public void OnEASFinished()
	{
		// The first call only sets _waiting; the second clears it and allows loading, so two calls
		// are needed.
		if(_waiting == false)
		{
			_waiting = true;
			return;
		}

		_waiting = false;
		_canLoadLevel = true;
	}
}

/*
 * Loading screen that loads the scene named in Globals.NextLevelName asynchronously. It shows a
 * random hint and the progress both as a percentage and as the loading light's intensity. The load
 * starts from Update once the half-second delay set in Awake has passed; after that the name is
 * cleared and _loadStart zeroed.
 */
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelLoader : MonoBehaviour 
{
	public UILabel ProgressLabel;
	public string[] HintTexts;
	public UILabel Hint;
	public GameObject FntCache;
	public Light LoadingLight;
	public IWPatient Emergency;

	private AsyncOperation _loadOperation;
	private LocalPlayer _local;
	private float _loadStart;

	private void Awake()
	{
		_local = LocalPlayer.Instance();
		if(LoadingLight != null)
		{
			LoadingLight.intensity = 0.0f;
		}
		if(_local.GameQuality == Quality.eLow)
		{
			// On low quality, screens 1080 or more pixels tall drop to 720 lines at the same
			// aspect, e.g. 1920x1080 becomes 1280x720.
			if(Screen.height >= 1080)
			{
				float aspect = (float)Screen.width / (float)Screen.height;
				Screen.SetResolution(Mathf.RoundToInt(720f * aspect), 720, true);
			}
		}

		// put some delay into the initial load
		_loadStart = Time.time + 0.5f;

		if(_local.LoadAdOnLevelLoad == true)
		{
			_local.LoadAdOnLevelLoad = false;
		}

		Emergency.SetPatientMaterials();

		Emergency.CreateVehicleColorData();
	}

	// Use this for initialization
	void Start () 
	{
		Application.backgroundLoadingPriority = ThreadPriority.Low;
		if(_loadStart == 0f)
		{
			_loadOperation = SceneManager.LoadSceneAsync(Globals.NextLevelName);
			Globals.NextLevelName = null;
		}

		Hint.text = HintTexts[UnityEngine.Random.Range(0, HintTexts.Length)];
	}

	private void Update()
	{
		if(_loadOperation != null)
		{
			// Progress 0.45 shows "Loading... 45%".
			ProgressLabel.text = "Loading... " + Mathf.RoundToInt(_loadOperation.progress * 100).ToString() + "%";
			if(LoadingLight != null)
			{
				LoadingLight.intensity = _loadOperation.progress;
			}
		}
		else
		{
			ProgressLabel.text = "Loading... 0%";
		}
	
		// Fires once, because zeroing _loadStart after starting the load prevents a second
		// LoadSceneAsync.
		if((_loadStart > 0) && (_loadStart < Time.time))
		{
			_loadOperation = SceneManager.LoadSceneAsync(Globals.NextLevelName);
			Globals.NextLevelName = null;
			_loadStart = 0.0f;
		}
	}

	private void OnDestroy()
	{
	}
}

// Stand-in for UnityEngine.Advertisements (Unity Ads), as the game calls it. Unity Ads counts as initialised by
// the engine (as its built-in extension did), it is supported, and every placement is ready. Show plays nothing:
// isShowing is true until the next frame, when the ad ends with ShowResult.Finished through the options'
// resultCallback (AdsManager marks the ad visible only after Show returns, so the result must come later).
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Finished
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		static AdPlayer _player;

		public static string version
		{
			get { return "stand-in"; }
		}

		public static bool isSupported
		{
			get { return true; }
		}

		public static bool isInitialized
		{
			get { return true; }
		}

		public static bool testMode { get; set; }

		public static bool isShowing
		{
			get { return _player != null; }
		}

		public static void Initialize(string gameId, bool testMode)
		{
			Advertisement.testMode = testMode;
		}

		public static bool IsReady(string placementId)
		{
			return true;
		}

		public static void Show(string placementId, ShowOptions showOptions)
		{
			if (isShowing)
				return;
			_player = new GameObject("UnityAds " + placementId).AddComponent<AdPlayer>();
			_player.Options = showOptions;
			Object.DontDestroyOnLoad(_player.gameObject);
		}

		// Ends the ad on the frame after Show; an engine reset destroys it with the rest, which ends the showing too.
		class AdPlayer : MonoBehaviour
		{
			public ShowOptions Options;

			void Update()
			{
				_player = null;
				Destroy(gameObject);
				if (Options != null && Options.resultCallback != null)
					Options.resultCallback(ShowResult.Finished);
			}
		}
	}
}

// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms (Unity's social API, the interface that the
// Google Play Games plug-in implements): the members the game calls. Social hands every call to Social.Active;
// PlayGamesPlatform.Activate() makes Google Play Games the active platform, and as it is the only platform this
// game has, it is also the default, so reports made before the intro scene's Activate reach it as well.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		static ISocialPlatform _active;

		public static ISocialPlatform Active
		{
			get
			{
				if (_active == null)
					_active = GooglePlayGames.PlayGamesPlatform.Instance;
				return _active;
			}
			set { _active = value; }
		}

		public static ILocalUser localUser
		{
			get { return Active.localUser; }
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Active.ReportProgress(achievementID, progress, callback);
		}

		public static void ShowAchievementsUI()
		{
			Active.ShowAchievementsUI();
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public enum UserState
	{
		Online,
		Offline
	}

	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
		UserState state { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void ShowAchievementsUI();
	}
}

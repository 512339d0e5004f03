// Stand-in for GooglePlayGames.PlayGamesPlatform and PlayGamesLocalUser (Google Play Games plug-in).
// Sign-in always succeeds as a local player. Achievements are kept in <data folder>/achievements.json
// (Application.persistentDataPath), read and written on every call so that they survive a restart:
// IncrementAchievement adds steps (positive ones only), ReportProgress with 100 unlocks, GetAchievement returns
// the record (zero steps, locked for an id never reported). Callbacks run at once, inside the call.
// Saved games: see SavedGame.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		static PlayGamesPlatform _instance;

		readonly PlayGamesLocalUser _localUser = new PlayGamesLocalUser();
		readonly ISavedGameClient _savedGame = new FileSavedGameClient();

		public static bool DebugLogEnabled { get; set; }

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (_instance == null)
					_instance = new PlayGamesPlatform();
				return _instance;
			}
		}

		// The configuration only switches saved games on, and this stand-in always offers them.
		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
		}

		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		public ILocalUser localUser
		{
			get { return _localUser; }
		}

		public ISavedGameClient SavedGame
		{
			get { return _savedGame; }
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (progress >= 100)
				UpdateAchievement(achievementID, a => a.IsUnlocked = true);
			if (callback != null)
				callback(true);
		}

		public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
		{
			if (steps > 0)
				UpdateAchievement(achievementID, a => a.CurrentSteps += steps);
			if (callback != null)
				callback(steps > 0);
		}

		public Achievement GetAchievement(string achievementId)
		{
			Achievement a;
			if (!LoadAchievements().TryGetValue(achievementId, out a))
				a = new Achievement();
			return a;
		}

		public void ShowAchievementsUI()
		{
			Debug.Log("ShowAchievementsUI");
		}

		static string AchievementsPath
		{
			get { return Path.Combine(Application.persistentDataPath, "achievements.json"); }
		}

		static Dictionary<string, Achievement> LoadAchievements()
		{
			if (!File.Exists(AchievementsPath))
				return new Dictionary<string, Achievement>();
			return JsonSerializer.Deserialize<Dictionary<string, Achievement>>(File.ReadAllText(AchievementsPath));
		}

		static void UpdateAchievement(string id, Action<Achievement> change)
		{
			Dictionary<string, Achievement> all = LoadAchievements();
			Achievement a;
			if (!all.TryGetValue(id, out a))
				all[id] = a = new Achievement();
			change(a);
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(AchievementsPath, JsonSerializer.Serialize(all));
			if (DebugLogEnabled)
				Debug.Log("GPGS achievement " + id + ": steps " + a.CurrentSteps + ", unlocked " + a.IsUnlocked);
		}
	}

	public class PlayGamesLocalUser : ILocalUser
	{
		bool _authenticated;

		public bool authenticated
		{
			get { return _authenticated; }
		}

		public string id
		{
			get { return "local"; }
		}

		public string userName
		{
			get { return "Local Player"; }
		}

		public UserState state
		{
			get { return _authenticated ? UserState.Online : UserState.Offline; }
		}

		public void Authenticate(Action<bool> callback)
		{
			_authenticated = true;
			if (callback != null)
				callback(true);
		}
	}
}

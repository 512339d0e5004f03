// Job 1 (start the game), job 2 (keep progress), job 3 (cloud save) and job 40 (achievements), through the
// host's scenes, and the save rules they rest on.
using System.IO;
using GooglePlayGames;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Each test starts the game from its first scene with `Runner.Start()` and drives it by
	/// game-time waits; a test that reads a save passes the data folder of an earlier session to
	/// `GameRun`.
	/// </summary>
	public class StartTests
	{
		[Fact]
		public void IntroGoesThroughTheLoaderToTheWelcomeSheet()
		{
			using (var game = new GameRun())
			{
				game.Runner.Start();
				// After 3.2 s the loader scene is up; ten more seconds reach the menu of a new
				// game, with $500 and the device-identifier notice.
				game.Do("wait 3.2");
				Assert.Contains("--- LevelLoader ---", game.Show());
				Assert.Contains("Loading... ", game.Show());
				game.Do("wait 10");
				string screen = game.Show();
				Assert.Contains("--- Menu ---", screen);
				Assert.Contains("Welcome/WelcomePanel/Funds: $500", screen);
				Assert.Contains("Version: v1.0.2", screen);
				Assert.Contains("We use device identifiers", screen);
			}
		}

		// Plays a first session that changes settings, funds, items, vehicles, a vehicle's state and an
		// achievement, and saves; returns the data folder.
		private static string FirstSession(int funds, float waitSeconds = 14f)
		{
			// A `GameRun` with no folder begins from empty data, so the session's values can
			// differ from a fresh game's only through this save.
			using (var game = new GameRun())
			{
				game.Runner.Start();
				// The wait is the session's play time; the cloud test gives one session 40 s
				// against the usual 14 s.
				game.Runner.Wait(waitSeconds);
				LocalPlayer local = LocalPlayer.Instance();
				GameDataProperties data = GameObject.Find("_GameData_").GetComponent<GameDataProperties>();
				local.MusicVolume = 0.25f;
				local.Traffic = false;
				local.Spawn = "1_2 IWNorth";
				// The padding is what the two purchases below take together, so the save holds
				// exactly `funds`: 1234 + 2000 + 25000 leaves the $1234 read back after restart.
				APIManager.Instance.Funds = funds + 2000 + 25000;
				Assert.True(game.Api("/buyitem/", "itemid", 10).IsResponseSuccess());
				Assert.True(game.Api("/buyvehicle/", "itemid", 1).IsResponseSuccess());
				// Read back as 42 litres and shown as 70%, which is 42 of a 60-litre tank.
				data.GetVehicle(0).Fuel = 42f;
				AchievementManager.Instance.Report("total_patients", 3);
				AchievementManager.Instance.Report("speed", 170);
				local.Save(data);
				return game.DataFolder;
			}
		}

		[Fact]
		public void ProgressSurvivesARestart()
		{
			string folder = FirstSession(1234);
			using (var game = new GameRun(folder))
			{
				game.Runner.Start();
				game.Do("wait 14");
				LocalPlayer local = LocalPlayer.Instance();
				GameDataProperties data = GameObject.Find("_GameData_").GetComponent<GameDataProperties>();
				Assert.Contains("Welcome/WelcomePanel/Funds: $1234", game.Show());
				// The notice is gone once a save exists, unlike on the fresh start above.
				Assert.DoesNotContain("We use device identifiers", game.Show());
				Assert.Equal(0.25f, local.MusicVolume);
				Assert.False(local.Traffic);
				Assert.Equal("1_2 IWNorth", local.Spawn);
				Assert.True(local.IsItem(10));
				Assert.True(data.GetVehicle(1).Owned);
				Assert.Equal(42f, data.GetVehicle(0).Fuel);
				Assert.Contains("FuelLevel: 70%", game.Show());
			}
		}

		[Fact]
		public void AChangedSaveIsRefusedAndANewGameStarts()
		{
			string folder = FirstSession(1234);
			string prefs = Path.Combine(folder, "PlayerPrefs.json");
			// Prefixing the stored save string changes its content; with `EAS.save` deleted no
			// other copy is left, so the game falls back to a new game: $500, the notice, vehicle
			// 0 owned and item 10 not.
			File.WriteAllText(prefs, File.ReadAllText(prefs).Replace("\"save\": \"", "\"save\": \"AAAA"));
			File.Delete(Path.Combine(folder, "EAS.save"));
			using (var game = new GameRun(folder))
			{
				game.Runner.Start();
				game.Do("wait 14");
				Assert.Contains("Welcome/WelcomePanel/Funds: $500", game.Show());
				Assert.Contains("We use device identifiers", game.Show());
				Assert.True(GameObject.Find("_GameData_").GetComponent<GameDataProperties>().GetVehicle(0).Owned);
				Assert.False(LocalPlayer.Instance().IsItem(10));
			}
		}

		[Fact]
		public void TheCloudCopyWithMorePlayTimeWins()
		{
			string local = FirstSession(1111);
			string cloud = FirstSession(2222, 40f);
			// The save and its meta file come from the 40-s session, so the copied data has the
			// longer play time and its $2222 replaces the local $1111.
			foreach (string f in new[] { "EAS.save", "EAS.save.meta.json" })
			{
				File.Copy(Path.Combine(cloud, f), Path.Combine(local, f), true);
			}
			using (var game = new GameRun(local))
			{
				game.Runner.Start();
				game.Do("wait 14");
				Assert.Contains("Funds: $2222", game.Show());
			}
			// The other way round the local copy has played longer and stays.
			File.Copy(Path.Combine(FirstSession(3333), "EAS.save"), Path.Combine(cloud, "EAS.save"), true);
			using (var game = new GameRun(cloud))
			{
				game.Runner.Start();
				game.Do("wait 14");
				Assert.Contains("Funds: $2222", game.Show());
			}
		}

		[Fact]
		public void AchievementsAreRecordedAndKeptInTheSave()
		{
			string folder = FirstSession(500);
			using (var game = new GameRun(folder))
			{
				game.Runner.Start();
				game.Do("wait 14");
				// Reporting 3 patients both unlocks the life-saver achievement and puts the
				// beginner one at 3 steps, and the speed of 170 comes back from the save.
				Assert.True(PlayGamesPlatform.Instance.GetAchievement("ACHIEVEMENT_ID_LIFE_SAVER").IsUnlocked);
				Assert.Equal(3, PlayGamesPlatform.Instance.GetAchievement("ACHIEVEMENT_ID_BEGINNER").CurrentSteps);
				Assert.True(PlayGamesPlatform.Instance.GetAchievement("ACHIEVEMENT_ID_SPEED").IsUnlocked);
				Assert.Equal(170L, AchievementManager.Instance.Serialize()["speed"]);
				// An achievement calls back when it unlocks, not again on each later report.
				int unlocks = 0;
				// The callback is set after the reload, so only the two reports below can count.
				AchievementManager.Instance.UnlockCallback = a => unlocks++;
				AchievementManager.Instance.Report("distance", 100);
				AchievementManager.Instance.Report("distance", 120);
				Assert.Equal(1, unlocks);
			}
		}
	}
}

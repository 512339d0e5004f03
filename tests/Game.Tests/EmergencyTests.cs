// Jobs 30 (pick up a patient) and 31 (deliver the patient) through the world, from Start driving in the menu, and
// the rules they rest on: the reward from category and distance, the credit booster doubling it, the life support
// extended by the vehicle's equipment and running out, a delivered patient's day of rest kept in the save.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using GooglePlayGames;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class EmergencyTests
	{
		private static GameDataProperties Data
		{
			get { return GameObject.Find("_GameData_").GetComponent<GameDataProperties>(); }
		}

		private static System.Collections.IDictionary Reported
		{
			get { return AchievementManager.Instance.Serialize(); }
		}

		// The game counts life support and the patients' rest in wall-clock seconds from SSTools' epoch: moving the
		// epoch back is time passing.
		private static void Later(int seconds)
		{
			FieldInfo epoch = typeof(SSTools).GetField("_secsstart", BindingFlags.Static | BindingFlags.NonPublic);
			epoch.SetValue(null, ((DateTime)epoch.GetValue(null)).AddSeconds(-seconds));
		}

		private static void PickUp(GameRun game, string site)
		{
			game.Do("goto " + site, "wait 1", "tap PatientBtn", "wait 5");
		}

		// Into the hospital's delivery zone, until the reward has counted up.
		private static string Deliver(GameRun game)
		{
			game.Do("goto Hospital", "wait 5");
			return game.Show();
		}

		private static int Value(string screen, string label)
		{
			Match m = Regex.Match(screen, Regex.Escape(label) + @": (-?\d+)");
			Assert.True(m.Success, label + " not on the screen");
			return int.Parse(m.Groups[1].Value);
		}

		[Fact]
		public void Job30AStoppedAmbulancePicksUpThePatientOnLifeSupportAndHeadsForHospital()
		{
			using (GameRun game = GameRun.StartDriving())
			{
				// Only the emergency's site is shown, its patient dressed and its wrecks painted from the colour data.
				game.Do("goto 0_1/PatientNorth", "wait 1");
				IWPatient site = IWPatient.current;
				Assert.Equal(146, site.Number);
				Assert.Contains("HUD/PatientBtn/Label: Patient", game.Show());
				Assert.False(SSTools.FindChildTransform("PatientWest", IWManager.Instance.Cells["1_2"].cell.transform, false).gameObject.activeSelf);
				Assert.Contains(site.PatientRenderer.sharedMaterials[0], site.ColorData.Skins);
				Assert.Contains(site.PatientRenderer.sharedMaterials[1], site.ColorData.Clothes);
				Assert.Contains(site.Vehicles[1].sharedMaterials[1], site.ColorData.VehicleMaterials);

				game.Do("goto 0_1", "wait 1");
				Assert.Null(IWPatient.current);
				Assert.DoesNotContain("PatientBtn", game.Show());

				game.Do("goto 0_1/PatientNorth", "wait 1");
				IWPlayer.Instance.GetComponent<Rigidbody>().velocity = IWPlayer.Instance.Transf.forward * 5f;
				game.Runner.Frame();
				game.Do("tap PatientBtn");
				Assert.Contains("Notification: You have to Stop!", game.Show());

				// Stopped: behind the overlay the driving HUD goes and the patient is carried in.
				game.Do("goto 0_1/PatientNorth", "tap PatientBtn", "wait 1");
				AmbulanceVehicle ambulance = IWPlayer.Instance.GetComponent<AmbulanceVehicle>();
				Assert.DoesNotContain("HUD/Speed", game.Show());
				Assert.False(site.Patient.activeSelf);
				Assert.True(ambulance.Patient.activeSelf);
				Assert.Equal(site.PatientRenderer.sharedMaterials, ambulance.Patient.GetComponentInChildren<SkinnedMeshRenderer>().sharedMaterials);

				// The first patient's 40 s, and 10 s a km (1 km, category 1) of life support at 110 % for the ambulance.
				game.Do("wait 4");
				string screen = game.Show();
				PatientObjectData patient = Data.GetPatientObjectDataNum(146);
				Assert.Equal(40 + 11, patient.MaxLifeSupport);
				Assert.InRange(Value(screen, "LifeSupportAmount"), patient.LifeSupport, patient.LifeSupport + 2);
				Assert.Contains("HUD/Speed: 0", screen);
				Assert.Contains("HUD/RouteDistance: 1km", screen);
				Assert.IsType<IWHospital>(IWManager.Instance.RouteTarget.destination.Asset);
				Assert.Equal(true, Reported["patient_on_board"]);
				game.Do("wait 3");
				Assert.Contains("Notification: Hurry back to hospital!", game.Show());
			}
		}

		[Fact]
		public void Job31TheHospitalTakesThePatientAndTheRewardCountsUpIntoTheFunds()
		{
			using (GameRun game = GameRun.StartDriving())
			{
				PickUp(game, "0_1/PatientNorth");
				game.Do("goto Hospital", "wait 2");
				Assert.True(GameObject.Find("Hospital").GetComponent<IWHospital>().Interior.activeSelf);
				int counting = Value(game.Show(), "Reward/Reward");
				game.Do("wait 3");
				string screen = game.Show();
				int reward = Value(screen, "Reward/Reward");
				int bonus = Value(screen, "Reward/Bonus");
				Assert.InRange(counting, 0, reward - 1);
				Assert.Equal(500 + reward, APIManager.Instance.Funds);
				Assert.Equal(reward, APIManager.Instance.FundsEarned);

				// Category 1 at 1 km pays three quarters of 45..54 + 6, and the life support left at 0.6 a second.
				Assert.InRange(reward - bonus, (45 + 6) * 75 / 100, (54 + 6) * 75 / 100);
				int left = Mathf.RoundToInt(Convert.ToInt32(Reported["time_remaining"]) * 0.6f);
				Assert.InRange(bonus, left - 1, left + 1);
				Assert.Matches(@"Reward/Emergency/Label: [^,]+, \d+ km", screen);

				// A delivery can bring a credit booster, which doubles the ad value too.
				int ad = APIManager.Instance.Booster ? 200 : 100;
				Assert.Contains("Reward/BonusBtn/Label: +$" + ad, screen);
				game.Do("tap BonusBtn", "wait 3");
				Assert.Equal(reward + ad, Value(game.Show(), "Reward/Reward"));
				game.Do("tap OkBtn", "wait 1");
				Assert.Equal((500 + reward + ad).ToString(), GameMenuHelper.Instance.Funds.text);
				Assert.Equal(APIManager.Instance.Funds, LocalPlayer.Instance().Funds);
				Assert.Contains("HUD/HospitalBtn/Label: Hospital", game.Show());

				Assert.Equal(1, Data.GetVehicle(0).Patients);
				Assert.Equal(1, LocalPlayer.Instance().Patients);
				Assert.Equal(false, Reported["patient_on_board"]);
				Assert.True(PlayGamesPlatform.Instance.GetAchievement("ACHIEVEMENT_ID_LIFE_SAVER").IsUnlocked);
				Assert.Equal(1, PlayGamesPlatform.Instance.GetAchievement("ACHIEVEMENT_ID_BEGINNER").CurrentSteps);
			}
		}

		[Fact]
		public void TheRewardGrowsWithCategoryAndDistanceAndACreditBoosterDoublesIt()
		{
			using (GameRun game = GameRun.StartDriving(null, g => g.Api("/iap/", "iapid", "com.jallerel.eas.b1")))
			{
				// The head-on collision (category 3), chosen as the GPS hands a choice on.
				PatientObjectData patient = Data.GetPatientObjectDataNum(64);
				((IWGameManager)GameManager.Instance()).OnNavigateToEmergency(patient);
				int km = patient.LastGPSDistance;
				Assert.Contains("HUD/RouteDistance: " + km + "km", game.Show());
				PickUp(game, "2_1/PatientSouth");
				string screen = Deliver(game);
				int reward = Value(screen, "Reward/Reward");
				int bonus = Value(screen, "Reward/Bonus");
				int left = Convert.ToInt32(Reported["time_remaining"]);

				// Twice three quarters of 45..54 a category and 6 a km, and twice the life support left at 0.4 + 0.2 a
				// category a second.
				Assert.InRange(reward - bonus, 2 * ((45 * 3 + 6 * km) * 75 / 100), 2 * ((54 * 3 + 6 * km) * 75 / 100));
				Assert.Equal(0, (reward - bonus) % 2);
				Assert.InRange(bonus, 2 * left - 2, 2 * left + 2);
				Assert.Equal(0, bonus % 2);
				Assert.Contains("Reward/Booster: Credit booster x2", screen);
				Assert.Matches(@"Reward/BoosterReward: \[FFFF00\]credit booster remaining [^!]+!", screen);
				// The $750 accessory comes within reach.
				Assert.Equal(1, Value(screen, "Reward/Unlocks"));

				// The ad pays double too; the next emergency is taken from the screen.
				Assert.Contains("Reward/BonusBtn/Label: +$200", screen);
				game.Do("tap BonusBtn", "wait 3");
				Assert.Equal(reward + 200, Value(game.Show(), "Reward/Reward"));
				string next = Regex.Match(screen, @"Reward/Emergency/Label: [^,]+, (\d+) km").Groups[1].Value;
				game.Do("tap Reward/Emergency", "wait 1");
				Assert.Contains("HUD/RouteDistance: " + next + "km", game.Show());
				Assert.Equal((500 + reward + 200).ToString(), GameMenuHelper.Instance.Funds.text);
				Assert.Equal(APIManager.Instance.Funds, LocalPlayer.Instance().Funds);
			}
		}

		[Fact]
		public void LifeSupportIsExtendedByTheVehiclesEquipmentAndRunsOutOnTheClock()
		{
			using (GameRun game = GameRun.StartDriving(null, g => { LocalPlayer.Instance().AddItem(40); LocalPlayer.Instance().AddItem(41); }))
			{
				// With the defibrillator (+15 %) and the ventilator (+25 %) the ambulance's 110 % of 10 s becomes 150 %.
				PickUp(game, "0_1/PatientNorth");
				Assert.Equal(40 + 15, Data.GetPatientObjectDataNum(146).MaxLifeSupport);
				Later(60);
				game.Do("wait 1.5");
				Assert.Contains("LifeSupportAmount: 0s", game.Show());

				// Delivered all the same, for the pay without the part for the life support left.
				string screen = Deliver(game);
				Assert.Equal(0, Value(screen, "Reward/Bonus"));
				Assert.InRange(Value(screen, "Reward/Reward"), (45 + 6) * 75 / 100, (54 + 6) * 75 / 100);
				Assert.Equal(0, Reported["time_remaining"]);
			}
		}

		// The reward screen's counters reach their ends in their time, down as well as up, and an ad's bonus counts up
		// after a reward of nothing too.
		[Fact]
		public void TheRewardCountersReachTheirEndsAndAnAdBonusFollowsAZeroReward()
		{
			using (GameRun game = GameRun.StartDriving())
			{
				RewardUI reward = GameMenuHelper.Instance.Reward;
				reward.Show(100, true, 0, -40, 0, 0, 0, null, null, null);
				game.Do("wait 3");
				Assert.Contains("Reward/Unlocks: -40", game.Show());
				reward.UpdateAdStatus(true, 100, true);
				game.Do("wait 3");
				Assert.Contains("Reward/Reward: 100", game.Show());
			}
		}

		// An emergency slot of the GPS or the reward screen left empty shows the emergency's dot again once filled.
		[Fact]
		public void AnEmptiedEmergencySlotShowsItsDotAgainWhenFilled()
		{
			using (GameRun game = GameRun.StartDriving())
			{
				SimpleGPSUI gps = GameMenuHelper.Instance.SimpleGPS;
				gps.Show(new[] { Data.GetPatientObjectDataNum(146) }, 0);
				game.Do("wait 1", "tap SimpleGPS/CancelBtn", "wait 1", "tap GPS", "wait 1");
				Assert.All(Array.FindAll(gps.Emergencies, b => b.isEnabled), b => Assert.Equal("Dot", Dot(b)));
				Assert.Equal(4, Array.FindAll(gps.Emergencies, b => b.isEnabled).Length);

				RewardUI reward = GameMenuHelper.Instance.Reward;
				reward.Show(100, true, 50, 0, 0, 0, 0, null, null, null);
				Assert.Equal("Empty", Dot(reward.Emergency));
				reward.Show(100, true, 50, 0, 0, 0, 0, Data.GetPatientObjectDataNum(64), null, null);
				Assert.Equal("Dot", Dot(reward.Emergency));
			}
		}

		private static string Dot(UIButton emergency)
		{
			return ((UISprite)emergency.GetComponent<WidgetHelper>().Widgets[1]).spriteName;
		}

		// Emergencies keep coming: delivery after delivery, each the next emergency from the reward screen, the GPS
		// offers only patients not delivered in the run and out of sight (not in a built cell), and no delivery fails.
		[Fact]
		public void EmergenciesKeepComingDeliveryAfterDelivery()
		{
			using (GameRun game = GameRun.StartDriving())
			{
				var delivered = new List<PatientObjectData>();
				PatientObjectData next = Data.GetPatientObjectDataNum(146);
				for (int i = 0; i < 8; i++)
				{
					PickUp(game, next.Key + "/Patient" + WorldMap.Name((IWDirection)next.AccessFrom));
					Deliver(game);
					delivered.Add(next);
					GameObject screen = Runner.Find("Reward/Emergency");
					Assert.NotNull(screen);
					next = (PatientObjectData)screen.GetComponent<Tag>().ObjectValue;
					game.Do("tap Reward/Emergency", "wait 1", "tap GPS", "wait 1");
					foreach (UIButton offered in Array.FindAll(GameMenuHelper.Instance.SimpleGPS.Emergencies, b => b.isEnabled))
					{
						PatientObjectData p = (PatientObjectData)offered.GetComponent<Tag>().ObjectValue;
						Assert.DoesNotContain(p, delivered);
						Assert.False(IWManager.Instance.IsCellVisible(p.Key), p.Key);
					}
					game.Do("tap SimpleGPS/CancelBtn", "wait 1");
				}
				Assert.DoesNotContain(next, delivered);
			}
		}

		[Fact]
		public void ADeliveredPatientIsNotOfferedAgainForADayKeptInTheSave()
		{
			string folder;
			using (GameRun game = GameRun.StartDriving())
			{
				PickUp(game, "0_1/PatientNorth");
				Deliver(game);
				game.Do("tap OkBtn", "wait 1");
				// The simple emergencies east of column 1 taken for an hour: from the hospital one of the five others
				// left in the two west columns is offered each time, never this one.
				for (int nr = 1; nr < 146; nr++)
				{
					PatientObjectData other = Data.GetPatientObjectDataNum(nr);
					if (other != null && other.Category == 1 && other.X > 1)
					{
						other.ResetTime = SSTools.Seconds() + 3600;
					}
				}
				for (int i = 0; i < 8; i++)
				{
					game.Do("tap GPS", "wait 1");
					Assert.Matches("Emergency0/Label: (Fall from a ladder|Sunstroke|Fall from a bike|Dizzy spell|High fever), ", game.Show());
					Assert.DoesNotContain("Cyclist down", game.Show());
					game.Do("tap SimpleGPS/CancelBtn", "wait 1");
				}
				game.Do("tap HospitalBtn", "wait 5");
				Assert.Contains("--- Menu ---", game.Show());
				folder = game.DataFolder;
			}
			using (GameRun game = GameRun.StartDriving(folder))
			{
				PatientObjectData patient = Data.GetPatientObjectDataNum(146);
				Assert.False(patient.IsAvailable());
				Later(24 * 60 * 60 + 1);
				game.Do("wait 2");
				Assert.True(patient.IsAvailable());
			}
		}
	}
}

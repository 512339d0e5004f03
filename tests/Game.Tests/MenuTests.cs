// Jobs 4 to 25 (the garage menu) through the host's Menu scene and typed commands, and the rules the sheets
// rest on: buying needs the money, a part waits for the part it depends on, options are saved on leaving, an
// unpaid purchase credits nothing. Jobs 21, 23 and 24 are checked up to the world's door.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Drives the garage menu the way a player would. Each test builds a fresh GameRun at the
	/// Welcome sheet, types taps, slides, keys and waits, and reads the result from the screen
	/// text, from console output captured by Printed, or directly from LocalPlayer, APIManager and
	/// the scene's game data. Tests of persistence dispose one run and start another on the same
	/// data folder, so the second run sees only what the first wrote there. A new game starts with
	/// $500, and many price checks count from that.
	/// </summary>
	public class MenuTests
	{
		/// <summary>
		/// Fetched on every use, so after a restart or a new run it gives the current instance
		/// rather than one held from an earlier run.
		/// </summary>
		private static LocalPlayer Local
		{
			get { return LocalPlayer.Instance(); }
		}

		/// <summary>
		/// Looked up by object name on every use, so it follows whatever scene is loaded at the
		/// time.
		/// </summary>
		private static GameDataProperties Data
		{
			get { return GameObject.Find("_GameData_").GetComponent<GameDataProperties>(); }
		}

		// Funds as patients delivered earn them: on the server and in the profile.
		private static void Earn(int funds)
		{
			APIManager.Instance.Funds = funds;
			Local.Funds = funds;
		}

		/// <summary>
		/// Captures the console output of the whole command sequence, so lines printed during the
		/// waits are included too.
		/// </summary>
		private static string Printed(GameRun game, params string[] commands)
		{
			return game.Printed(() => game.Do(commands));
		}

		// A part of the vehicle standing in the garage.
		private static GameObject Garage(string part)
		{
			// Searches by name under the VIM transform of the first GarageSheet found in the
			// scene.
			return SSTools.FindChildTransform(part, UnityEngine.Object.FindObjectsOfType<GarageSheet>()[0].VIM.transform).gameObject;
		}

		[Fact]
		public void Job04DeletingTheSavesAsksThenDeletesBothAndExits()
		{
			using (GameRun game = GameRun.Menu())
			{
				// The delete button is two sheets deep, under Options and then Advanced.
				game.Do("tap OptionsBtn", "wait 2", "tap AdvancedBtn", "wait 3", "tap DeleteCloudBtn");
				Assert.Contains("MessageBox/Text: Delete your local and cloud save game?", game.Show());
				game.Do("tap OkBtn");
				Assert.Contains("Notification: Cloud save deleted successfully!", game.Show());
				// Both the save file in the data folder and the PlayerPrefs key must be gone,
				// matching the prompt's "local and cloud".
				Assert.False(File.Exists(Path.Combine(game.DataFolder, "EAS.save")));
				Assert.False(PlayerPrefs.HasKey("save"));
				// The game exits a few seconds after the notification, which the runner reports as
				// Stopped.
				game.Do("wait 3");
				Assert.True(game.Runner.Stopped);
			}
		}

		[Fact]
		public void Job05TheWelcomeSheetRegistersTheProfileAndShowsTheSession()
		{
			using (GameRun game = GameRun.Menu())
			{
				// These values are already set when GameRun.Menu returns, after its 14 second wait
				// and the closed info box.
				Assert.True(Local.ActiveProfile.Saved);
				Assert.True(Local.Online);
				Assert.Equal(1.195f, Local.FuelPrice);
				Assert.Equal(100, Local.AdValue);
				string screen = game.Show();
				Assert.Contains("WelcomePanel/TMP_Funds: $500", screen);
				Assert.Contains("WelcomePanel/TMP_Patients: 0", screen);
				Assert.Contains("WelcomePanel/TMP_Vehicle: AMBULANCE", screen);
			}
		}

		[Fact]
		public void Job06SheetsChangeBehindTheOverlayAsTheCameraMoves()
		{
			using (GameRun game = GameRun.Menu())
			{
				// The camera position is taken before the move, so the return through Escape can
				// be compared with it exactly.
				Vector3 home = Camera.main.transform.position;
				game.Do("tap GarageBtn");
				// Right after the tap the Welcome sheet is still shown; only after the wait has it
				// been replaced by the Garage sheet.
				Assert.Contains("WelcomePanel/Version", game.Show());
				game.Do("wait 2");
				Assert.DoesNotContain("WelcomePanel", game.Show());
				Assert.Contains("GaragePanel/LCD/VehicleName: Ambulance", game.Show());
				Assert.NotEqual(home, Camera.main.transform.position);
				game.Do("key Escape", "wait 2");
				Assert.Contains("WelcomePanel/Version", game.Show());
				Assert.Equal(home, Camera.main.transform.position);
			}
		}

		[Fact]
		public void Job07TheGarageShowsTheVehicleAndTheWelcomeSheetItsFuel()
		{
			using (GameRun game = GameRun.Menu())
			{
				Assert.Contains("FuelBtn/FuelLevel: 100%", game.Show());
				game.Do("tap GarageBtn", "wait 2");
				string screen = game.Show();
				foreach (string line in new[] { "Funds: $500", "VehicleName: Ambulance", "EnginePower: 235HP", "Torque: 360Nm", "Gears: 5 gears", "Patients: 0 patients", "LifeSupport: +10% Life support", "Mileage: 0 km" })
				{
					// Funds sits directly under GaragePanel while the other lines are on its LCD,
					// so the prefix is chosen per line.
					Assert.Contains("GaragePanel/" + (line.StartsWith("Funds") ? "" : "LCD/") + line, screen);
				}
			}
		}

		[Fact]
		public void Job08ABoughtVehicleIsSelectedWithAFullTank()
		{
			using (GameRun game = GameRun.Menu())
			{
				// 25500 leaves exactly $500 after the $25000 van, which the garage shows on
				// return.
				Earn(25500);
				game.Do("tap GarageBtn", "wait 2", "tap VehiclesBtn", "wait 3", "tap Item1");
				Assert.Contains("VehiclesPanel/Price: $25000", game.Show());
				game.Do("tap BuyBtn", "wait 1");
				Assert.Contains("Notification: You bought 'Rescue Van'", game.Show());
				Assert.Contains("VehiclesPanel/BuyBtn/Label: Owned", game.Show());
				Assert.Equal(1, Local.VehicleID);
				// The bought vehicle's fuel is read from the game data, not from the screen.
				Assert.Equal(80f, Data.GetVehicle(1).Fuel);
				game.Do("tap BackBtn", "wait 3");
				Assert.Contains("GaragePanel/Funds: $500", game.Show());
				Assert.Contains("LCD/VehicleName: Rescue Van", game.Show());
			}
		}

		[Fact]
		public void Job09TheCustomPaintTakesTheSlidersColourWhenBought()
		{
			using (GameRun game = GameRun.Menu())
			{
				game.Do("tap GarageBtn", "wait 2", "tap PaintsBtn", "wait 3", "tap Item0");
				Assert.Contains("Grid/Item0/Label: Custom", game.Show());
				// The sliders tint the custom paint (index 11) before it is bought, and buying
				// keeps that colour as the vehicle's CustomColor; funds go from 500 to 300, so it
				// costs $200.
				game.Do("slide RedSlider 0.2", "slide GreenSlider 0.5", "slide BlueSlider 0.9");
				PaintProperties custom = Data.GetVehicle(0).GetPaint(11);
				Assert.Equal(new Color(0.2f, 0.5f, 0.9f), custom.Mat.color);
				game.Do("tap BuyBtn", "wait 1");
				Assert.Contains("Notification: You bought 'Custom'", game.Show());
				Assert.Contains("PaintsPanel/Funds: $300", game.Show());
				Assert.Equal(new Color(0.2f, 0.5f, 0.9f), Data.GetVehicle(0).CustomColor);
				Assert.Equal(11, Data.GetVehicle(0).ActivePaint);
			}
		}

		[Fact]
		public void Job10BoughtWheelsAreFitted()
		{
			using (GameRun game = GameRun.Menu())
			{
				// The fitted wheel is stored by its id, 20, not by its grid slot; tapping Item0
				// afterwards fits wheel 0 with no purchase.
				game.Do("tap GarageBtn", "wait 2", "tap WheelsBtn", "wait 3", "tap Item1", "tap BuyBtn", "wait 1");
				Assert.Contains("Notification: You bought 'Alloy'", game.Show());
				Assert.Contains("WheelsPanel/BuyBtn/Label: Owned", game.Show());
				Assert.Equal(20, Data.GetVehicle(0).ActiveWheel);
				game.Do("tap Item0");
				Assert.Equal(0, Data.GetVehicle(0).ActiveWheel);
			}
		}

		[Fact]
		public void Job11AnAccessoryOfACategoryIsPreviewedBoughtAndFitted()
		{
			using (GameRun game = GameRun.Menu())
			{
				// Tapping an accessory previews it on the garage vehicle before it is bought.
				game.Do("tap GarageBtn", "wait 2", "tap AccessoriesBtn", "wait 3", "tap BeaconsBtn", "wait 2", "tap Item0");
				Assert.Contains("AccessoryPanel/Grid/Item0/Label: Beacons", game.Show());
				Assert.True(Garage("Beacons").activeSelf);
				game.Do("tap BuyBtn", "wait 1");
				Assert.Contains("Notification: You bought 'Beacons'", game.Show());
				game.Do("tap BackBtn", "wait 2", "tap ExhaustBtn", "wait 2", "tap Item0");
				Assert.Contains("AccessoryPanel/Locked: $500 needed", game.Show());
				game.Do("tap BackBtn", "wait 2");
				// Leaving the sheet drops the unbought exhaust preview but keeps the bought
				// beacons fitted, stored as accessory 60.
				Assert.Equal(60, Data.GetVehicle(0).GetAccessory(AccessoryType.eBeacons));
				Assert.True(Garage("Beacons").activeSelf);
				Assert.False(Garage("Exhaust").activeSelf);
			}
		}

		[Fact]
		public void Job12UpgradesShowWhatTheyChangeAndABoughtOneCounts()
		{
			using (GameRun game = GameRun.Menu())
			{
				game.Do("tap GarageBtn", "wait 2", "tap UpgradesBtn", "wait 2");
				// Each Mod slot's description is shown as it is selected, before anything is
				// bought.
				Assert.Contains("LCD/Description: +48 HP @5500RPM, +8% fuel consumption", game.Show());
				game.Do("tap Mod2");
				Assert.Contains("LCD/Description: 6 gears, 3.7 final drive, 0.7 shift time", game.Show());
				game.Do("tap Mod3");
				Assert.Contains("LCD/Description: +40L", game.Show());
				game.Do("tap Mod1", "tap BuyBtn", "wait 1", "tap BackBtn", "wait 3");
				// Buying Mod1 raises the LCD's power from 235HP to 281HP and its torque from 360Nm
				// to 430Nm.
				Assert.Contains("GaragePanel/LCD/EnginePower: 281HP", game.Show());
				Assert.Contains("GaragePanel/LCD/Torque: 430Nm", game.Show());
			}
		}

		[Fact]
		public void Job13BoughtLifeSupportIsFittedInTheAmbulance()
		{
			using (GameRun game = GameRun.Menu())
			{
				game.Do("tap GarageBtn", "wait 2", "tap LifeSupportBtn", "wait 2");
				Assert.Contains("LCD/Name: Defibrillator", game.Show());
				Assert.Contains("LCD/Description: +15% life support", game.Show());
				// The part stays hidden on the garage vehicle until it is bought.
				Assert.False(Garage("Defibrillator").activeSelf);
				game.Do("tap BuyBtn", "wait 1");
				Assert.Contains("Notification: You bought 'Defibrillator'", game.Show());
				Assert.True(Garage("Defibrillator").activeSelf);
				game.Do("tap BackBtn", "wait 3");
				// The base +10% plus the defibrillator's +15% gives +25%.
				Assert.Contains("LCD/LifeSupport: +25% Life support", game.Show());
			}
		}

		[Fact]
		public void Job14ABoughtDepotUpgradeAppearsInTheDepot()
		{
			using (GameRun game = GameRun.Menu())
			{
				game.Do("tap DepotBtn", "wait 2");
				Assert.Contains("DepotPanel/Price: $150", game.Show());
				// The depot's Coffee sign appears on screen only after the purchase.
				Assert.DoesNotContain("Depot/Coffee/Sign", game.Show());
				game.Do("tap BuyBtn", "wait 1");
				Assert.Contains("Notification: You bought 'Coffee machine'", game.Show());
				Assert.Contains("Depot/Coffee/Sign: Coffee machine", game.Show());
			}
		}

		[Fact]
		public void Job15TheShopListsTheStoresProductsWithTheirPrices()
		{
			using (GameRun game = GameRun.Menu())
			{
				game.Do("tap ShopBtn", "wait 3");
				Assert.Contains("Grid/Item5/Label: com.jallerel.eas.b30", game.Show());
				game.Do("tap Item1");
				Assert.Contains("ShopPanel/Description: com.jallerel.eas.30k", game.Show());
				Assert.Contains("ShopPanel/Price: $0.99", game.Show());
				// Selecting a shop item also creates an object for its product under ShopItems.
				Assert.NotNull(GameObject.Find("ShopItems/com.jallerel.eas.30k"));
				game.Do("tap BackBtn", "wait 3");
				Assert.Contains("WelcomePanel/Version", game.Show());
			}
		}

		[Fact]
		public void Job16AnAdAddsFunds()
		{
			using (GameRun game = GameRun.Menu())
			{
				game.Do("tap AddFundsBtn", "wait 1");
				Assert.Contains("AddFundsUI/FreeFundsBtn/Label: Get Free $100!", game.Show());
				Assert.Contains("AddFundsUI/com.jallerel.eas.30k/Label: Buy com.jallerel.eas.30k ($0.99)", game.Show());
				// The free offer adds $100 to the starting $500 and closes the funds window.
				game.Do("tap FreeFundsBtn", "wait 1");
				Assert.Contains("Notification: 100 added!", game.Show());
				Assert.Contains("WelcomePanel/Funds: $600", game.Show());
				Assert.DoesNotContain("AddFundsUI", game.Show());
			}
		}

		[Fact]
		public void Job17AnAcceptedOfferPaysAfterTheAd()
		{
			using (GameRun game = GameRun.Menu())
			{
				// The offer button appears only after some time in the menu, hence the 10 second
				// wait.
				game.Do("wait 10", "tap FundsOfferBtn", "wait 1");
				Assert.Contains("OfferUI/Description: Watch video and get [FFFF00]$100[-] in game funds!", game.Show());
				game.Do("tap OfferUI/OkBtn", "wait 1");
				Assert.Contains("WelcomePanel/Funds: $600", game.Show());
				Assert.DoesNotContain("FundsOfferBtn", game.Show());
			}
			// An offer left alone goes away, and a later one comes.
			using (GameRun game = GameRun.Menu())
			{
				// The seconds counter is shared by all three phases, so 200 seconds caps the whole
				// wait; each phase waits until the button's presence matches shown, giving
				// present, gone, then present again.
				int seconds = 0;
				foreach (bool shown in new[] { true, false, true })
				{
					for (; seconds < 200 && game.Show().Contains("OfferBtn") != shown; seconds++)
					{
						game.Do("wait 1");
					}
				}
				Assert.Contains("OfferBtn", game.Show());
			}
		}

		[Fact]
		public void Job18FuelIsBoughtWithMoneyOrForAnAd()
		{
			using (GameRun game = GameRun.Menu())
			{
				Data.GetVehicle(0).Fuel = 30f;
				// Sliding FuelTank to 1 fills the tank: 30 litres bring it from 30 to 60, shown as
				// 100%, for $35 (funds 500 to 465).
				game.Do("tap FuelBtn", "wait 1", "slide FuelTank 1");
				Assert.Contains("BuyFuelUI/Liters: 30", game.Show());
				Assert.Contains("BuyFuelUI/Price: $35", game.Show());
				game.Do("tap PayBtn", "wait 1");
				Assert.Contains("Notification: Fuel added!", game.Show());
				Assert.Contains("FuelBtn/FuelLevel: 100%", game.Show());
				Assert.Contains("WelcomePanel/Funds: $465", game.Show());
				Data.GetVehicle(0).Fuel = 45f;
				// After the first tap the sheet shows the 15 litres the ad would add; the second
				// tap adds them, reaching 60 without touching funds.
				game.Do("tap FuelBtn", "wait 1", "tap AdFuelBtn");
				Assert.Contains("AdFuelBtn/Label: Watch Ad & Add Fuel", game.Show());
				Assert.Contains("BuyFuelUI/Liters: 15", game.Show());
				game.Do("tap AdFuelBtn", "wait 1");
				Assert.Equal(60f, Data.GetVehicle(0).Fuel);
				Assert.Contains("WelcomePanel/Funds: $465", game.Show());
			}
		}

		[Fact]
		public void Job19OptionsTakeEffectAtOnce()
		{
			using (GameRun game = GameRun.Menu())
			{
				// The depot's volume is read before SoundFx is slid to 0.
				AudioSource depot = GameObject.Find("Depot").GetComponent<AudioSource>();
				Assert.True(depot.volume > 0.05f);
				game.Do("tap OptionsBtn", "wait 2", "slide Music 0.3", "slide SoundFx 0");
				Assert.Equal(0.3f, GameObject.Find("_GameManager_").GetComponent<AudioSource>().volume, 3);
				game.Do("tap Wheel", "tap QualityLow", "tap Manual");
				Assert.Contains("Notification: Steering wheel", game.Show());
				// Input mode and gearbox are compared as numbers: 2 is what the Wheel and Manual
				// toggles set.
				Assert.Equal(2, (int)Local.InputMode);
				Assert.Equal(Quality.eLow, Local.GameQuality);
				Assert.Equal(2, (int)Local.Gearbox);
				// The depot volume is checked only after the 16 second wait, so it is expected to
				// fall over time rather than at once.
				game.Do("wait 16", "tap TrafficOff");
				Assert.True(depot.volume < 0.001f);
				Assert.Contains("Notification: Traffic 'Off'", game.Show());
				Assert.False(Local.Traffic);
			}
		}

		[Fact]
		public void Job20AdvancedOptionsCycleAndAreSaved()
		{
			string folder;
			using (GameRun game = GameRun.Menu())
			{
				game.Do("tap OptionsBtn", "wait 2", "tap AdvancedBtn", "wait 3");
				Assert.Contains("AdvOptionsPanel/SensitivityLbl: 100", game.Show());
				// The label maps slider 0.75 to 150, and the second run reads the saved
				// sensitivity as 1.5.
				game.Do("slide Sensitivity 0.75", "tap DayNightBtn");
				Assert.Contains("AdvOptionsPanel/SensitivityLbl: 150", game.Show());
				Assert.Contains("Notification: Always day", game.Show());
				// ShadowsBtn is tapped twice to step through two modes; the second run then loads
				// day/night 1, rain 1, shadows 2 and mirrors 1.
				game.Do("tap RainBtn", "tap ShadowsBtn", "tap ShadowsBtn", "tap MirrorsBtn", "wait 1");
				Assert.Contains("Notification: Force Mirrors On", game.Show());
				game.Do("tap BackBtn", "wait 3");
				Assert.Equal(LightShadows.None, GameObject.Find("Sun").GetComponent<Light>().shadows);
				folder = game.DataFolder;
			}
			// This run reopens the first run's folder, so these values come from what leaving the
			// sheet saved.
			using (GameRun game = GameRun.Menu(folder))
			{
				Assert.Equal(1.5f, Local.SSensitivity);
				Assert.Equal(new[] { 1, 1, 2, 1 }, new[] { Local.DayNightType, Local.RainMode, Local.ShadowMode, Local.MirrorMode });
			}
		}

		[Fact]
		public void Job21TheFirstGameAsksForTheControlsThenLoadsTheWorld()
		{
			using (GameRun game = GameRun.Menu())
			{
				// On a first game StartBtn shows the Controls sheet, with Tilt and Automatic as
				// the defaults.
				game.Do("tap StartBtn", "wait 2");
				Assert.Contains("ControlsPanel/SteeringLbl: Tilt", game.Show());
				Assert.Contains("ControlsPanel/GearboxLbl: Automatic", game.Show());
				game.Do("tap Buttons", "tap Shifter");
				Assert.Contains("ControlsPanel/SteeringLbl: Buttons", game.Show());
				Assert.Contains("ControlsPanel/GearboxLbl: Manual with shifter", game.Show());
				game.Do("tap PlayBtn", "wait 2");
				Assert.Contains("--- LevelLoader ---", game.Show());
				Assert.Equal("IW_World", Globals.NextLevelName);
				// The choices are stored in the profile as input mode 1 and gearbox 3 before
				// IW_World loads.
				Assert.Equal(new[] { 1, 3 }, new[] { (int)Local.InputMode, (int)Local.Gearbox });
			}
		}

		[Fact]
		public void Job22TheRatePromptComesAfterFivePatientsAndIsAnsweredOnce()
		{
			// later is filled below with a copy of the same save, so two runs start from the same
			// five-job state and answer the prompt differently.
			string rate, later = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			using (GameRun game = GameRun.Menu())
			{
				Assert.DoesNotContain("RateUI", game.Show());
				// Five jobs on the server, saved into the profile, make the next launch show the
				// rate prompt.
				APIManager.Instance.Jobs = 5;
				Local.Save(Data);
				rate = game.DataFolder;
			}
			Directory.CreateDirectory(later);
			foreach (string f in Directory.GetFiles(rate))
			{
				File.Copy(f, Path.Combine(later, Path.GetFileName(f)));
			}
			using (GameRun game = GameRun.Menu(rate))
			{
				Assert.Contains("RateUI/Description: Like the game? Please rate us and get $500 in game funds!", game.Show());
				// Rating opens the store page and adds $500 to the starting $500.
				Assert.Contains("OpenURL: market://details?id=com.jallerel.eas", Printed(game, "tap RateBtn", "wait 1"));
				Assert.Contains("WelcomePanel/Funds: $1000", game.Show());
				Assert.True(Local.Rated);
			}
			using (GameRun game = GameRun.Menu(later))
			{
				game.Do("tap LaterBtn", "wait 1");
				Assert.Contains("WelcomePanel/Funds: $500", game.Show());
			}
			// A new run on the same folder shows no prompt, so answering Later is remembered as
			// well.
			using (GameRun game = GameRun.Menu(later))
			{
				Assert.DoesNotContain("RateUI", game.Show());
			}
		}

		[Fact]
		public void Job23TheStatsOfADriveAreSentOnReturnToTheMenu()
		{
			string folder;
			using (GameRun game = GameRun.Menu())
			{
				// A drive's stats are queued in the profile, and reloading the Menu scene sends
				// them and empties the queue.
				Stats drive = Local.ActiveProfile.AddStats();
				drive.VehicleId = 0;
				drive.Distance = 4200;
				drive.Fuel = 1.5f;
				SceneManager.LoadScene("Menu");
				game.Do("wait 3");
				Assert.Null(Local.ActiveProfile.GetNextStats());
				Assert.Equal(4200, Local.TotalMileage);
				LocalVehicle record = (LocalVehicle)APIManager.Instance.Vehicles[0];
				Assert.Equal(4200, record._distance);
				Assert.Equal(1.5f, record._fuel);
				// Stats kept in the save over a restart: whole litres are sent as they are.
				drive = Local.ActiveProfile.AddStats();
				drive.VehicleId = 0;
				drive.Fuel = 2f;
				Local.Save(Data);
				folder = game.DataFolder;
			}
			// Built by hand rather than with GameRun.Menu, keeping only its start and 14 second
			// wait.
			using (GameRun game = new GameRun(folder))
			{
				game.Runner.Start();
				game.Do("wait 14");
				SceneManager.LoadScene("Menu");
				game.Do("wait 3");
				Assert.Null(Local.ActiveProfile.GetNextStats());
				// The server record adds the saved drive's 2 litres to the first drive's 1.5,
				// giving 3.5.
				Assert.Equal(3.5f, ((LocalVehicle)APIManager.Instance.Vehicles[0])._fuel);
			}
		}

		[Fact]
		public void Job24StartDrivingLoadsTheWorldAndExitQuits()
		{
			using (GameRun game = GameRun.Menu())
			{
				// With patients already delivered, StartBtn goes straight to the LevelLoader,
				// without the Controls sheet a first game shows.
				Local.Patients = 3;
				game.Do("tap StartBtn", "wait 2");
				Assert.Contains("--- LevelLoader ---", game.Show());
				game.Do("wait 10");
				Assert.Contains("--- IW_World ---", game.Show());
			}
			using (GameRun game = GameRun.Menu())
			{
				// Quitting is seen only as printed output; the runner then reports Stopped.
				Assert.Contains("Application.Quit", Printed(game, "tap ExitBtn", "wait 2"));
				Assert.True(game.Runner.Stopped);
			}
		}

		[Fact]
		public void Job25LinksOpenThePageAndTheAchievements()
		{
			using (GameRun game = GameRun.Menu())
			{
				// Both buttons are checked by the console lines they print rather than by screen
				// text.
				Assert.Contains("OpenURL: http://fb.me/AmbulanceSim", Printed(game, "tap FacebookBtn"));
				Assert.Contains("ShowAchievementsUI", Printed(game, "tap AchievementsBtn"));
			}
		}

		[Fact]
		public void BuyingIsRefusedForTooLittleMoney()
		{
			using (GameRun game = GameRun.Menu())
			{
				game.Do("tap GarageBtn", "wait 2", "tap VehiclesBtn", "wait 3", "tap Item1");
				// With $500 the $25000 van shows $24500 still needed.
				Assert.Contains("VehiclesPanel/Locked: $24500 needed", game.Show());
				game.Do("tap BuyBtn", "wait 1", "tap BackBtn", "wait 3", "tap PaintsBtn", "wait 3", "tap Item2");
				Assert.False(Data.GetVehicle(1).Owned);
				Assert.Contains("PaintsPanel/Locked: $1500 needed", game.Show());
				game.Do("tap BuyBtn", "wait 1");
				// Refused buys leave vehicle 1 unowned, item 10 absent and funds at 500.
				Assert.False(Local.IsItem(10));
				Assert.Contains("PaintsPanel/Funds: $500", game.Show());
			}
		}

		[Fact]
		public void APartIsLockedUntilThePartItDependsOnIsOwned()
		{
			using (GameRun game = GameRun.Menu())
			{
				// Mod2 (upgrade 31) requires Turbo; its icon is a padlock, and a buy tap while it
				// is locked changes nothing.
				game.Do("tap GarageBtn", "wait 2", "tap UpgradesBtn", "wait 2", "tap Mod2");
				Assert.Contains("UpgradesPanel/Locked: Requires 'Turbo'", game.Show());
				Assert.Equal("Padlock", GameObject.Find("Mod2/Icon").GetComponent<UISprite>().spriteName);
				game.Do("tap BuyBtn", "wait 1");
				Assert.False(Data.GetVehicle(0).GetUpgrade(31).Owned);
				game.Do("tap Mod1", "tap BuyBtn", "wait 1", "tap Mod2");
				Assert.DoesNotContain("Locked", game.Show());
				// Once Mod1 is bought the lock message is gone and the icon changes to the gearbox
				// sprite.
				Assert.Equal("Upgrade_Gearbox", GameObject.Find("Mod2/Icon").GetComponent<UISprite>().spriteName);
				game.Do("tap BuyBtn", "wait 1");
				Assert.True(Data.GetVehicle(0).GetUpgrade(31).Owned);
			}
		}

		[Fact]
		public void OptionsAreSavedOnLeavingTheSheet()
		{
			string left, stayed;
			using (GameRun game = GameRun.Menu())
			{
				// Two runs make the same changes, but only the first taps Back, so only its folder
				// keeps them when reopened.
				game.Do("tap OptionsBtn", "wait 2", "tap Sliders", "tap TrafficOff", "tap BackBtn", "wait 2");
				left = game.DataFolder;
			}
			using (GameRun game = GameRun.Menu())
			{
				game.Do("tap OptionsBtn", "wait 2", "tap Sliders", "tap TrafficOff");
				stayed = game.DataFolder;
			}
			using (GameRun game = GameRun.Menu(left))
			{
				Assert.Equal(3, (int)Local.InputMode);
				Assert.False(Local.Traffic);
			}
			using (GameRun game = GameRun.Menu(stayed))
			{
				// Tilt and traffic on are the defaults, so the second run's unsaved changes were
				// lost.
				Assert.Equal(InputMode.eTilt, Local.InputMode);
				Assert.True(Local.Traffic);
			}
		}

		[Fact]
		public void AnUnpaidPurchaseCreditsNothing()
		{
			using (GameRun game = GameRun.Menu())
			{
				// Store purchases are started from the funds window, the shop and an upgrade's
				// store button, and none completes; the shop only says to wait.
				game.Do("tap AddFundsBtn", "wait 1", "tap com.jallerel.eas.100k", "wait 1", "tap ShopBtn", "wait 3", "tap Item1", "tap BuyBtn", "wait 1");
				Assert.Contains("Notification: Please wait...", game.Show());
				game.Do("tap BackBtn", "wait 3", "tap GarageBtn", "wait 2", "tap UpgradesBtn", "wait 2", "tap Mod3");
				Assert.Contains("UpgradesPanel/Locked: com.jallerel.eas.b7", game.Show());
				game.Do("tap BuyIAPBtn", "wait 1");
				// No pending purchase, no upgrade 32 and funds still at 500 together show nothing
				// was credited.
				Assert.Null(Local.GetPurchase());
				Assert.False(Data.GetVehicle(0).GetUpgrade(32).Owned);
				Assert.Equal(500, APIManager.Instance.Funds);
				Assert.Contains("UpgradesPanel/Funds: $500", game.Show());
			}
		}
	}
}

// Jobs 26 (enter the world), 29 (GPS), 36 (depot), 37 (leave and pause, with job 23's stats on the way back) and
// 39 (day, night and weather) through the host's scenes, from Start driving in the menu; and the rules they rest
// on: routes over the cell grid and their length in km, the first-run emergency, the saved cell read back.
using System.Text.RegularExpressions;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class WorldTests
	{
		private static string Cell
		{
			get { return IWPlayer.Instance.Cell.GetKey(); }
		}

		// A part of a world cell or of the vehicle (a path of child names), shown or not.
		private static GameObject Part(string cell, string path)
		{
			Transform t = cell == null ? IWPlayer.Instance.Transf : IWManager.Instance.Cells[cell].cell.transform;
			foreach (string name in path.Split('/'))
			{
				t = SSTools.FindChildTransform(name, t, false);
			}
			return t.gameObject;
		}

		private static bool Shown(string cell, string path)
		{
			return Part(cell, path).activeInHierarchy;
		}

		private static int Km(IWManager.IWRouteData route)
		{
			return route.path == null ? -1 : route.path.Count - 1;
		}

		[Fact]
		public void Job26StartDrivingParksTheVehicleInTheDepotAndRoutesPatient146()
		{
			var game = new GameRun();
			using (game)
			{
				game.Runner.Start();
				game.Do("wait 14", "tap MessageBox/OkBtn", "tap StartBtn", "wait 2", "tap PlayBtn");
				string preparing = null;
				for (int i = 0; i < 600 && preparing == null; i++)
				{
					game.Runner.Frame();
					preparing = Regex.Match(game.Show(), @"Overlay/Text: Preparing\.\.\.\d+%").Value;
					preparing = preparing.Length > 0 ? preparing : null;
				}
				Assert.NotNull(preparing);
				game.Do("wait 3");
				string screen = game.Show();
				Assert.Equal("0_2", Cell);
				Assert.Contains("HUD/DepotBtn/Label: Depot", screen);
				Assert.Contains("HUD/RouteDistance: 1km", screen);
				Assert.Matches(@"LifeSupportAmount: (40|39)s", screen);   // counted in real seconds
				Assert.True(Shown("0_2", "ExitToSouth"));
				game.Do("goto 0_1/PatientNorth", "wait 2");
				Assert.Contains("HUD/PatientBtn/Label: Patient", game.Show());
				Assert.Equal(146, IWPatient.current.Number);
			}
		}

		// Under 20 frames a second for over three seconds, the world drops to low quality and its traffic.
		[Fact]
		public void SlowFramesSwitchTheWorldToLowQuality()
		{
			using (GameRun.StartDriving())
			{
				for (int i = 0; i < 50; i++)
				{
					EngineLoop.Frame(0.1f);
				}
				Assert.Equal(Quality.eLow, LocalPlayer.Instance().GameQuality);
				Assert.True(TrafficSystem.Instance() == null);
			}
		}

		[Fact]
		public void RoutesRunThroughTheRoadsOfTheGridOneKilometreACell()
		{
			using (GameRun.StartDriving())
			{
				IWManager iw = IWManager.Instance;
				Assert.Equal(2, Km(iw.FindRouteToCell(2, 2, IWDirection.IWWest, null, IWDestinationType.IWDestination1, false)));
				// Entered from the east, the way goes round by the hospital.
				Assert.Equal(6, Km(iw.FindRouteToCell(2, 2, IWDirection.IWEast, null, IWDestinationType.IWDestination1, false)));
				// The depot has no road north: 0_3 is not entered from the south.
				Assert.Null(iw.FindRouteToCell(0, 3, IWDirection.IWSouth, null, IWDestinationType.IWDestination1, false).path);
				IWManager.IWRouteData[] fuel = iw.FindDestinationRoute(IWPlayer.Instance.Cell, null, IWDestinationType.IWDestination4, 1, null, null);
				Assert.Equal(2, Km(fuel[0]));
				Assert.Equal("FuelStation", fuel[0].destination.Asset.name);
			}
		}

		[Fact]
		public void Job29TheGpsListsEmergenciesAndNavigatesToFuelAndHospital()
		{
			using (GameRun game = GameRun.StartDriving())
			{
				game.Do("goto 0_1", "wait 2", "tap GPS", "wait 1");
				Match listed = Regex.Match(game.Show(), @"SimpleGPS/Emergency0/Label: [^,]+, (\d+) km");
				Assert.True(listed.Success);
				game.Do("tap Emergency0", "wait 1");
				Assert.Contains("HUD/RouteDistance: " + listed.Groups[1].Value + "km", game.Show());

				game.Do("tap GPS", "wait 1", "tap NavFuel", "wait 1");
				Assert.Contains("HUD/RouteDistance: 1km", game.Show());
				Assert.True(Shown("0_1", "Arrow"));
				game.Do("goto FuelStation", "wait 2");
				Assert.DoesNotContain("RouteDistance", game.Show());
				Assert.True(Shown("1_1", "EnterLeftArrow"));
				Assert.Contains("HUD/FuelBtn/Label: Fuel", game.Show());

				game.Do("goto 2_1", "wait 2", "tap GPS", "wait 1", "tap NavDepot", "wait 1");
				Assert.Contains("HUD/RouteDistance: 2km", game.Show());
				Assert.Equal("Hospital", IWManager.Instance.RouteTarget.destination.Asset.name);
			}
		}

		// In the hospital's cell the GPS lights the way out (ExitToSouth); its piece shows only while it points the
		// player's way, also in a cell with one of its arrows unassigned.
		[Fact]
		public void AHospitalArrowTurnsWithThePlayerWithAnArrowUnassigned()
		{
			using (GameRun game = GameRun.StartDriving())
			{
				((IWHospitalCell)IWManager.Instance.Cells["3_2"].cell).EnterFromNorth = null;
				game.Do("goto 3_2", "wait 2", "tap GPS", "wait 1", "tap NavFuel", "wait 1");
				Assert.True(Shown("3_2", "ExitToSouth"));
				Transform piece = Part("3_2", "ExitToSouth/Piece").transform;
				Transform vehicle = IWPlayer.Instance.Transf;
				foreach (bool along in new[] { false, true })
				{
					vehicle.rotation = Quaternion.LookRotation(along ? piece.forward : -piece.forward);
					game.Runner.Frame();
					Assert.Equal(along, piece.gameObject.activeSelf);
				}
			}
		}

		[Fact]
		public void Job36TheDepotShowsItsUpgradesAndItsButtonReturnsToTheMenu()
		{
			using (GameRun game = GameRun.StartDriving(null, g => LocalPlayer.Instance().AddItem(50)))
			{
				Assert.True(Shown("0_2", "Depot/Interior/Coffee"));
				Assert.False(Shown("0_2", "Depot/Interior/Workshop"));
				Assert.Equal(0.5f, IWClimate.Instance.TimeOfDay);
				game.Do("goto 0_1", "wait 2");
				Assert.False(Shown("0_2", "Depot/Interior"));
				Assert.DoesNotContain("DepotBtn", game.Show());
				game.Do("goto Depot", "wait 2", "tap DepotBtn", "wait 4");
				Assert.Contains("--- Menu ---", game.Show());
				Assert.True(GameObject.Find("_GameData_").GetComponent<GameDataProperties>().GetVehicle(0).InDepot);
			}
		}

		[Fact]
		public void Job37LeavingOrPausingSavesTheCellAndTheDriveReachesTheStats()
		{
			string folder;
			using (GameRun game = GameRun.StartDriving())
			{
				game.Do("goto 1_2", "wait 1", "press Accel on", "wait 3", "press Accel off", "wait 1");
				game.Do("pause on");
				Assert.Contains("HUD/QuitConfirm/Text: Leave the emergency service?", game.Show());
				Assert.StartsWith("1_2", GameObject.Find("_GameData_").GetComponent<GameDataProperties>().GetVehicle(0).SpawnCell);
				game.Do("tap QuitYes", "wait 5");
				Assert.Contains("--- Menu ---", game.Show());
				LocalVehicle record = (LocalVehicle)APIManager.Instance.Vehicles[0];
				Assert.True(record._distance > 0 && record._fuel > 0);
				Assert.Equal(record._distance, LocalPlayer.Instance().TotalMileage);
				folder = game.DataFolder;
			}
			// The next drive starts in the saved cell, with a random emergency routed from there.
			using (GameRun game = GameRun.StartDriving(folder))
			{
				Assert.Equal("1_2", Cell);
				Assert.Matches(@"HUD/RouteDistance: \d+km", game.Show());
			}
		}

		[Fact]
		public void Job39TheDayTurnsToNightStreetLightsComeOnAndRainBringsTheWipers()
		{
			using (GameRun game = GameRun.StartDriving())
			{
				// Out of the depot, whose inside keeps the clock at noon.
				game.Do("goto 0_1", "wait 2");
				IWClimate.Instance.SetTime(0.745f);
				Assert.False(IWClimate.Instance.Night);
				game.Do("wait 7");
				Assert.True(IWClimate.Instance.Night);
				// Street lights take the time of day as they come into view: those seen by day stay off.
				Assert.False(Part("0_1", "StreetLight1/Lamp").GetComponent<Light>().enabled);
				game.Do("goto 2_0", "wait 2");
				Assert.True(Part("2_0", "StreetLight1/Lamp").GetComponent<Light>().enabled);

				IWClimate.Instance.SwitchRain();
				Assert.True(Shown(null, "Rain/OutsideRain"));
				game.Do("tap Wipers");
				Assert.Equal(SSTools.darkgreen, Runner.Find("HUD/Wipers").GetComponent<UIButton>().defaultColor);
			}
		}
	}
}

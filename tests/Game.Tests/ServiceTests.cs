// Jobs 32 (refuel), 33 (car wash), 34 (toll gate and ferry) and 35 (roadside help) through the world's places, reached
// with `goto`; and the rules they rest on: fuel is sold by the litre at whole dollars and refused without the money,
// the toll is the gate's share of the ad value rounded as its label shows it, and help puts back on the road only a
// vehicle that still had fuel.
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class ServiceTests
	{
		// Start driving from the menu of a new game, without traffic (whose cars open the barriers), until the
		// vehicle is in its cell.
		private static GameRun World()
		{
			return GameRun.StartDriving(null, g => LocalPlayer.Instance().Traffic = false);
		}

		private static VehicleInputManager Vehicle
		{
			get { return IWPlayer.Instance.GetComponent<VehicleInputManager>(); }
		}

		private static VehicleProperties Record
		{
			get { return GameObject.Find("_GameData_").GetComponent<GameDataProperties>().GetVehicle(0); }
		}

		// The funds label as the game last wrote it (its panel takes turns with the life-support panel).
		private static string Funds
		{
			get { return GameMenuHelper.Instance.Funds.text; }
		}

		private static IWTollGate Gate(string name)
		{
			return Runner.Find(name).GetComponent<IWTollGate>();
		}

		private static bool Open(IWTollGate gate)
		{
			return !gate.GateCollider.enabled && Mathf.Abs(gate.Gate.localEulerAngles.z - 80f) < 0.1f;
		}

		[Fact]
		public void Job32TheFuelStationFillsTheTankForMoneyOrForAnAd()
		{
			using (GameRun game = World())
			{
				game.Do("goto FuelStation", "wait 1");
				Assert.Contains("HUD/FuelBtn/Label: Fuel", game.Show());
				game.Do("press Accel on", "wait 1.5", "tap FuelBtn", "press Accel off", "wait 3");
				Assert.Contains("Notification: You have to Stop!", game.Show());

				game.Do("goto FuelStation", "wait 1");
				Vehicle.FuelTank.currentFuel = 30f;
				game.Do("tap FuelBtn", "wait 1", "slide FuelTank 1");
				Assert.Contains("BuyFuelUI/Liters: 30", game.Show());
				Assert.Matches(@"BuyFuelUI/Price: \$35[.,]85", game.Show());
				game.Do("tap PayBtn", "wait 1");
				Assert.Contains("Notification: Fuel added!", game.Show());
				Assert.Equal(60f, Vehicle.FuelTank.currentFuel, 3);
				Assert.Equal("465", Funds);

				Vehicle.FuelTank.currentFuel = 45f;
				game.Do("tap FuelBtn", "wait 1", "tap AdFuelBtn");
				Assert.Contains("BuyFuelUI/Liters: 15", game.Show());
				game.Do("tap AdFuelBtn", "wait 1");
				Assert.Equal(60f, Vehicle.FuelTank.currentFuel, 3);
				Assert.Equal(465, LocalPlayer.Instance().Funds);
			}
		}

		// The server charges the litres at the fuel price in whole dollars, sells nothing under a dollar, and refuses a
		// purchase the funds do not cover: the tank keeps its fuel and the player is told.
		[Fact]
		public void FuelIsChargedInWholeDollarsAndRefusedWithoutTheMoney()
		{
			using (GameRun game = World())
			{
				Assert.Equal(465L, game.Api("/buyfuel/", "funds", true, "amount", 30000).Dict["funds"]);
				Assert.Equal("errAmount", game.Api("/buyfuel/", "funds", true, "amount", 800).Error);

				APIManager.Instance.Funds = 20;
				game.Do("goto FuelStation", "wait 1");
				Vehicle.FuelTank.currentFuel = 30f;
				game.Do("tap FuelBtn", "wait 1", "slide FuelTank 1", "tap PayBtn", "wait 1");
				Assert.Contains("Notification: Not enough money!", game.Show());
				Assert.Equal(30f, Vehicle.FuelTank.currentFuel);
				Assert.Equal(20, APIManager.Instance.Funds);
			}
		}

		[Fact]
		public void Job33TheCarWashCleansTheVehicleForMoneyOrForAnAd()
		{
			using (GameRun game = World())
			{
				game.Do("goto CarWash", "wait 0.7");
				Assert.Contains("HUD/CarwashBtn/Label: Car wash", game.Show());
				Assert.Contains("HUD/FundsPanel/Funds: 500", game.Show());

				Vehicle.Dirt = 0.2f;
				game.Do("tap CarwashBtn", "wait 1");
				Assert.Contains("Carwash/PayBtn/Label: Pay $100", game.Show());
				Assert.Contains("Carwash/AdBtn/Label: Free Wash!", game.Show());
				game.Do("tap PayBtn", "wait 2");
				Assert.Contains("Notification: Your vehicle is clean!", game.Show());
				Assert.Equal(1f, Vehicle.Dirt);
				Assert.Equal(1f, Record.Dirt);
				Assert.Equal("400", Funds);

				Vehicle.Dirt = 0.2f;
				game.Do("goto 3_0", "wait 1", "goto CarWash", "wait 1", "tap CarwashBtn", "wait 1", "tap AdBtn", "wait 2");
				Assert.Equal(1f, Vehicle.Dirt);
				Assert.Equal(400, LocalPlayer.Instance().Funds);
				Assert.Equal(400, APIManager.Instance.Funds);
			}
		}

		[Fact]
		public void Job34TheFerryOpensForItsTicketAndTheTollGateForAnAd()
		{
			using (GameRun game = World())
			{
				game.Do("goto Ferry", "wait 1");
				Assert.Contains("HUD/TollBtn/Label: Toll", game.Show());
				game.Do("tap TollBtn", "wait 1");
				string screen = game.Show();
				Assert.Contains("Toll/Description: To continue on ferry you have to pay ticket fee!", screen);
				Assert.Contains("Toll/PayBtn/Label: Pay $60", screen);
				Assert.Contains("Toll/AdBtn/Label: Free ticket!", screen);
				game.Do("tap PayBtn", "wait 2");
				Assert.DoesNotContain("TollBtn", game.Show());
				Assert.True(Open(Gate("Ferry")));
				Assert.True(Record.Ticket);
				Assert.Equal("440", Funds);

				Record.Ticket = false;
				game.Do("goto TollGate", "wait 1", "tap TollBtn", "wait 1");
				Assert.Contains("Toll/Description: To continue on highway you have to pay toll fee!", game.Show());
				Assert.Contains("Toll/PayBtn/Label: Pay $40", game.Show());
				game.Do("tap AdBtn", "wait 2");
				Assert.True(Open(Gate("TollGate")));
				Assert.False(Record.Ticket);
				Assert.Equal(440, LocalPlayer.Instance().Funds);
				Assert.Equal(440, APIManager.Instance.Funds);
			}
		}

		// The toll is the gate's share of the ad value, rounded to whole dollars (halves to even) on the label and in
		// the charge alike. A free gate, and a SimpleTraffic car (the host's second kind), opens the barrier at once (the
		// car again when the gate is switched off and on with the car in it); the car closes it on leaving.
		[Fact]
		public void TheTollIsTheRoundedShareOfTheAdValueAndFreeGatesAndTrafficOpenAtOnce()
		{
			using (GameRun game = World())
			{
				LocalPlayer.Instance().AdValue = 20;
				game.Do("goto 1_0", "wait 1");
				Gate("TollGate").PriceInAdValue = 0.125f;
				game.Do("goto TollGate", "wait 1", "tap TollBtn", "wait 1");
				Assert.Contains("Toll/PayBtn/Label: Pay $2", game.Show());
				game.Do("tap PayBtn", "wait 2");
				Assert.Equal(498, APIManager.Instance.Funds);

				game.Do("goto 3_0", "wait 1.5");
				IWTollGate ferry = Gate("Ferry");
				GameObject car = Object.Instantiate(WorldTraffic.Cars()[1]);
				car.transform.position = ferry.transform.position + Vector3.up;
				game.Do("wait 2");
				Assert.True(Open(ferry));
				ferry.gameObject.SetActive(false);
				game.Do("wait 0.5");
				ferry.gameObject.SetActive(true);
				game.Do("wait 2");
				Assert.True(Open(ferry));
				car.transform.position += new Vector3(0f, 0f, 30f);
				game.Do("wait 2");
				Assert.True(ferry.GateCollider.enabled);
				Assert.Equal(0f, ferry.Gate.localEulerAngles.z, 1);

				ferry.PriceInAdValue = 0f;
				game.Do("goto Ferry", "wait 2");
				Assert.True(Open(ferry));
				Assert.DoesNotContain("TollBtn", game.Show());
			}
		}

		// Help adds 20 litres; a vehicle that still had fuel (help called from the quit dialog) is put back on its
		// cell's entry road, while one whose empty tank brought the no-fuel message stays where it stopped.
		[Fact]
		public void Job35HelpAddsFuelAndPutsAVehicleThatStillHadFuelBackOnTheRoad()
		{
			using (GameRun game = World())
			{
				game.Do("goto 0_0", "wait 1");
				Vehicle.FuelTank.currentFuel = 30f;
				game.Do("tap ExitButton", "tap HelpButton", "wait 1");
				Assert.Contains("Help/PayBtn/Label: Pay $100", game.Show());
				Assert.Contains("Help/AdBtn/Label: Free Help!", game.Show());
				game.Do("tap PayBtn", "wait 2");
				Assert.Equal(50f, Vehicle.FuelTank.currentFuel, 3);
				Assert.Equal("400", Funds);
				Assert.Equal(1f, Time.timeScale);
				Transform v = IWPlayer.Instance.Transf;
				Assert.Contains(IWPlayer.Instance.Cell.Entries, e => (Flat(e.waypoint.Transf.position) - Flat(v.position)).magnitude < 0.1f && e.waypoint.Transf.rotation == v.rotation);

				game.Do("goto 0_0", "wait 1");
				Vehicle.FuelTank.currentFuel = 0f;
				Vector3 stopped = v.position;
				game.Do("wait 1");
				Assert.Contains("MessageBox/Text: You have no fuel, call for help!", game.Show());
				game.Do("tap MessageBox/OkBtn", "wait 1", "tap AdBtn", "wait 2");
				Assert.Equal(20f, Vehicle.FuelTank.currentFuel, 3);
				Assert.Equal(Flat(stopped), Flat(v.position));
			}
		}

		private static Vector3 Flat(Vector3 p)
		{
			return new Vector3(p.x, 0f, p.z);
		}
	}
}

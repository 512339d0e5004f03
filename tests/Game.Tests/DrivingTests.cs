// Jobs 27 (drive) and 28 (HUD controls) through the host's scenes, from Start driving in the menu with the input
// mode and gearbox picked on the Controls sheet; and the rules they rest on: a gear change under way leaves the gear
// as it was and reverse engages only at a standstill, a high gear from a standstill burns the clutch (its label
// flashes red), fuel burns with distance and an empty tank stops the vehicle.
using System.Text.RegularExpressions;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class DrivingTests
	{
		// A new game driving with the input and gearbox toggles of the Controls sheet (and a gamepad, when named).
		private static GameRun Drive(string input, string gearbox, string joystick = null)
		{
			return GameRun.StartDriving(null, joystick != null ? g => g.Do("joystick " + joystick) : null, input, gearbox);
		}

		private static Transform Vehicle
		{
			get { return IWPlayer.Instance.Transf; }
		}

		// A part of the vehicle, by a path of child names.
		private static GameObject Part(string path)
		{
			Transform t = Vehicle;
			foreach (string name in path.Split('/'))
			{
				t = SSTools.FindChildTransform(name, t, false);
			}
			return t.gameObject;
		}

		private static Drivetrain Drivetrain
		{
			get { return Vehicle.GetComponent<Drivetrain>(); }
		}

		private static int Speed(GameRun game)
		{
			return int.Parse(Regex.Match(game.Show(), @"HUD/Speed: (\d+)").Groups[1].Value);
		}

		// The colour of the named object's widget, or of its button when it has no widget.
		private static Color Colour(string name)
		{
			GameObject go = Runner.Find(name);
			UIWidget w = go.GetComponent<UIWidget>();
			return w != null ? w.color : go.GetComponent<UIButton>().defaultColor;
		}

		[Fact]
		public void Job27EachInputModeDrivesTurnsAndStopsTheVehicle()
		{
			// The input toggle, the gearbox, a gamepad or not; then the commands that speed up, steer left and stop.
			var modes = new (string, string, string, string[], string[], string[])[]
			{
				("Tilt", "Automatic", null, new[] { "press TiltInput/Accel on" }, new[] { "tilt -0.5 0 0" },
					new[] { "tilt 0 0 0", "press TiltInput/Accel off", "press TiltInput/Brake on" }),
				("Buttons", "Manual", null, new[] { "press ButtonInput/Accel on" }, new[] { "tap Gear2", "press SteerLeft on" },
					new[] { "press SteerLeft off", "press ButtonInput/Accel off", "press ButtonInput/Brake on" }),
				("Wheel", "Shifter", null, new[] { "press WheelInput/Accel on" }, new[] { "press Wheel on", "drag Wheel -50 0", "drag Wheel 0 -100" },
					new[] { "press Wheel off", "press WheelInput/Accel off", "press WheelInput/Brake on" }),
				("Sliders", "Automatic", null, new[] { "press Accelerator on", "slide Accelerator 1" }, new[] { "press Steering on", "slide Steering 0" },
					new[] { "slide Steering 0.5", "slide Accelerator 0" }),
				("Tilt", "Automatic", "Gamepad", new[] { "axis ThrottleAxis 1" }, new[] { "axis SteeringAxis -1" },
					new[] { "axis SteeringAxis 0", "axis ThrottleAxis -1", "axis BrakeAxis 1" }),
			};
			foreach (var (input, gearbox, joystick, speedUp, steerLeft, stop) in modes)
			{
				using (GameRun game = Drive(input, gearbox, joystick))
				{
					string mode = joystick ?? input;
					Vector3 start = Vehicle.position;
					Vector3 forward = Vehicle.forward;
					game.Do(speedUp).Do("wait 2");
					Assert.True(Speed(game) > 10, mode);
					Assert.True(Vector3.Dot(Vehicle.position - start, forward) > 5f, mode);
					Assert.Matches(@"HUD/FuelGauge/Fuel: 99\.\d% \[darkgreen\]", game.Show());

					float heading = Vehicle.eulerAngles.y;
					game.Do(steerLeft).Do("wait 1");
					Assert.True((Vehicle.eulerAngles.y - heading + 360f) % 360f is > 180f and < 355f, mode);
					game.Do(stop).Do("wait 3");
					Assert.Equal(0, Speed(game));
					Assert.Equal(gearbox == "Shifter", Drivetrain.shifter);
					if (gearbox == "Manual")
					{
						Assert.Contains("ButtonInput/Manual/Gear2/Label: 2 [green]", game.Show());
					}
					else if (gearbox == "Shifter")
					{
						game.Do("tap GearR");
						Assert.Equal(Drivetrain.firstReverse, Drivetrain.gear);
					}
				}
			}
		}

		[Fact]
		public void Job28EachHudButtonCyclesItsStateAndItsLabelOrColour()
		{
			using (GameRun game = Drive("Buttons", "Automatic"))
			{
				VehicleInputManager vim = Vehicle.GetComponent<VehicleInputManager>();
				GameObject interior = Part("Interior");
				// Out of the depot, in the rain: it falls on the windscreen in the driver's view, around the vehicle in the others.
				game.Do("goto 0_1", "wait 1");
				IWClimate.Instance.SwitchRain();
				game.Do("tap DriverCamera");
				Assert.Contains("CameraName: 4", game.Show());
				Assert.True(interior.activeSelf && Part("Dashboard/SpeedNeedle").activeSelf && Part("Rain/OutsideRain").activeSelf);
				game.Do("tap DriverCamera");
				Assert.Contains("CameraName: 1", game.Show());
				Assert.True(vim.CameraScript is CameraFreeView && vim.CameraScript.enabled && interior.activeSelf);
				Assert.True(Part("Rain/InsideRain").activeSelf && !Part("Rain/OutsideRain").activeSelf);
				game.Do("tap DriverCamera");
				Assert.True(vim.CameraScript is CameraTopFollow && vim.CameraScript.enabled && !interior.activeSelf);
				game.Do("tap DriverCamera");
				Assert.Contains("CameraName: 3", game.Show());
				Assert.True(vim.CameraScript is CameraSmoothFollow && vim.CameraScript.enabled && Part("Rain/OutsideRain").activeSelf);

				game.Do("tap Headlights");
				Assert.Contains("HUD/Headlights: [green]", game.Show());
				Assert.Contains("HUD/HeadlightBeam/Label: LOW", game.Show());
				game.Do("tap HeadlightBeam");
				Assert.Contains("HUD/HeadlightBeam/Label: HIGH", game.Show());
				Assert.True(Part("HeadlampHigh").activeSelf && !Part("HeadlampLow").activeSelf);
				game.Do("tap Headlights");
				Assert.DoesNotContain("Headlight", game.Show());

				Color[] wipers = { SSTools.darkgreen, Color.blue, Color.white };
				foreach (Color c in wipers)
				{
					game.Do("tap Wipers");
					Assert.Equal(c, Colour("HUD/Wipers"));
				}

				AudioSource siren = Part("Siren").GetComponent<AudioSource>();
				game.Do("tap BeaconsBtn", "tap MinimapBtn");
				Assert.Contains("HUD/BeaconsBtn: [darkgreen]", game.Show());
				Assert.Contains("HUD/MinimapBtn: [blue]", game.Show());
				Assert.True(siren.isPlaying && vim.Beacons.BlueLight.enabled && IWMinimap.Instance.IsVisible());
				game.Do("tap BeaconsBtn", "tap MinimapBtn");
				Assert.DoesNotContain("BeaconsBtn", game.Show());
				Assert.DoesNotContain("MinimapBtn", game.Show());
				Assert.False(siren.isPlaying || IWMinimap.Instance.IsVisible());

				// The turn signal blinks its HUD arrow and its lamp until it is switched off, or over to the other side.
				game.Do("tap DirLeft");
				bool green = false, white = false;
				for (int i = 0; i < 30; i++)
				{
					game.Runner.Frame();
					green |= Colour("ButtonInput/DirLeft") == Color.green;
					white |= Colour("ButtonInput/DirLeft") == Color.white;
				}
				Assert.True(green && white);
				game.Do("tap DirRight");
				TurnSignals signals = Vehicle.GetComponent<TurnSignals>();
				Assert.True(signals.Right && !signals.Left && Colour("ButtonInput/DirLeft") == Color.white);
				game.Do("tap DirRight", "wait 1");
				Assert.False(signals.Right || Part("IndicatorRight").activeSelf);

				game.Do("press Horn on");
				Assert.True(vim.HornAudio.isPlaying);
				game.Do("press Horn off");
				Assert.False(vim.HornAudio.isPlaying);

				// Cruise control takes over the throttle at the speed it was set at, until braking slows it away.
				game.Do("tap CruiseControl");
				Assert.DoesNotContain("CruiseControl", game.Show());
				game.Do("press ButtonInput/Accel on", "wait 3", "press ButtonInput/Accel off", "tap CruiseControl");
				int set = Speed(game);
				game.Do("wait 2");
				Assert.Contains("HUD/CruiseControl: [blue]", game.Show());
				Assert.InRange(Speed(game), set - 3, set + 3);
				game.Do("press ButtonInput/Brake on", "wait 3");
				Assert.DoesNotContain("CruiseControl", game.Show());

				// A drag in mid-screen orbits the chase camera (a quarter of the zone's width is 45 degrees), and goes on
				// while another finger, off the zone, is lifted.
				Transform cam = vim.CameraScript.transform;
				float yaw = cam.eulerAngles.y;
				Touch orbit = new Touch { fingerId = 0, position = new Vector2(400f, 400f) };
				Touch other = new Touch { fingerId = 1, position = new Vector2(1200f, 100f) };
				foreach (var (x, phase, otherPhase) in new[] { (400f, TouchPhase.Began, TouchPhase.Stationary), (592f, TouchPhase.Moved, TouchPhase.Began),
					(592f, TouchPhase.Stationary, TouchPhase.Ended), (784f, TouchPhase.Moved, TouchPhase.Stationary) })
				{
					orbit.position = new Vector2(x, 400f);
					orbit.phase = phase;
					other.phase = otherPhase;
					Input.SetTouches(orbit, other);
					game.Runner.Frame();
				}
				orbit.phase = TouchPhase.Stationary;
				Input.SetTouches(orbit);
				game.Do("wait 1");
				Assert.InRange((cam.eulerAngles.y - yaw + 360f) % 360f, 85f, 95f);
			}
		}

		[Fact]
		public void AGearChangeUnderWayGrindsAndReverseEngagesOnlyAtAStandstill()
		{
			using (GameRun game = Drive("Tilt", "Automatic"))
			{
				Drivetrain dt = Drivetrain;
				game.Do("press TiltInput/Accel on", "wait 2", "tap Reverse");
				Assert.Matches(@"Automatic/Drive/Label: D\d? \[green\]", game.Show());
				Assert.Contains("Automatic/Reverse/Label: R\n", game.Show());

				game.Do("press TiltInput/Accel off", "press TiltInput/Brake on", "wait 3", "tap Reverse");
				Assert.Contains("Automatic/Reverse/Label: R [green]", game.Show());
				Assert.Contains("Automatic/Drive/Label: D\n", game.Show());
				Vector3 start = Vehicle.position;
				game.Do("press TiltInput/Brake off", "press TiltInput/Accel on", "wait 2");
				Assert.True(Vector3.Dot(Vehicle.position - start, Vehicle.forward) < -1f);
				Assert.True(Vehicle.GetComponent<ReverseLights>().ReverseMat.GetFloat("_Intensity") > 0.5f);

				game.Do("tap Drive");
				Assert.Equal(dt.firstReverse, dt.gear);
			}
		}

		[Fact]
		public void ManualGearButtonsLightTheirGearAndAHighGearFromAStandstillBurnsTheClutch()
		{
			using (GameRun game = Drive("Buttons", "Manual"))
			{
				Assert.Contains("Manual/Gear1/Label: 1 [green]", game.Show());
				game.Do("tap Gear3", "press ButtonInput/Accel on", "wait 1");
				Assert.Contains("Manual/Gear3/Label: 3 [green]", game.Show());
				Assert.DoesNotContain("Gear1/Label: 1 [", game.Show());
				bool red = false;
				for (int i = 0; i < 30; i++)
				{
					game.Runner.Frame();
					red |= Runner.Find("Manual/Gear3/Label").GetComponent<UILabel>().color == Color.red;
				}
				Assert.True(red);
			}
		}

		[Fact]
		public void FuelBurnsWithDistanceAndAnEmptyTankStopsTheVehicleWithACallForHelp()
		{
			using (GameRun game = Drive("Tilt", "Automatic"))
			{
				FuelTank tank = Vehicle.GetComponent<FuelTank>();
				tank.currentFuel = 0.006f;
				game.Do("wait 1");
				Assert.Equal(0.006f, tank.currentFuel, 6);
				Assert.Contains("HUD/FuelGauge/Fuel: 0% [red]", game.Show());

				game.Do("press TiltInput/Accel on");
				for (int i = 0; i < 300 && tank.currentFuel > 0; i++)
				{
					game.Runner.Frame();
				}
				Assert.Equal(0f, tank.currentFuel);
				int coasting = Speed(game);
				game.Do("wait 1");
				Assert.True(Speed(game) <= coasting);
				Assert.DoesNotContain("You have no fuel", game.Show());

				game.Do("press TiltInput/Accel off", "press TiltInput/Brake on", "wait 4");
				Assert.Equal(0, Speed(game));
				Assert.Contains("You have no fuel, call for help!", game.Show());
			}
		}
	}
}

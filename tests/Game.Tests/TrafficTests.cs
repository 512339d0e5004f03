// Job 38 (traffic) through the host's world, from Start driving in the menu; and the rules it rests on: a car stops
// at a red light and goes on at green, cars near the beacons pull over to the right, no car starts near a loaded
// patient, Suspend holds the cars, Resume lets them go and Clear removes every one. Both kinds of car (TrafficLogic
// on the vehicle-physics controller, SimpleTraffic moving itself) are tried where they act apart.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class TrafficTests
	{
		// Start driving from the menu of a new game, then the vehicle goes to `place`.
		private static GameRun World(string place)
		{
			return GameRun.StartDriving().Do("goto " + place);
		}

		// Frames until `done` holds (true), or false after `seconds` of game time; it is asked every `every` seconds.
		private static bool Until(GameRun game, float seconds, System.Func<bool> done, float every = 0f)
		{
			int frames = System.Math.Max(1, Mathf.RoundToInt(every * 30f));
			for (int i = 0; i < seconds * 30f; i += frames)
			{
				if (done())
				{
					return true;
				}
				for (int f = 0; f < frames; f++)
				{
					game.Runner.Frame();
				}
			}
			return done();
		}

		// The cars go at the end of the frame.
		private static void Clear(GameRun game)
		{
			TrafficSystem.Instance().Clear();
			game.Runner.Frame();
		}

		private static List<Rigidbody> Cars
		{
			get { return Object.FindObjectsOfType<Rigidbody>().Where(b => b.GetComponent<TrafficLogic>() != null || b.GetComponent<SimpleTraffic>() != null).ToList(); }
		}

		private static Transform Part(string cell, string name)
		{
			return SSTools.FindChildTransform(name, IWManager.Instance.Cells[cell].cell.transform, false);
		}

		[Fact]
		public void Job38CarsDriveTheRoadsStopAtRedMakeWayForTheBeaconsAndWaitWhileAPatientLoads()
		{
			using (GameRun game = World("2_2/PatientSouth"))
			{
				var moving = new Regex(@"Traffic: \w+\(Clone\) \d_\d/\w+ [1-9]\d* km/h");
				var red = new Regex(@"Traffic: \w+\(Clone\) \d_\d/In\w+ 0 km/h, red");
				Assert.True(Until(game, 60, () => moving.IsMatch(game.Show()) && red.IsMatch(game.Show()), 0.5f));

				game.Do("tap BeaconsBtn");
				Assert.True(Until(game, 60, () => Regex.IsMatch(game.Show(), @"Traffic: .*, making way \([12]\.\d m right\)"), 0.25f));

				game.Do("tap BeaconsBtn", "goto 0_1/PatientNorth", "wait 2", "tap PatientBtn", "wait 1");
				for (int i = 0; i < 4; i++)
				{
					Assert.DoesNotContain("Traffic:", game.Show());
					game.Do("wait 0.25");
				}
				game.Do("wait 5");
				Assert.Contains("Traffic:", game.Show());
			}
		}

		[Fact]
		public void ACarStopsAtARedLightAndGoesOnAtGreen()
		{
			using (GameRun game = World("0_0"))
			{
				TrafficSystem ts = TrafficSystem.Instance();
				foreach (GameObject kind in WorldTraffic.Cars())
				{
					ts.Prefabs = new[] { kind };
					Clear(game);
					Rigidbody car = null;
					TrafficWaypoint stop = null;
					Assert.True(Until(game, 90, () =>
					{
						car = Cars.FirstOrDefault(c =>
						{
							TrafficWaypoint next = WorldTraffic.Next(c.gameObject);
							return next != null && next.Stop && WorldTraffic.Speed(c) < 0.1f && (next.Transf.position - c.position).magnitude < 3.5f;
						});
						return car != null;
					}), kind.name);
					stop = WorldTraffic.Next(car.gameObject);
					Vector3 held = car.position;
					float moved = 0f;
					Assert.True(Until(game, 40, () =>
					{
						moved = Mathf.Max(moved, (car.position - held).magnitude);
						return !stop.Stop;
					}));
					Assert.True(moved < 0.05f, kind.name + " moved " + moved + " m at red");
					Assert.True(Until(game, 10, () => car != null && WorldTraffic.Next(car.gameObject) != stop), kind.name);
				}
			}
		}

		// The player stands off the road in the south-east corner of crossing 0_1, where alone new cars start: the cars
		// that drive straight for a stop line keep to their lane, and pull over to the right while the beacons are on.
		[Fact]
		public void CarsNearTheBeaconsPullOverToTheRight()
		{
			using (GameRun game = World("0_1"))
			{
				Transform vehicle = IWPlayer.Instance.Transf;
				Transform cell = IWManager.Instance.Cells["0_1"].cell.transform;
				vehicle.position = cell.TransformPoint(new Vector3(12f, 0.5f, -14f));
				IWGameManager gm = (IWGameManager)GameManager.Instance();
				TrafficSystem ts = TrafficSystem.Instance();
				ts.SetCustomSafeCheck(wp => ((TrafficWaypoint)wp).transform.parent == cell);
				foreach (GameObject kind in WorldTraffic.Cars())
				{
					ts.Prefabs = new[] { kind };
					foreach (bool beacons in new[] { false, true })
					{
						Clear(game);
						float most = 0f;
						int seen = 0;
						Until(game, 30, () =>
						{
							foreach (Rigidbody car in Cars)
							{
								TrafficWaypoint next = WorldTraffic.Next(car.gameObject);
								float ahead = next != null ? (next.Transf.position - car.position).magnitude : 0f;
								if (next != null && next.name.StartsWith("In") && ahead > 2f && ahead < 20f && Vector3.Angle(car.transform.forward, next.Transf.forward) < 10f
									&& gm.NeedFreeRoad(car.position) == beacons && (vehicle.position - car.position).magnitude < 50f)
								{
									seen++;
									most = Mathf.Max(most, Mathf.Abs(WorldTraffic.Right(car.transform, next.Transf)));
								}
							}
							return beacons ? most > 0.75f : seen > 90;
						});
						Assert.True(seen > 0, kind.name);
						Assert.True(beacons ? most > 0.75f : most < 0.3f, kind.name + (beacons ? " with" : " without") + " beacons: " + most + " m right");
						game.Do("tap BeaconsBtn");
					}
				}
			}
		}

		// Only 0_1's east entry is left open to new cars; patient 146, loaded in 0_1, is taken to it and back.
		[Fact]
		public void NoCarStartsNearALoadedPatient()
		{
			using (GameRun game = World("0_0"))
			{
				TrafficWaypoint entry = Part("0_1", "EntryEast").GetComponent<TrafficWaypoint>();
				foreach (TrafficWaypoint wp in IWManager.Instance.GetComponentsInChildren<TrafficWaypoint>(true))
				{
					if (wp != entry && wp.name.StartsWith("Entry"))
					{
						wp.SpeedLimit = -1f;
					}
				}
				Transform patient = Object.FindObjectsOfType<IWPatient>().First(p => p.Number == 146).transform;
				Vector3 site = patient.position;
				patient.position = entry.Transf.position + new Vector3(0f, 0f, 10f);
				Clear(game);
				game.Do("wait 10");
				Assert.Empty(Cars);

				patient.position = site;
				game.Do("wait 1.1");
				Rigidbody car = Assert.Single(Cars);
				Assert.Equal("InEast", WorldTraffic.Next(car.gameObject).name);
			}
		}

		// A crossing's lights give green to its roads one after another, one change a cycle (5 s, then 2.5 s of blinking
		// and yellow), also after their manager was switched off and on.
		[Fact]
		public void TheLightsKeepOneCycleAfterTheirManagerIsSwitchedOffAndOn()
		{
			using (GameRun game = World("0_0"))
			{
				TrafficManager tm = Part("0_0", "TrafficLights").GetComponent<TrafficManager>();
				System.Func<TrafficWaypoint> green = () => tm.Sets.Single(s => !s.Waypoints[0].Stop).Waypoints[0];
				TrafficWaypoint g = green();
				Assert.True(Until(game, 10, () => green() != g));
				game.Do("wait 2");
				tm.enabled = false;
				tm.enabled = true;
				int changes = 0;
				g = green();
				Until(game, 8, () =>
				{
					changes += green() != g ? 1 : 0;
					g = green();
					return false;
				});
				Assert.Equal(1, changes);
			}
		}

		// SimpleTraffic cars without a brake light drive and stop at red as the others do, with no error logged.
		[Fact]
		public void SimpleCarsWithoutABrakeLightDriveAndStopAtRed()
		{
			using (GameRun game = World("0_0"))
			{
				GameObject kind = WorldTraffic.Cars()[1];
				kind.GetComponent<SimpleTraffic>().BrakeLight = null;
				TrafficSystem.Instance().Prefabs = new[] { kind };
				Clear(game);
				string log = game.Printed(() => Assert.True(Until(game, 60, () => Cars.Any(c => WorldTraffic.Speed(c) < 0.1f
					&& WorldTraffic.Next(c.gameObject) is TrafficWaypoint next && next.Stop && (next.Transf.position - c.position).magnitude < 3.5f))));
				Assert.DoesNotContain("Exception", log);
			}
		}

		[Fact]
		public void SuspendHoldsTheCarsResumeLetsThemGoAndClearRemovesEveryCar()
		{
			using (GameRun game = World("0_0"))
			{
				TrafficSystem ts = TrafficSystem.Instance();
				Assert.True(Until(game, 20, () => Cars.Count(c => WorldTraffic.Speed(c) > 3f) >= 2));

				ts.Suspend();
				Dictionary<Rigidbody, Vector3> held = Cars.ToDictionary(c => c, c => c.position);
				game.Do("wait 3");
				Assert.Equal(held.Count, Cars.Count);
				Assert.All(held, c => Assert.Equal(c.Value, c.Key.position));

				ts.Resume();
				game.Do("wait 2");
				Assert.Contains(held, c => c.Key != null && (c.Key.position - c.Value).magnitude > 1f);

				ts.Clear();
				game.Runner.Frame();
				Assert.Empty(Cars);
				Assert.All(IWManager.Instance.GetComponentsInChildren<TrafficWaypoint>(true), wp => Assert.Equal(0, wp.GetPriorityVehicleCount() + wp.GetSimpleVehicleCount()));
			}
		}
	}
}

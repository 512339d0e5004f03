// The world's traffic: the traffic car prefabs that TrafficSystem spawns (a TrafficLogic car driven through the
// vehicle-physics CarController and a SimpleTraffic car that moves itself, blank art, on the traffic layer; they
// look out for one another and for the player's vehicle, on the vehicle layer), the lanes through the middle of
// each cell with the traffic lights of the crossings, and the traffic lines of the host's text screen.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Host
{
	public static class WorldTraffic
	{
		public const int VehicleLayer = 10;
		public const int TrafficLayer = 13;

		private static readonly LayerMask _seen = (1 << TrafficLayer) | (1 << VehicleLayer);

		public static GameObject[] Cars()
		{
			return new[] { Car(), SimpleCar() };
		}

		private static GameObject Car()
		{
			return Build.Prefab("TrafficCar", go =>
			{
				Body(go, 1200f);
				go.AddComponent<Drivetrain>();
				go.AddComponent<Axles>();
				go.AddComponent<CarDynamics>();
				go.AddComponent<SoundController>();
				TrafficLogic car = go.AddComponent<TrafficLogic>();
				car.Traffic = _seen;
				car.RaycastOrigin = Point("Front", go, 0f);
				car.Suspendables = new GameObject[0];
			});
		}

		private static GameObject SimpleCar()
		{
			return Build.Prefab("SimpleCar", go =>
			{
				MeshRenderer body = Body(go, 1000f);
				SimpleTraffic car = go.AddComponent<SimpleTraffic>();
				car.Wheels = new Transform[0];
				car.Ground = 1 << WorldMap.GroundLayer;
				car.Traffic = _seen;
				car.GroundOffset = 0f;
				car.RaycastOrigin = Point("Front", go, 0f);
				car.Raycast1 = Point("FrontLeft", go, -0.8f);
				car.Raycast2 = Point("FrontRight", go, 0.8f);
				car.BrakeLight = Build.Add<MeshRenderer>("BrakeLight", go);
				car.BrakeLight.sharedMaterials = new[] { Build.Material("BrakeLight") };
				body.gameObject.AddComponent<SimpleTrafficHelper>();
			});
		}

		private static MeshRenderer Body(GameObject go, float mass)
		{
			go.layer = TrafficLayer;
			go.AddComponent<Rigidbody>().mass = mass;
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.center = new Vector3(0f, 0.75f, 0f);
			box.size = new Vector3(1.8f, 1.5f, 4.2f);
			MeshRenderer body = Build.Add<MeshRenderer>("Body", go);
			body.sharedMaterials = new[] { Build.Material("CarPaint"), Build.Material("Glass") };
			return body;
		}

		// A point at the front of the car, `x` to its right, where it looks ahead from: low, as the cars measure
		// from there how far the next waypoint (on the road) is, and stop within a metre of a red one.
		private static Transform Point(string name, GameObject go, float x)
		{
			Transform t = Build.Make(name, go).transform;
			t.localPosition = new Vector3(x, 0.3f, 2.2f);
			return t;
		}

		// The roads through a cell: each road in gets a waypoint 10 m before the middle (In<Side>) that leads to
		// one 10 m after it on each other road out (Out<Side>), which leads to that road's exit, so that cars keep
		// to their lanes through the middle. A crossing (three roads or more) has traffic lights: the In waypoints
		// are its stop lines, each with a light beside it, and the roads in get green one after another.
		public static void Roads(IWCell cell)
		{
			var outs = new TrafficWaypoint[cell.Exits.Length];
			for (int i = 0; i < outs.Length; i++)
			{
				TrafficWaypoint exit = cell.Exits[i].waypoint;
				outs[i] = Waypoint("Out" + WorldMap.Name(cell.Exits[i].direction), cell, exit.transform, -36f);
				outs[i].Destinations = new[] { exit };
			}
			var sets = new List<TrafficSet>();
			TrafficManager tm = cell.Entries.Length > 2 ? Build.Add<TrafficManager>("TrafficLights", cell) : null;
			foreach (IWRoadData entry in cell.Entries)
			{
				TrafficWaypoint stop = Waypoint("In" + WorldMap.Name(entry.direction), cell, entry.waypoint.transform, 36f);
				stop.SpeedLimit = 30f;
				stop.Destinations = System.Array.FindAll(outs, o => o.name != "Out" + WorldMap.Name(entry.direction));
				entry.waypoint.Destinations = new[] { stop };
				if (tm != null)
				{
					sets.Add(new TrafficSet { Lights = new[] { Light(WorldMap.Name(entry.direction), tm, stop.transform) }, Waypoints = new[] { stop } });
				}
			}
			if (tm != null)
			{
				tm.Sets = sets.ToArray();
				tm.CycleTime = 5f;
			}
		}

		// A waypoint `ahead` metres along the way of `from`, on the same lane.
		private static TrafficWaypoint Waypoint(string name, IWCell cell, Transform from, float ahead)
		{
			TrafficWaypoint wp = Build.Add<TrafficWaypoint>(name, cell);
			wp.transform.localRotation = from.localRotation;
			wp.transform.localPosition = from.localPosition + from.localRotation * new Vector3(0f, 0f, ahead);
			WorldMap.Trigger(wp.gameObject, new Vector3(4f, 2f, 1f));
			return wp;
		}

		private static TrafficLight Light(string side, TrafficManager tm, Transform stop)
		{
			TrafficLight light = Build.Add<TrafficLight>("Light" + side, tm);
			light.transform.position = stop.TransformPoint(new Vector3(3f, 0f, 0f));
			light.RedLight = Build.Make("Red", light, false);
			light.YellowLight = Build.Make("Yellow", light, false);
			light.GreenLight = Build.Make("Green", light, false);
			return light;
		}

		// The text screen's traffic: one line per running car, with the waypoint it heads for (cell/name), its
		// speed, "red" while that waypoint holds it, and "making way" while the player's beacons ask it to, with
		// how far right of its lane it drives.
		public static IEnumerable<string> Screen()
		{
			IWGameManager gm = GameManager.Instance() as IWGameManager;
			if (TrafficSystem.Instance() == null || gm == null)
			{
				yield break;
			}
			foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
			{
				MonoBehaviour car = body.GetComponent<TrafficLogic>();
				if (car == null)
				{
					car = body.GetComponent<SimpleTraffic>();
				}
				if (car == null)
				{
					continue;
				}
				TrafficWaypoint next = Next(body.gameObject);
				string line = "Traffic: " + body.name + " " + (next != null ? next.transform.parent.name + "/" + next.name : "-")
					+ " " + Mathf.RoundToInt(Speed(body) * 3.6f) + " km/h";
				if (!car.enabled)
				{
					line += ", suspended";
				}
				if (next != null && next.Stop)
				{
					line += ", red";
				}
				if (gm.NeedFreeRoad(body.position))
				{
					line += ", making way";
					float right = next != null ? Right(body.transform, next.Transf) : 0f;
					if (right > 0.1f)
					{
						line += " (" + right.ToString("0.0", CultureInfo.InvariantCulture) + " m right)";
					}
				}
				yield return line;
			}
		}

		// The waypoint a traffic car heads for.
		public static TrafficWaypoint Next(GameObject car)
		{
			TrafficLogic tl = car.GetComponent<TrafficLogic>();
			if (tl != null)
			{
				return tl.Next;
			}
			SimpleTraffic st = car.GetComponent<SimpleTraffic>();
			return typeof(SimpleTraffic).GetField("_next", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(st) as TrafficWaypoint;
		}

		// m/s; a kinematic body stands.
		public static float Speed(Rigidbody body)
		{
			return body.isKinematic ? 0f : body.velocity.magnitude;
		}

		// How far right of the waypoint's lane the car is, while it drives along that lane.
		public static float Right(Transform car, Transform waypoint)
		{
			if (Vector3.Angle(car.forward, waypoint.forward) > 20f)
			{
				return 0f;
			}
			return waypoint.InverseTransformPoint(car.position).x;
		}
	}
}

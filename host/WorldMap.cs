// The world's cell prefabs, from which IWManager makes the cells that the map (src/Resources/Maps) names:
// each a square of IWManager.CellSize with its ground on layer 12, its roads (an entry and an exit
// TrafficWaypoint at each side that has a road), its route arrow and its assets with their triggers. Road
// cells hold a patient site by each side (PatientNorth...) that the map gives a patient, and street lights.
using UnityEngine;

namespace Host
{
	public static class WorldMap
	{
		public const int GroundLayer = 12;

		private static readonly IWDirection[] _all = { IWDirection.IWNorth, IWDirection.IWSouth, IWDirection.IWWest, IWDirection.IWEast };

		public static IWCell[] Cells()
		{
			return new[] { Crossing(), Depot(), Hospital(), FuelStation(), CarWash(), TollGate("TollGate"), TollGate("Ferry") };
		}

		private static IWCell Crossing()
		{
			return Build.Prefab("Crossing", go => Road<IWCell>(go)).GetComponent<IWCell>();
		}

		// The depot: the ambulance station (an IWHospital on the east road, whose parking place is in the garage)
		// and the garage north of the crossing, whose floor (DepotGround) shows the interior with the depot
		// upgrades and whose trigger offers the Depot button; the way out is south.
		private static IWCell Depot()
		{
			return Build.Prefab("Depot", go =>
			{
				IWHospitalCell cell = Cell<IWHospitalCell>(go, IWDirection.IWSouth, IWDirection.IWEast);
				Arrows(cell);
				IWHospital station = HospitalAsset("Station", cell, new Vector3(20f, 0f, 2f));
				station.Spawn.localPosition = new Vector3(-22f, 0f, 26f);
				station.Spawn.localRotation = Quaternion.Euler(0f, 180f, 0f);
				cell.Spawn = station.Spawn;

				IWDepot depot = Build.Add<IWDepot>("Depot", cell);
				depot.transform.localPosition = new Vector3(0f, 0f, 25f);
				GameObject floor = Build.Make("Floor", depot);
				floor.tag = "DepotGround";
				floor.AddComponent<BoxCollider>().size = new Vector3(12f, 0.2f, 16f);
				Trigger(Build.Make("DepotTrigger", depot), new Vector3(12f, 3f, 16f)).gameObject.AddComponent<FireDepotTrigger>();
				depot.Door = Build.Add<Animator>("Door", depot);
				depot.DoorAudio = depot.gameObject.AddComponent<AudioSource>();
				depot.DepConf = Build.Add<DepotConfigurator>("Interior", depot);
				depot.DepConf.DepotAudios = new[] { depot.DepConf.gameObject.AddComponent<AudioSource>() };
				foreach (string part in new[] { "Coffee", "Workshop" })
				{
					Build.Make(part, depot.DepConf, false);
				}
				depot.InternalObjects = new[] { depot.DepConf.gameObject };
				depot.OutsideObjects = new[] { Build.Make("Facade", depot) };

				Build.Add<IWFireDepot>("FireStation", cell).transform.localPosition = new Vector3(20f, 0f, 25f);
			}).GetComponent<IWCell>();
		}

		private static IWCell Hospital()
		{
			return Build.Prefab("Hospital", go =>
			{
				IWHospitalCell cell = Cell<IWHospitalCell>(go, IWDirection.IWWest, IWDirection.IWSouth);
				Arrows(cell);
				IWHospital h = HospitalAsset("Hospital", cell, new Vector3(2f, 0f, -20f));
				cell.Spawn = h.Spawn;
			}).GetComponent<IWCell>();
		}

		// A hospital on the road at `pos`: the delivery zone and the door zone around it, its marker and a parking
		// place beside it (Spawn).
		private static IWHospital HospitalAsset(string name, Component cell, Vector3 pos)
		{
			IWHospital h = Build.Add<IWHospital>(name, cell);
			h.transform.localPosition = pos;
			h.Destination = IWDestinationType.IWDestination3;
			h.Interior = Build.Make("Interior", h, false);
			h.DoorAnimator = Build.Add<Animator>("Door", h);
			Trigger(h.DoorAnimator.gameObject, new Vector3(14f, 3f, 20f)).gameObject.AddComponent<HospitalDoorHelper>();
			Trigger(Build.Make("Delivery", h), new Vector3(14f, 3f, 10f)).gameObject.AddComponent<HospitalTriggerHelper>();
			h.HospitalParticle = Marker("Marker", h.transform);
			h.Spawn = Build.Make("Spawn", h).transform;
			h.Spawn.localPosition = new Vector3(-8f, 0f, 0f);
			return h;
		}

		private static IWCell FuelStation()
		{
			return Build.Prefab("FuelStation", go =>
			{
				IWFuelStationCell cell = Road<IWFuelStationCell>(go);
				cell.RightTurnEntry = IWDirection.IWSouth;
				cell.EnterRightArrow = Arrow("EnterRightArrow", cell, 90f);
				cell.EnterLeftArrow = Arrow("EnterLeftArrow", cell, 270f);
				cell.ExitRightArrow = Arrow("ExitRightArrow", cell, 90f);
				cell.ExitLeftArrow = Arrow("ExitLeftArrow", cell, 270f);
				IWFuelStation fs = Service<IWFuelStation>("FuelStation", cell, new Vector3(-6f, 0f, 20f));
				fs.Destination = IWDestinationType.IWDestination4;
			}).GetComponent<IWCell>();
		}

		private static IWCell CarWash()
		{
			return Build.Prefab("CarWash", go => Service<IWCarWash>("CarWash", Road<IWCell>(go), new Vector3(6f, 0f, -20f))).GetComponent<IWCell>();
		}

		// The toll gate (or the ferry's, which the map's data makes one) stands on the west road: its barrier turns
		// up (TweenRotation) when paid.
		private static IWCell TollGate(string name)
		{
			return Build.Prefab(name, go =>
			{
				IWTollGate gate = Service<IWTollGate>(name, Road<IWCell>(go), new Vector3(-25f, 0f, 0f));
				gate.Gate = Build.Make("Barrier", gate).transform;
				TweenRotation turn = gate.Gate.gameObject.AddComponent<TweenRotation>();
				turn.to = new Vector3(0f, 0f, 80f);
				turn.enabled = false;
				gate.GateCollider = gate.Gate.gameObject.AddComponent<BoxCollider>();
				((BoxCollider)gate.GateCollider).size = new Vector3(1f, 1f, 8f);
			}).GetComponent<IWCell>();
		}

		// A service place at `pos` whose own trigger covers the road beside it.
		private static T Service<T>(string name, Component cell, Vector3 pos) where T : IWAsset
		{
			T a = Build.Add<T>(name, cell);
			a.transform.localPosition = pos;
			Trigger(a.gameObject, new Vector3(12f, 3f, 12f));
			return a;
		}

		// A crossing with a road at every side, a patient site by each entry and two street lights.
		private static T Road<T>(GameObject go) where T : IWCell
		{
			T cell = Cell<T>(go, _all);
			foreach (IWDirection side in _all)
			{
				IWPatient p = Scenes.Patient("Patient" + Name(side), cell.transform);
				p.Destination = IWDestinationType.IWDestination1;
				p.transform.localPosition = Side(side) * new Vector3(4f, 0f, -30f);
				BoxCollider zone = p.GetComponentsInChildren<PatientTriggerHelper>(true)[0].GetComponent<BoxCollider>();
				zone.center = new Vector3(0f, 1.5f, 0f);
				zone.size = new Vector3(6f, 3f, 10f);
			}
			for (int i = 0; i < 2; i++)
			{
				IWStreetLight light = Build.Add<IWStreetLight>("StreetLight" + (i + 1), cell);
				light.transform.localPosition = new Vector3(i == 0 ? -7f : 7f, 0f, i == 0 ? 7f : -7f);
				light.DrawDistance = 60f;
				Build.Add<Light>("Lamp", light).enabled = false;
			}
			return cell;
		}

		// The cell, its ground and its roads: at each side an entry waypoint on the right-hand lane heading in,
		// which leads on to the exits of the other sides, and an exit waypoint on the other lane heading out
		// (WorldTraffic.Roads puts the lanes through the middle between them, and the traffic lights).
		private static T Cell<T>(GameObject go, params IWDirection[] roads) where T : IWCell
		{
			T cell = go.AddComponent<T>();
			GameObject ground = Build.Make("Ground", go);
			ground.layer = GroundLayer;
			BoxCollider box = ground.AddComponent<BoxCollider>();
			box.center = new Vector3(0f, -0.5f, 0f);
			box.size = new Vector3(100f, 1f, 100f);
			cell.Arrow = Build.Make("Arrow", go, false);
			cell.Arrow.transform.localPosition = new Vector3(0f, 5f, 0f);

			cell.Entries = new IWRoadData[roads.Length];
			cell.Exits = new IWRoadData[roads.Length];
			for (int i = 0; i < roads.Length; i++)
			{
				cell.Entries[i] = new IWRoadData { direction = roads[i], waypoint = Waypoint("Entry" + Name(roads[i]), go, Side(roads[i]), new Vector3(2f, 0f, -46f)) };
				cell.Exits[i] = new IWRoadData { direction = roads[i], waypoint = Waypoint("Exit" + Name(roads[i]), go, Side(roads[i]) * Quaternion.Euler(0f, 180f, 0f), new Vector3(2f, 0f, 46f)) };
			}
			foreach (IWRoadData entry in cell.Entries)
			{
				entry.waypoint.Destinations = System.Array.ConvertAll(System.Array.FindAll(cell.Exits, e => e.direction != entry.direction), e => e.waypoint);
			}
			WorldTraffic.Roads(cell);
			return cell;
		}

		public static string Name(IWDirection side)
		{
			return side.ToString().Substring(2);
		}

		// The way into the cell from that side (north: heading south).
		private static Quaternion Side(IWDirection side)
		{
			switch (side)
			{
				case IWDirection.IWNorth: return Quaternion.Euler(0f, 180f, 0f);
				case IWDirection.IWWest: return Quaternion.Euler(0f, 90f, 0f);
				case IWDirection.IWEast: return Quaternion.Euler(0f, 270f, 0f);
				default: return Quaternion.identity;
			}
		}

		private static TrafficWaypoint Waypoint(string name, GameObject cell, Quaternion heading, Vector3 pos)
		{
			TrafficWaypoint wp = Build.Add<TrafficWaypoint>(name, cell);
			wp.transform.localPosition = heading * pos;
			wp.transform.localRotation = heading;
			Trigger(wp.gameObject, new Vector3(4f, 2f, 1f));
			return wp;
		}

		public static BoxCollider Trigger(GameObject go, Vector3 size)
		{
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.center = new Vector3(0f, size.y / 2f, 0f);
			box.size = size;
			return box;
		}

		// The hospital cells' arrows, one in and one out at each side; each has a piece that shows only while
		// it points the player's way.
		private static void Arrows(IWHospitalCell cell)
		{
			cell.EnterFromNorth = Arrow("EnterFromNorth", cell, 180f);
			cell.EnterFromSouth = Arrow("EnterFromSouth", cell, 0f);
			cell.EnterFromWest = Arrow("EnterFromWest", cell, 90f);
			cell.EnterFromEast = Arrow("EnterFromEast", cell, 270f);
			cell.ExitToNorth = Arrow("ExitToNorth", cell, 0f);
			cell.ExitToSouth = Arrow("ExitToSouth", cell, 180f);
			cell.ExitToWest = Arrow("ExitToWest", cell, 270f);
			cell.ExitToEast = Arrow("ExitToEast", cell, 90f);
		}

		private static GameObject Arrow(string name, Component cell, float heading)
		{
			GameObject arrow = Build.Make(name, cell, false);
			arrow.transform.localPosition = new Vector3(0f, 5f, 0f);
			Build.Make("Piece", arrow).transform.localRotation = Quaternion.Euler(0f, heading, 0f);
			return arrow;
		}

		// A marker over a place: a particle system with its renderer and a mesh.
		private static GameObject Marker(string name, Transform parent)
		{
			GameObject m = Build.Make(name, parent);
			m.AddComponent<ParticleSystem>();
			m.AddComponent<ParticleSystemRenderer>();
			Build.Add<MeshRenderer>("Mesh", m.transform);
			return m;
		}
	}
}

// The `_GameData_` prefab: the game's catalogue (GameDataProperties and APIManager on one object), one
// VehicleProperties per vehicle with its paints, wheels, upgrades and life-support parts beneath it, and the
// depot upgrades. Item IDs are unique across all of them; ID 0 parts are free. A new player ($500) can buy some
// parts at once; the rest needs funds earned with ads and patients.
using UnityEngine;

namespace Host
{
	public static class Catalogue
	{
		public static GameObject GameData()
		{
			return Build.Prefab("_GameData_", go =>
			{
				go.AddComponent<GameDataProperties>();
				go.AddComponent<APIManager>();

				VehicleProperties amb = Vehicle(go, 0, "Ambulance", 0, null, Vehicles.Ambulance(), 60f, 10f, Torque(1000, 220, 2500, 330, 4000, 360, 5500, 300), Gears(-3.6f, 3.9f, 2.3f, 1.5f, 1.1f, 0.85f));
				Paint(amb, 0, "White", 0, false);
				Paint(amb, 10, "Red", 2000, false);
				Paint(amb, 11, "Custom", 200, true);
				Wheel(amb, 0, "Steel", 0);
				Wheel(amb, 20, "Alloy", 400);
				Parts(amb, 30, 40);

				VehicleProperties van = Vehicle(go, 1, "Rescue Van", 25000, "com.jallerel.eas.b30", Vehicles.Van(), 80f, 5f, Torque(1000, 260, 2500, 380, 4000, 400, 5000, 340), Gears(-3.4f, 3.6f, 2.1f, 1.4f, 1f, 0.8f));
				Paint(van, 0, "White", 0, false);
				Paint(van, 12, "Orange", 300, false);
				Wheel(van, 0, "Steel", 0);
				Parts(van, 33, 42);

				DepotProperties coffee = Depot(go, 50, "Coffee machine", 150, "Coffee", "Depot_Coffee");
				Depot(go, 51, "Workshop", 8000, "Workshop", "Depot_Workshop").DependsOn = coffee;
			});
		}

		// The upgrades (the gearbox needs the turbo; the long range tank only comes with a store product) and the
		// life-support parts (the ventilator needs the defibrillator) that every vehicle has, IDs from the given ones.
		private static void Parts(VehicleProperties vp, int upgrades, int lifeSupport)
		{
			UpgradeProperties turbo = Upgrade(vp, upgrades, "Turbo", 200, "Upgrade_Turbo");
			turbo.Engine = Engine("Turbo", 1f, Torque(1000, 40, 2500, 60, 4000, 70, 5500, 60));
			UpgradeProperties sport = Upgrade(vp, upgrades + 1, "Sport gearbox", 250, "Upgrade_Gearbox");
			sport.DependsOn = turbo;
			sport.Gearbox = Gears(-3.6f, 4.1f, 2.6f, 1.8f, 1.4f, 1.1f, 0.9f);
			UpgradeProperties tank = Upgrade(vp, upgrades + 2, "Long range tank", -1, "Upgrade_Tank");
			tank.IAPId = "com.jallerel.eas.b7";
			tank.FuelTank = 40f;
			LifeSupportProperties defib = LifeSupport(vp, lifeSupport, "Defibrillator", 200, 15f, "LS_Defibrillator");
			LifeSupport(vp, lifeSupport + 1, "Ventilator", 300, 25f, "LS_Ventilator").DependsOn = defib;
		}

		private static VehicleProperties Vehicle(GameObject data, int id, string name, int price, string iap, GameObject prefab, float tank, float lifeSupport, TorqueCurveData[] torque, GearboxData gearbox)
		{
			VehicleProperties vp = Build.Add<VehicleProperties>(name, data.transform);
			vp.ID = id;
			vp.Name = name;
			vp.Price = price;
			vp.IAPId = iap;
			vp.Prefab = prefab;
			vp.Engine = Engine(name, 12f, torque);
			vp.Gearbox = gearbox;
			vp.Tank = tank;
			vp.LifeSupport = lifeSupport;
			return vp;
		}

		private static EngineData Engine(string name, float consumption, TorqueCurveData[] torque)
		{
			EngineData e = Build.Asset<EngineData>(name + " engine");
			e.Name = name;
			e.FuelConsumption = consumption;
			e.TorqueCurve = torque;
			return e;
		}

		// Pairs of rpm and Nm.
		private static TorqueCurveData[] Torque(params int[] points)
		{
			var curve = new TorqueCurveData[points.Length / 2];
			for (int i = 0; i < curve.Length; i++)
			{
				curve[i] = new TorqueCurveData { rpm = points[2 * i], torque = points[2 * i + 1] };
			}
			return curve;
		}

		// Reverse first, then the forward gears; neutral is put in between, as the drivetrain counts them.
		private static GearboxData Gears(float reverse, params float[] forward)
		{
			GearboxData g = Build.Asset<GearboxData>(forward.Length + " speed");
			g.Name = g.name;
			g.Gears = new float[forward.Length + 2];
			g.Gears[0] = reverse;
			forward.CopyTo(g.Gears, 2);
			g.FinalDrive = 3.7f;
			return g;
		}

		private static PaintProperties Paint(VehicleProperties vp, int id, string name, int price, bool custom)
		{
			PaintProperties p = Build.Add<PaintProperties>("Paint " + name, vp);
			p.ID = id;
			p.Name = name;
			p.Price = price;
			p.Custom = custom;
			p.Mat = Build.Material(name);
			return p;
		}

		private static WheelProperties Wheel(VehicleProperties vp, int id, string name, int price)
		{
			WheelProperties w = Build.Add<WheelProperties>("Wheel " + name, vp);
			w.ID = id;
			w.Name = name;
			w.Price = price;
			w.FrontMesh = new Mesh { name = name };
			w.RearMesh = w.FrontMesh;
			return w;
		}

		private static UpgradeProperties Upgrade(VehicleProperties vp, int id, string name, int price, string sprite)
		{
			UpgradeProperties u = Build.Add<UpgradeProperties>("Upgrade " + name, vp);
			u.ID = id;
			u.Name = name;
			u.Price = price;
			u.SpriteName = sprite;
			return u;
		}

		// The object's name is the name of the part fitted in the vehicle (VehicleInputManager.SetLifeSupport).
		private static LifeSupportProperties LifeSupport(VehicleProperties vp, int id, string name, int price, float amount, string sprite)
		{
			LifeSupportProperties l = Build.Add<LifeSupportProperties>(name, vp);
			l.ID = id;
			l.Name = name;
			l.Price = price;
			l.LifeSupport = amount;
			l.SpriteName = sprite;
			return l;
		}

		private static DepotProperties Depot(GameObject data, int id, string name, int price, string objectName, string sprite)
		{
			DepotProperties d = Build.Add<DepotProperties>("Depot " + name, data.transform);
			d.ID = id;
			d.Name = name;
			d.Price = price;
			d.ObjectName = new[] { objectName };
			d.SpriteName = sprite;
			return d;
		}
	}
}

// The vehicle prefabs: the physics-asset parts (Drivetrain, Axles with wheels, FuelTank), the body renderers
// that take paint and dirt, the accessory slots, the fitted life-support parts and the driving cameras.
using UnityEngine;

namespace Host
{
	public static partial class Vehicles
	{
		public static GameObject Ambulance()
		{
			return Vehicle("Ambulance", 2600f, 60);
		}

		public static GameObject Van()
		{
			return Vehicle("Rescue Van", 3000f, 70);
		}

		private static GameObject Vehicle(string name, float mass, int firstAccessory)
		{
			return Build.Prefab(name, go =>
			{
				AmbulanceVehicle vim = Body(go, mass);
				PatientCompartment(vim);
				Accessories(vim, firstAccessory);
			});
		}

		// Every vehicle of the game carries patients: stretcher, accident camera, interior light, rear doors and the
		// life-support slots (each part inside the one before, as VehicleInputManager.SetLifeSupport looks them up).
		private static void PatientCompartment(AmbulanceVehicle vim)
		{
			GameObject go = vim.gameObject;
			vim.Patient = Build.Make("Stretcher patient", go, false);
			vim.Patient.AddComponent<Animator>();
			Build.Add<SkinnedMeshRenderer>("Body", vim.Patient.transform).sharedMaterials = new Material[2];
			vim.AccidentCamera = Build.Make("AccidentCamera", go, false);
			vim.InteriorLight = Build.Make("InteriorLight", go, false);
			vim.DoorHinges = new[] { Build.Add<HingeJoint>("DoorLeft", go), Build.Add<HingeJoint>("DoorRight", go) };
			Transform defib = Build.Make("Defibrillator", go, false).transform;
			Build.Make("Ventilator", defib, false);
		}

		private static AmbulanceVehicle Body(GameObject go, float mass)
		{
			go.layer = WorldTraffic.VehicleLayer;	// the layer that traffic looks out for
			go.AddComponent<Rigidbody>().mass = mass;
			go.AddComponent<BoxCollider>().size = new Vector3(2f, 2.5f, 5.5f);
			go.AddComponent<Drivetrain>().autoReverse = true;	// the vehicle's own gearbox (GearboxType 0) reverses on the brake
			go.AddComponent<FuelTank>();
			Axles axles = go.AddComponent<Axles>();
			axles.frontAxle.wheels = new[] { Wheel(go, "WheelFL"), Wheel(go, "WheelFR") };
			axles.rearAxle.wheels = new[] { Wheel(go, "WheelRL"), Wheel(go, "WheelRR") };
			AmbulanceVehicle vim = go.AddComponent<AmbulanceVehicle>();
			MeshRenderer body = Build.Add<MeshRenderer>("Body", go);
			body.sharedMaterials = new[] { Build.Material("Paint"), Build.Material("Glass") };
			vim.PaintDirtTargets = new Renderer[] { body };
			vim.PaintTextureTargets = new Material[0];
			vim.ShadowCasters = new Renderer[0];
			vim.Headlamps = new[] { Light(go, "HeadlampLow"), Light(go, "HeadlampHigh") };
			vim.ExteriorObjects = new[] { Build.Make("Exterior", go) };
			vim.InteriorObjects = new[] { Build.Make("Interior", go) };
			DrivingParts(go, vim);
			vim.HornAudio = go.AddComponent<AudioSource>();
			vim.AccessoryRoot = Build.Make("Accessories", go);
			return vim;
		}

		private static Wheel Wheel(GameObject vehicle, string name)
		{
			Wheel w = Build.Add<Wheel>(name, vehicle);
			w.model = Build.Make("Model", w);
			w.model.AddComponent<MeshFilter>();
			w.model.AddComponent<MeshRenderer>().sharedMaterials = new[] { Build.Material("Tyre") };
			return w;
		}

		private static GameObject Light(GameObject vehicle, string name)
		{
			GameObject g = Build.Make(name, vehicle, false);
			g.AddComponent<Light>();
			return g;
		}

		// One accessory of each type, IDs from `first`; the beacons carry the AlarmBeacons.
		private static void Accessories(VehicleInputManager vim, int first)
		{
			string[] names = { "Beacons", "Bullbar", "Exhaust", "Antenna", "Sunshade" };
			for (int i = 0; i < names.Length; i++)
			{
				AccessoryProperties a = Build.Add<AccessoryProperties>(names[i], vim.AccessoryRoot.transform, false);
				a.ID = first + i;
				a.Type = (AccessoryType)i;
				a.Name = names[i];
				a.Price = 250 * (i + 1);
			}
			Transform beacons = vim.AccessoryRoot.transform.GetChild(0);
			AlarmBeacons b = beacons.gameObject.AddComponent<AlarmBeacons>();
			b.BlueLight = Build.Add<Light>("Blue", beacons);
			b.RedLight = Build.Add<Light>("Red", beacons);
			Build.Add<ParticleSystem>("Smoke", vim.AccessoryRoot.transform.GetChild(2));
		}
	}
}

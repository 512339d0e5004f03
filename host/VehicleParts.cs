// The vehicles' parts for driving in the world: the driving-camera mounts (driver, top, the chase view that
// LocalPlayer.DriveCam 2 starts with, and a fixed passenger-seat view with the cockpit shown), the dashboard
// needles, the turn-signal lamps, the reverse light, a mirror, the standard beacons (AlarmBeacons on the body; a
// beacons accessory replaces them) with the siren, the "IWTrigger" zone that the world's places sense, and the rain
// on the windscreen with its wipers.
using UnityEngine;

namespace Host
{
	public static partial class Vehicles
	{
		private static void DrivingParts(GameObject go, VehicleInputManager vim)
		{
			Transform chase = Mount("CameraChase", go, "FollowCamera", new Vector3(0f, 3f, -8f));
			chase.gameObject.AddComponent<CameraSettings>();
			vim.DrivingCameras = new[]
			{
				Mount("CameraDriver", go, "FirstPersonCamera", new Vector3(-0.4f, 1.6f, 0.6f)),
				Mount("CameraTop", go, "TopCamera", new Vector3(0f, 25f, -5f)),
				chase,
				Mount("CameraPassenger", go, "FirstPersonObjects", new Vector3(0.4f, 1.6f, 0.4f))
			};

			vim.Dashboard = Build.Add<VehicleDashboard>("Dashboard", go);
			vim.Dashboard.SpeedNeedle = Build.Make("SpeedNeedle", vim.Dashboard, false).transform;
			vim.Dashboard.RpmNeedle = Build.Make("RpmNeedle", vim.Dashboard, false).transform;

			TurnSignals signals = go.AddComponent<TurnSignals>();
			signals.LeftLamps = new[] { Build.Make("IndicatorLeft", go, false) };
			signals.RightLamps = new[] { Build.Make("IndicatorRight", go, false) };
			go.AddComponent<ReverseLights>().ReverseMat = Build.Material("ReverseLight");
			Build.Add<Camera>("Camera", Build.Add<VehicleMirror>("Mirror", go)).enabled = false;

			AlarmBeacons beacons = go.AddComponent<AlarmBeacons>();
			beacons.BlueLight = Build.Add<Light>("BeaconBlue", go);
			beacons.RedLight = Build.Add<Light>("BeaconRed", go);
			go.AddComponent<SoundController>().siren = Build.Add<AudioSource>("Siren", go);

			GameObject zone = Build.Make("IWTrigger", go);
			zone.tag = "IWTrigger";
			BoxCollider box = zone.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = new Vector3(2f, 2.5f, 5.5f);

			Rain rain = Build.Add<Rain>("Rain", go);
			rain.InsideRain = Build.Make("InsideRain", rain, false);
			rain.OutsideRain = Build.Make("OutsideRain", rain, false);
			rain.Wipers = new[] { Build.Make("WiperLeft", rain).transform, Build.Make("WiperRight", rain).transform };
		}

		private static Transform Mount(string name, GameObject go, string tag, Vector3 pos)
		{
			Transform t = Build.Make(name, go).transform;
			t.tag = tag;
			t.localPosition = pos;
			return t;
		}
	}
}

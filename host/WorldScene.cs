// The driving world `IW_World`: the game manager (IWGameManager with PerformanceStats), the world (IWManager with
// the cell prefabs of WorldMap.cs, IWClimate, IWMinimap, TrafficSystem, the sun, the main camera with the
// driving-camera scripts) and the UI: the HUD (GameMenuHelper) with its buttons, the controls of each input mode
// (WorldInput.cs), the dialogs (WorldDialogs.cs), the overlay, the message box and the notification.
// IWGameManager wires the HUD buttons itself when it starts; the UI sits far above the world, out of its way.
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		public static void World()
		{
			Camera cam = MainCamera();
			cam.gameObject.AddComponent<CameraSmoothFollow>();
			cam.gameObject.AddComponent<CameraFreeView>();
			cam.gameObject.AddComponent<CameraTopFollow>();

			IWGameManager gm = Build.Add<IWGameManager>("_GameManager_");
			gm.GameDataPrefab = Catalogue.GameData();
			gm.MainCamera = cam;
			gm.DirectionalLight = Build.Add<Light>("Sun", (Transform)null);

			IWManager iw = Build.Add<IWManager>("IWManager");
			iw.CellPrefabs = WorldMap.Cells();
			Build.Add<IWClimate>("IWClimate");
			Camera minimap = Build.Add<Camera>("IWMinimap", (Transform)null);
			minimap.transform.position = new Vector3(0f, 200f, 0f);
			minimap.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
			minimap.enabled = false;
			minimap.gameObject.AddComponent<IWMinimap>();
			Build.Add<TrafficSystem>("TrafficSystem").Prefabs = WorldTraffic.Cars();

			GameObject ui = Build.Make("UI Root");
			ui.transform.position = new Vector3(0f, 5000f, 0f);
			ui.AddComponent<UIPanel>();
			GameMenuHelper hud = Hud(ui.transform);
			gm.PlayerInput = WorldInput.All(hud.transform);
			WorldDialogs.All(hud, ui.transform);
			gm.gameObject.AddComponent<PerformanceStats>().StatsLabel = Build.Label("Stats", ui.transform);
			gm.Notification = Notification(ui.transform);
			Build.Add<MessageManager>("MessageManager", ui.transform).Message = MessageBox(ui.transform);
			OverlayManager overlay = Build.Add<OverlayManager>("OverlayManager", ui.transform);
			overlay.Overlay = Build.Add<UISprite>("Overlay", overlay);
			overlay.Overlay.color = Color.black;
			overlay.Text = Build.Label("Text", overlay.Overlay);
			Build.Finish();
		}

		// The HUD: buttons along the edges, the speed, fuel and route labels, the funds and life-support panels
		// (one shows at a time), the service buttons that the places show, and the quit dialog.
		private static GameMenuHelper Hud(Transform ui)
		{
			GameMenuHelper h = Build.Add<GameMenuHelper>("HUD", ui);
			h.ExitButton = Build.Button("ExitButton", h, null, null);
			h.QuitConfirm = Build.Make("QuitConfirm", h, false);
			Build.Label("Text", h.QuitConfirm.transform, "Leave the emergency service?");
			h.QuitYes = Build.Button("QuitYes", h.QuitConfirm.transform, null, null);
			h.QuitNo = Build.Button("QuitNo", h.QuitConfirm.transform, null, null);
			h.HelpButton = Build.Button("HelpButton", h.QuitConfirm.transform, null, null);
			h.DevCompleteMission = Build.Button("DevCompleteMission", h, null, null, false);
			h.Debug = Build.Label("Debug", h);

			h.DriverCamera = Build.Button("DriverCamera", Build.Make("CameraPanel", h).transform, null, null);
			h.CameraName = Build.Label("CameraName", h.DriverCamera);
			h.Headlights = Build.Button("Headlights", h, null, null);
			h.HeadlightBeam = Build.Button("HeadlightBeam", h, null, null, false);
			h.HeadlightBeam.gameObject.AddComponent<WidgetHelper>().Widgets = new UIWidget[] { Build.Label("Label", h.HeadlightBeam, "LOW") };
			h.GPS = Build.Button("GPS", h, null, null);
			h.GPS.gameObject.AddComponent<TweenColor>().enabled = false;
			h.MinimapBtn = Build.Button("MinimapBtn", h, null, null);
			h.CruiseControl = Build.Button("CruiseControl", h, null, null);
			h.Wipers = Build.Button("Wipers", h, null, null);
			h.BeaconsBtn = Build.Button("BeaconsBtn", h, null, null);

			h.Speed = Build.Label("Speed", h);
			h.Fuel = Build.Add<UISprite>("Fuel", Build.Make("FuelGauge", h).transform);
			h.RouteDistance = Scaled(Build.Add<UILabel>("RouteDistance", h, false));
			h.TWFunds = Scaling(Build.Make("FundsPanel", h, false));
			h.Funds = Scaled(Build.Label("Funds", h.TWFunds));
			h.TWPatient = Scaling(Build.Make("LifeSupportPanel", h));
			h.LifeSupportAmount = Scaled(Build.Label("LifeSupportAmount", h.TWPatient));
			h.LifeSupport = Build.Add<UISlider>("LifeSupport", h.TWPatient);

			h.FuelBtn = Service("FuelBtn", h, "Fuel");
			h.TollBtn = Service("TollBtn", h, "Toll");
			h.CarwashBtn = Service("CarwashBtn", h, "Car wash");
			h.DepotBtn = Service("DepotBtn", h, "Depot");
			h.PatientBtn = Service("PatientBtn", h, "Patient");
			h.HospitalBtn = Service("HospitalBtn", h, "Hospital");
			h.PatientUI = Build.Add<PatientUI>("PatientUI", h, false);
			return h;
		}

		// A button that a place shows while the vehicle is there.
		private static UIButton Service(string name, Component hud, string text)
		{
			UIButton b = Build.Button(name, hud, null, null, false);
			Build.Label("Label", b, text);
			return b;
		}

		// A scale tween that the game plays when the value changes or the panel swaps.
		private static TweenScale Scaling(GameObject go)
		{
			TweenScale t = go.AddComponent<TweenScale>();
			t.duration = 0.3f;
			t.enabled = false;
			return t;
		}

		private static UILabel Scaled(UILabel l)
		{
			Scaling(l.gameObject);
			return l;
		}
	}
}

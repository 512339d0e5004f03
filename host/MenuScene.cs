// The garage menu: the game manager, the sheet manager with its overlays and notification, the sheets under
// `Sheets`, the dialogs they open, the garage with its vehicle spawn point and the depot, whose parts carry a
// sign with their name.
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// Everything made here starts inactive. Build.Finish, called last, activates it all in
		/// creation order, so every field is set before any Awake runs.
		/// </summary>
		public static void Menu()
		{
			Camera cam = MainCamera();
			cam.fieldOfView = 60f;

			MenuGameManager gm = Build.Add<MenuGameManager>("_GameManager_");
			// The catalogue is a cached prefab under Build.Assets. That root stays inactive and
			// survives scene loads, so later calls return the same object.
			gm.GameDataPrefab = Catalogue.GameData();
			gm.MenuAudio = gm.gameObject.AddComponent<AudioSource>();
			gm.gameObject.AddComponent<TweenVolume>();
			// The cast picks the Transform overload, leaving the object at the scene root. A bare
			// null would be ambiguous between the Transform, Component and GameObject overloads.
			gm.MainLight = Build.Add<Light>("Sun", (Transform)null);
			gm.Patients = new[] { Build.Add<Animator>("Patient on a stretcher", (Transform)null) };

			GameObject ui = Build.Make("UI Root");
			ui.AddComponent<UIPanel>();
			MessageManager messages = Build.Add<MessageManager>("MessageManager", ui.transform);
			messages.Message = MessageBox(ui.transform);

			MenuSheetManager sm = Build.Add<MenuSheetManager>("Sheets", ui.transform);
			gm.SheetManager = sm;
			gm.Sheets = sm.gameObject;
			sm.Overlay = Overlay("Overlay", ui.transform, Color.white);
			sm.BlackOverlay = Overlay("BlackOverlay", ui.transform, Color.black);
			sm.Notification = Notification(ui.transform);

			DepotConfigurator depot = Build.Add<DepotConfigurator>("Depot", (Transform)null);
			depot.DepotAudios = new[] { depot.gameObject.AddComponent<AudioSource>() };
			// Passing true includes inactive components, which is needed because the prefab sits
			// under the inactive asset root. With the current catalogue this makes the Coffee and
			// Workshop objects.
			foreach (DepotProperties part in gm.GameDataPrefab.GetComponentsInChildren<DepotProperties>(true))
			{
				// Built inactive, so Finish leaves each part hidden. Its Sign stays unseen until
				// the part itself is switched on.
				GameObject o = Build.Make(part.ObjectName[0], depot, false);
				Build.Add<TMPro.TextMeshPro>("Sign", o).text = part.Name;
			}

			var menu = new MenuBuilder(gm, sm, depot, cam);
			// The sheets must be made before Finish, or their objects would stay inactive.
			menu.Sheets();
			Build.Finish();
		}

		public static MessageUI MessageBox(Transform parent)
		{
			MessageUI box = Build.Add<MessageUI>("MessageBox", parent, false);
			box.Title = Build.Label("Title", box.transform);
			box.Text = Build.Label("Text", box.transform);
			box.ButtonLbl = Build.Label("Label", Build.Button("OkBtn", box.transform, box, "OnOk").transform);
			Build.Button("CloseBtn", box.transform, box, "OnClose");
			return box;
		}

		public static TweenAlpha Overlay(string name, Transform parent, Color colour)
		{
			UISprite s = Build.Add<UISprite>(name, parent, false);
			s.color = colour;
			TweenAlpha t = s.gameObject.AddComponent<TweenAlpha>();
			// The overlay fades from opaque to clear. The tween starts disabled so it does not run
			// on wake.
			t.from = 1f;
			t.to = 0f;
			t.enabled = false;
			return t;
		}

		public static SSNotification Notification(Transform parent)
		{
			SSNotification n = Build.Add<SSNotification>("Notification", parent);
			n.Placement = ENotificationPlacement.TOP;
			n.gameObject.AddComponent<UILabel>();
			TweenPosition t = n.gameObject.AddComponent<TweenPosition>();
			// The notification tween lasts 0.3 seconds and stays idle until enabled.
			t.duration = 0.3f;
			t.enabled = false;
			return n;
		}

		// A dialog that fades in and out (TweenAlpha on its object), hidden until shown.
		public static T Dialog<T>(string name, Transform parent) where T : MonoBehaviour
		{
			T d = Build.Add<T>(name, parent, false);
			TweenAlpha t = d.gameObject.AddComponent<TweenAlpha>();
			t.from = 0f;
			t.to = 1f;
			t.duration = 0.3f;
			t.enabled = false;
			return d;
		}
	}
}

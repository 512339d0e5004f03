// The scenes of the game, each a builder that makes what the scene file holds (see Build), registered by name.
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
	public static partial class Scenes
	{
		public static void Register()
		{
			SceneManager.AddScene("Intro", Intro);
			SceneManager.AddScene("LevelLoader", LevelLoader);
			SceneManager.AddScene("Menu", Menu);
			SceneManager.AddScene("IW_World", World);
		}

		public static Camera MainCamera(Transform parent = null)
		{
			Camera cam = Build.Add<Camera>("Main Camera", parent);
			cam.tag = "MainCamera";
			cam.gameObject.AddComponent<AudioListener>();
			return cam;
		}

		// The intro: the studio logo animation, whose end raises IntroManager.OnIntroFinished, and the EAS tween.
		public static void Intro()
		{
			MainCamera();
			IntroManager intro = Build.Add<IntroManager>("IntroManager");
			UISprite logo = Build.Add<UISprite>("EAS", intro);
			intro.EasTween = logo.gameObject.AddComponent<TweenAlpha>();
			intro.EasTween.from = 0f;
			intro.EasTween.to = 1f;
			intro.EasTween.duration = 1f;
			intro.EasTween.enabled = false;
			intro.EasTween.onFinished.Add(new EventDelegate(intro, "OnEASFinished"));
			ClipEvent end = intro.gameObject.AddComponent<ClipEvent>();
			end.At = 3f;
			end.Message = "OnIntroFinished";
			Build.Finish();
		}

		// The loading screen: progress, a hint and the accident scene (an IWPatient) in the background.
		public static void LevelLoader()
		{
			MainCamera();
			LevelLoader loader = Build.Add<LevelLoader>("LevelLoader");
			loader.ProgressLabel = Build.Label("ProgressLabel", loader.transform);
			loader.Hint = Build.Label("Hint", loader.transform);
			loader.HintTexts = new[]
			{
				"Stop next to the patient to pick them up.",
				"Watch your fuel: refuel at a fuel station or call for help.",
				"Switch on the beacons and traffic makes way.",
				"A clean ambulance earns more respect. Visit the car wash!"
			};
			loader.LoadingLight = Build.Add<Light>("LoadingLight", loader);
			loader.Emergency = Patient("Emergency", loader.transform);
			Build.Finish();
		}

		// An accident site: the patient, two crashed vehicles and the pickup trigger with its marker.
		public static IWPatient Patient(string name, Transform parent)
		{
			IWPatient p = Build.Add<IWPatient>(name, parent);
			p.ColorData = Colours();
			p.Patient = Build.Make("Patient", p);
			p.PatientRenderer = p.Patient.AddComponent<SkinnedMeshRenderer>();
			p.PatientRenderer.sharedMaterials = new Material[2];
			p.Vehicles = new Renderer[2];
			for (int i = 0; i < p.Vehicles.Length; i++)
			{
				p.Vehicles[i] = Build.Add<MeshRenderer>("Vehicle" + i, p);
				p.Vehicles[i].sharedMaterials = new[] { Build.Material("Body"), null };
			}
			GameObject trigger = Build.Make("Trigger", p);
			trigger.AddComponent<BoxCollider>().isTrigger = true;
			trigger.AddComponent<PatientTriggerHelper>();
			trigger.AddComponent<ParticleSystem>();
			trigger.AddComponent<ParticleSystemRenderer>();
			Build.Add<MeshRenderer>("Marker", trigger.transform);
			return p;
		}

		private static AccidentColorData _colours;

		public static AccidentColorData Colours()
		{
			if (_colours == null)
			{
				_colours = Build.Asset<AccidentColorData>("AccidentColors");
				_colours.VehicleMaterials = new[] { Build.Material("Red"), Build.Material("Blue"), Build.Material("Silver") };
				_colours.Clothes = new[] { Build.Material("Jeans"), Build.Material("Suit") };
				_colours.Skins = new[] { Build.Material("Skin1"), Build.Material("Skin2") };
			}
			return _colours;
		}
	}

	// An animation event: sends its message to the object's scripts once the clip has played for `At` seconds.
	public class ClipEvent : MonoBehaviour
	{
		public float At;
		public string Message;
		private float _time;

		private void Update()
		{
			_time += Time.deltaTime;
			if (_time >= At && Message != null)
			{
				string m = Message;
				Message = null;
				SendMessage(m, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}

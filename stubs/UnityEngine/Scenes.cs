// Stand-in for UnityEngine.SceneManagement (scenes are builder functions registered by the host) and AsyncOperation
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal string SceneName;

		public float progress { get; internal set; }
		public bool isDone { get; internal set; }
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		static readonly Dictionary<string, System.Action> _builders = new Dictionary<string, System.Action>(System.StringComparer.OrdinalIgnoreCase);
		static readonly List<AsyncOperation> _loading = new List<AsyncOperation>();
		static string _active = "";
		static string _pending;

		internal static bool Loading { get; private set; }

		// Host-facing: registers the function that builds a scene's objects
		public static void AddScene(string name, System.Action build) => _builders[name] = build;

		public static Scene GetActiveScene() => new Scene { name = _active };

		public static void LoadScene(string sceneName)
		{
			if (Known(sceneName))
			{
				_pending = sceneName;
			}
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			if (!Known(sceneName))
			{
				return null;
			}
			var op = new AsyncOperation { SceneName = sceneName };
			_loading.Add(op);
			return op;
		}

		static bool Known(string sceneName)
		{
			if (sceneName != null && _builders.ContainsKey(sceneName))
			{
				return true;
			}
			Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
			return false;
		}

		// At the end of a frame: asynchronous loads advance (0.3 a frame up to 0.9, then the switch), a pending load happens
		internal static void ProcessLoads()
		{
			foreach (AsyncOperation op in _loading.ToList())
			{
				if (op.progress < 0.9f)
				{
					op.progress = Mathf.Min(0.9f, op.progress + 0.3f);
				}
				else
				{
					_loading.Remove(op);
					Load(op.SceneName);
					op.progress = 1f;
					op.isDone = true;
				}
			}
			if (_pending != null)
			{
				string name = _pending;
				_pending = null;
				Load(name);
			}
		}

		static void Load(string sceneName)
		{
			// Kept: DontDestroyOnLoad objects, and those marked HideAndDontSave, which are no part of a scene
			foreach (GameObject go in Engine.LiveObjects().Where(go => go.transform.parent == null && !go._dontDestroy && go.hideFlags != HideFlags.HideAndDontSave))
			{
				Engine.DestroyNow(go, true);
			}
			_active = _builders.Keys.First(k => string.Equals(k, sceneName, System.StringComparison.OrdinalIgnoreCase));
			Loading = true;
			try
			{
				_builders[sceneName]();
			}
			finally
			{
				Loading = false;
			}
			foreach (MonoBehaviour mb in Engine.Behaviours.ToList())
			{
				Engine.Refresh(mb);
			}
		}

		internal static void Reset()
		{
			_loading.Clear();
			_pending = null;
			_active = "";
			Loading = false;
		}
	}
}

// Stand-in for UnityEngine (Unity engine core): the player loop (EngineLoop), object registry, messages sent by name, destruction
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;
using Type = System.Type;

namespace UnityEngine
{
	// Host-facing: the frame loop that the Unity player runs
	public static class EngineLoop
	{
		public static bool QuitRequested { get; set; }

		public static void Reset()
		{
			foreach (GameObject go in Engine.Objects)
			{
				go._destroyed = true;
				foreach (Component c in go._components)
				{
					c._destroyed = true;
				}
			}
			Engine.Objects.Clear();
			Engine.Behaviours.Clear();
			Engine.Colliders.Clear();
			Engine.Bodies.Clear();
			Engine.DestroyQueue.Clear();
			Engine.Hold = 0;
			Coroutines.All.Clear();
			Physics.Reset();
			SceneManager.Reset();
			Time.Reset();
			Input.Reset();
			PlayerPrefs.Reset();
			Application.Reset();
			AudioListener.pause = false;
			Random.Reset();
			QuitRequested = false;
		}

		public static void Frame(float dt)
		{
			Time.BeginFrame(dt);
			Engine.StartPass();
			while (Time.NextFixedStep())
			{
				Engine.Broadcast("FixedUpdate");
				Physics.Simulate(Time.fixedDeltaTime);
			}
			Time.EndFixedSteps();
			Engine.StartPass();
			Engine.Broadcast("Update");
			Coroutines.Run(false);
			Engine.Broadcast("LateUpdate");
			Coroutines.Run(true);
			Engine.ProcessDestroyQueue();
			SceneManager.ProcessLoads();
			if (QuitRequested && !Application._quitSent)
			{
				Application._quitSent = true;
				Engine.Broadcast("OnApplicationQuit", true);
				PlayerPrefs.Save();
			}
			Input.EndFrame();
			Engine.Compact();
		}

		// OnApplicationPause(bool) to every behaviour of the active objects, as when the app goes to or comes from the background
		public static void SendApplicationPause(bool paused) => Engine.Broadcast("OnApplicationPause", true, paused);
	}

	internal static class Engine
	{
		internal static readonly List<GameObject> Objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
		internal static readonly List<Collider> Colliders = new List<Collider>();
		internal static readonly List<Rigidbody> Bodies = new List<Rigidbody>();
		internal static readonly List<Object> DestroyQueue = new List<Object>();
		internal static int Hold;

		internal static IEnumerable<GameObject> LiveObjects() => Objects.Where(go => !go._destroyed).ToList();

		internal static IEnumerable<Object> FindObjects(Type type)
		{
			if (type == typeof(GameObject))
			{
				return LiveObjects().Where(go => go.activeInHierarchy);
			}
			return LiveObjects().Where(go => go.activeInHierarchy).SelectMany(go => go._components).Where(c => type.IsInstanceOfType(c) && !c._destroyed);
		}

		// Brings a behaviour's messages in line with its state: Awake once its object is active, OnEnable/OnDisable as it becomes (in)active
		internal static void Refresh(MonoBehaviour mb)
		{
			if (Hold > 0 || SceneManager.Loading || mb._destroyed)
			{
				return;
			}
			bool active = mb._gameObject.activeInHierarchy;
			if (active && !mb._awoken)
			{
				mb._awoken = true;
				Messages.Send(mb, "Awake");
				if (mb._destroyed)
				{
					return;
				}
				active = mb._gameObject.activeInHierarchy;
			}
			bool on = active && mb._enabled;
			if (on && !mb._onEnableSent)
			{
				mb._onEnableSent = true;
				Messages.Send(mb, "OnEnable");
			}
			else if (!on && mb._onEnableSent)
			{
				mb._onEnableSent = false;
				Messages.Send(mb, "OnDisable");
			}
		}

		internal static void RefreshTree(GameObject go)
		{
			foreach (MonoBehaviour mb in go._components.OfType<MonoBehaviour>().ToList())
			{
				Refresh(mb);
			}
			foreach (Transform child in go.transform._children.ToList())
			{
				RefreshTree(child.gameObject);
			}
		}

		// After SetActive or a change of parent: messages, and the end of the coroutines of what went inactive
		internal static void HierarchyChanged(GameObject go, bool wasActive)
		{
			if (wasActive == go.activeInHierarchy)
			{
				return;
			}
			if (wasActive)
			{
				foreach (Transform t in Subtree(go.transform))
				{
					Coroutines.Stop(t.gameObject);
				}
			}
			RefreshTree(go);
		}

		internal static IEnumerable<Transform> Subtree(Transform t)
		{
			yield return t;
			foreach (Transform child in t._children.ToList())
			{
				foreach (Transform d in Subtree(child))
				{
					yield return d;
				}
			}
		}

		internal static void StartPass()
		{
			foreach (MonoBehaviour mb in Behaviours.ToList())
			{
				if (!mb._started && Runs(mb))
				{
					mb._started = true;
					Messages.Send(mb, "Start");
				}
			}
		}

		static bool Runs(MonoBehaviour mb) => !mb._destroyed && mb._enabled && mb._awoken && mb._gameObject.activeInHierarchy;

		internal static void Broadcast(string message, bool evenDisabled = false, object arg = null)
		{
			foreach (MonoBehaviour mb in Behaviours.ToList())
			{
				if (evenDisabled ? !mb._destroyed && mb._gameObject.activeInHierarchy : Runs(mb) && mb._started)
				{
					Messages.Send(mb, message, arg);
				}
			}
		}

		internal static void QueueDestroy(Object obj)
		{
			if (Object.Alive(obj))
			{
				DestroyQueue.Add(obj);
			}
		}

		// At the end of the frame, as Unity destroys
		internal static void ProcessDestroyQueue()
		{
			while (DestroyQueue.Count > 0)
			{
				Object obj = DestroyQueue[0];
				DestroyQueue.RemoveAt(0);
				DestroyNow(obj, true);
			}
		}

		internal static void DestroyNow(Object obj, bool messages)
		{
			if (!Object.Alive(obj))
			{
				return;
			}
			if (obj is GameObject go)
			{
				List<Transform> tree = Subtree(go.transform).ToList();
				var behaviours = tree.SelectMany(t => t.gameObject._components.OfType<MonoBehaviour>()).ToList();
				if (messages)
				{
					foreach (MonoBehaviour mb in behaviours.Where(b => b._onEnableSent))
					{
						mb._onEnableSent = false;
						Messages.Send(mb, "OnDisable");
					}
					foreach (MonoBehaviour mb in behaviours.Where(b => b._awoken))
					{
						Messages.Send(mb, "OnDestroy");
					}
				}
				go.transform._parent?._children.Remove(go.transform);
				foreach (Transform t in tree)
				{
					t.gameObject._destroyed = true;
					Coroutines.Stop(t.gameObject);
					foreach (Component c in t.gameObject._components)
					{
						c._destroyed = true;
					}
				}
			}
			else if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not allowed.");
			}
			else if (obj is Component c)
			{
				if (c is MonoBehaviour mb && messages)
				{
					if (mb._onEnableSent)
					{
						mb._onEnableSent = false;
						Messages.Send(mb, "OnDisable");
					}
					if (mb._awoken)
					{
						Messages.Send(mb, "OnDestroy");
					}
				}
				c._destroyed = true;
				c._gameObject._components.Remove(c);
				Coroutines.All.RemoveAll(r => r.Owner == c);
			}
			else
			{
				obj._destroyed = true;
			}
		}

		internal static void Compact()
		{
			Objects.RemoveAll(go => go._destroyed);
			Behaviours.RemoveAll(mb => mb._destroyed);
			Colliders.RemoveAll(c => c._destroyed);
			Bodies.RemoveAll(b => b._destroyed);
		}
	}

	// Unity's messages: a method of that name, public or not, the most derived declaration; exceptions are logged as Unity does
	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<(Type, string, Type), MethodInfo> _cache = new Dictionary<(Type, string, Type), MethodInfo>();

		internal static MethodInfo Find(Type type, string name, object arg)
		{
			Type argType = arg?.GetType() ?? typeof(void);
			if (_cache.TryGetValue((type, name, argType), out MethodInfo found))
			{
				return found;
			}
			for (Type k = type; k != null && k != typeof(MonoBehaviour); k = k.BaseType)
			{
				MethodInfo[] named = k.GetMethods(Flags).Where(m => m.Name == name && !m.IsGenericMethodDefinition).ToArray();
				found = named.FirstOrDefault(m => m.GetParameters().Length == 1 && arg != null && m.GetParameters()[0].ParameterType.IsInstanceOfType(arg))
					?? named.FirstOrDefault(m => m.GetParameters().Length == 0);
				if (found != null)
				{
					break;
				}
			}
			return _cache[(type, name, argType)] = found;
		}

		internal static bool Send(MonoBehaviour mb, string name, object arg = null)
		{
			MethodInfo m = Find(mb.GetType(), name, arg);
			if (m == null)
			{
				return false;
			}
			try
			{
				object result = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
				// Any message whose method returns IEnumerator is run as a coroutine here, Update
				// included; Unity runs only some messages, such as Start, as coroutines.
				if (result is IEnumerator routine && mb._gameObject.activeInHierarchy)
				{
					mb.StartCoroutine(routine);
				}
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			return true;
		}
	}
}

// Scene-building toolkit: what the Unity editor's scene files hold, made in code. Objects are made inactive
// and woken together by Finish(), so every inspector field is set before Awake runs, as when a scene loads.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	public static class Build
	{
		private static readonly List<KeyValuePair<GameObject, bool>> _made = new List<KeyValuePair<GameObject, bool>>();
		private static GameObject _assets;

		public static GameObject Make(string name, Transform parent = null, bool active = true)
		{
			var go = new GameObject(name);
			go.SetActive(false);
			if (parent != null)
			{
				go.transform.SetParent(parent, false);
			}
			_made.Add(new KeyValuePair<GameObject, bool>(go, active));
			return go;
		}

		public static GameObject Make(string name, Component parent, bool active = true)
		{
			return Make(name, parent.transform, active);
		}

		public static GameObject Make(string name, GameObject parent, bool active = true)
		{
			return Make(name, parent.transform, active);
		}

		public static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
		{
			return Make(name, parent, active).AddComponent<T>();
		}

		public static T Add<T>(string name, Component parent, bool active = true) where T : Component
		{
			return Make(name, parent.transform, active).AddComponent<T>();
		}

		public static T Add<T>(string name, GameObject parent, bool active = true) where T : Component
		{
			return Make(name, parent.transform, active).AddComponent<T>();
		}

		// Wakes what was made, in the order it was made (a parent before its children).
		public static void Finish()
		{
			var made = _made.ToArray();
			_made.Clear();
			foreach (var pair in made)
			{
				if (pair.Key != null)
				{
					pair.Key.SetActive(pair.Value);
				}
			}
		}

		// Prefabs and other assets live under one inactive root that survives scene loads; nothing in it wakes.
		public static Transform Assets
		{
			get
			{
				if (_assets == null)
				{
					_assets = new GameObject("[Assets]");
					_assets.SetActive(false);
					UnityEngine.Object.DontDestroyOnLoad(_assets);
					Prefabs.Clear();
				}
				return _assets.transform;
			}
		}

		public static readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();

		public static GameObject Prefab(string name, Action<GameObject> make)
		{
			Transform root = Assets;
			GameObject go;
			if (!Prefabs.TryGetValue(name, out go) || go == null)
			{
				go = Make(name, root);
				Prefabs[name] = go;
				make(go);
			}
			return go;
		}

		public static UILabel Label(string name, Component parent, string text = "")
		{
			UILabel l = Add<UILabel>(name, parent.transform);
			l.text = text;
			return l;
		}

		// A button whose onClick runs target.method, as the editor wires it.
		public static UIButton Button(string name, Component parent, MonoBehaviour target, string method, bool active = true)
		{
			UIButton b = Add<UIButton>(name, parent.transform, active);
			if (target != null)
			{
				b.onClick.Add(new EventDelegate(target, method));
			}
			return b;
		}

		public static UIToggle Toggle(string name, Component parent, MonoBehaviour target, string method, int group = 0)
		{
			UIToggle t = Add<UIToggle>(name, parent.transform);
			t.group = group;
			if (target != null)
			{
				t.onChange.Add(new EventDelegate(target, method));
			}
			return t;
		}

		public static T Asset<T>(string name) where T : ScriptableObject
		{
			T a = ScriptableObject.CreateInstance<T>();
			a.name = name;
			return a;
		}

		public static Material Material(string name)
		{
			return new Material(Shader.Find("Standard")) { name = name };
		}
	}
}

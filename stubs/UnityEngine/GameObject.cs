// Stand-in for UnityEngine (Unity engine core): GameObject, Component, Behaviour, MonoBehaviour, SendMessageOptions
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Type = System.Type;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal bool _activeSelf = true;
		internal bool _dontDestroy;
		readonly Transform _transform;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			_transform = new Transform();
			_transform._gameObject = this;
			_components.Add(_transform);
			Engine.Objects.Add(this);
		}

		public Transform transform => _transform;
		public GameObject gameObject => this;
		/// <summary>
		/// Any string is taken as a tag here; Unity throws when a tag is set that is not defined in
		/// the project's tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Any int is taken here; Unity accepts only layers 0 to 31 and rejects others.
		/// </summary>
		public int layer { get; set; }

		public bool activeSelf => _activeSelf;
		public bool activeInHierarchy => _activeSelf && !_destroyed && (_transform._parent == null || _transform._parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (_activeSelf == value || _destroyed)
			{
				return;
			}
			bool was = activeInHierarchy;
			_activeSelf = value;
			Engine.HierarchyChanged(this, was);
		}

		public T AddComponent<T>() where T : Component
		{
			Component c = AddComponentInternal(typeof(T), true);
			if (c is MonoBehaviour mb)
			{
				Engine.Refresh(mb);
			}
			return (T)c;
		}

		internal Component AddComponentInternal(Type type, bool enabled)
		{
			var c = (Component)System.Activator.CreateInstance(type, true);
			c._gameObject = this;
			_components.Add(c);
			if (c is Collider col)
			{
				Engine.Colliders.Add(col);
			}
			else if (c is Rigidbody rb)
			{
				Engine.Bodies.Add(rb);
			}
			else if (c is Behaviour b)
			{
				b._enabled = enabled;
				if (b is MonoBehaviour mb)
				{
					Engine.Behaviours.Add(mb);
				}
			}
			return c;
		}

		public T GetComponent<T>() => (T)(object)Own(typeof(T)).FirstOrDefault();
		IEnumerable<Component> Own(Type type) => _components.Where(c => type.IsInstanceOfType(c) && !c._destroyed);
		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)InChildren(typeof(T), includeInactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => InChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		public Component[] GetComponentsInChildren(Type type) => InChildren(type, false).ToArray();

		// Only on active objects, as Unity does
		public T GetComponentInParent<T>()
		{
			for (Transform t = _transform; t != null; t = t._parent)
			{
				Component c = t.gameObject.activeInHierarchy ? t.gameObject.Own(typeof(T)).FirstOrDefault() : null;
				if (c != null)
				{
					return (T)(object)c;
				}
			}
			return default;
		}

		IEnumerable<Component> InChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
			{
				yield break;
			}
			foreach (Component c in Own(type))
			{
				yield return c;
			}
			foreach (Transform child in _transform._children.ToList())
			{
				if (includeInactive || child.gameObject._activeSelf)
				{
					foreach (Component c in child.gameObject.InChildren(type, includeInactive))
					{
						yield return c;
					}
				}
			}
		}

		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!activeInHierarchy)
			{
				return;
			}
			bool received = false;
			foreach (MonoBehaviour mb in _components.OfType<MonoBehaviour>().ToList())
			{
				received |= Messages.Send(mb, methodName, value);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public static GameObject Find(string name)
		{
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in Engine.LiveObjects())
			{
				if (go.activeInHierarchy && Matches(go.transform, parts, name.StartsWith("/")))
				{
					return go;
				}
			}
			return null;
		}

		static bool Matches(Transform t, string[] parts, bool rooted)
		{
			for (int i = parts.Length - 1; i >= 0; i--, t = t._parent)
			{
				if (t == null || t.name != parts[i])
				{
					return false;
				}
			}
			return !rooted || t == null;
		}
	}

	public class Component : Object
	{
		internal GameObject _gameObject;

		public GameObject gameObject => _gameObject;
		public Transform transform => _gameObject?.transform;
		public string tag { get => _gameObject.tag; set => _gameObject.tag = value; }
		public override string name { get => _gameObject.name; set => _gameObject.name = value; }

		public T GetComponent<T>() => _gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() => _gameObject.GetComponentInChildren<T>();
		public T GetComponentInChildren<T>(bool includeInactive) => _gameObject.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>() => _gameObject.GetComponentsInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive) => _gameObject.GetComponentsInChildren<T>(includeInactive);
		public Component[] GetComponentsInChildren(Type type) => _gameObject.GetComponentsInChildren(type);
		public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();
		public void SendMessage(string methodName, SendMessageOptions options) => _gameObject.SendMessage(methodName, options);
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;

		public bool enabled
		{
			get => _enabled;
			set
			{
				if (_enabled != value)
				{
					_enabled = value;
					if (this is MonoBehaviour mb && Alive(mb))
					{
						Engine.Refresh(mb);
					}
				}
			}
		}

		public bool isActiveAndEnabled => _enabled && _gameObject != null && _gameObject.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool _awoken;
		internal bool _onEnableSent;
		internal bool _started;

		public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine);
		public void StopAllCoroutines() => Coroutines.All.ForEach(c => c.Done |= c.Owner == this);
	}
}

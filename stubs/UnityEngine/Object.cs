// Stand-in for UnityEngine (Unity engine core): Object (Unity's null semantics, Destroy, Instantiate, Find), HideFlags
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Type = System.Type;

namespace UnityEngine
{
	[System.Flags]
	public enum HideFlags
	{
		None = 0,
		HideAndDontSave = 61
	}

	public class Object
	{
		static int _nextId;
		readonly int _id = ++_nextId;
		string _name = "";
		internal bool _destroyed;

		public virtual string name { get => _name; set => _name = value; }
		public HideFlags hideFlags { get; set; }
		public int GetInstanceID() => _id;
		public override string ToString() => name + " (" + GetType().FullName + ")";

		internal static bool Alive(Object o) => (object)o != null && !o._destroyed;
		public static implicit operator bool(Object o) => Alive(o);
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = !Alive(a), bNull = !Alive(b);
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object other) => other is Object o ? this == o : other == null && !Alive(this);
		public override int GetHashCode() => _id;

		public static void Destroy(Object obj) => Engine.QueueDestroy(obj);
		public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj, true);
		public static void DestroyObject(Object obj) => Destroy(obj);

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (Alive(go))
			{
				go.transform.root.gameObject._dontDestroy = true;
			}
		}

		public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindObjects(typeof(T)).Cast<T>().ToArray();

		public static Object Instantiate(Object original) => Cloner.Clone(original, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
	}

	// Instantiate: copies a GameObject hierarchy (or any other Object) the way Unity's serialiser does
	internal static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, FieldInfo[]> _fieldCache = new Dictionary<Type, FieldInfo[]>();

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!Object.Alive(original))
			{
				throw new System.ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			var map = new Dictionary<Object, Object>();
			if (srcGo == null)
			{
				Object copy = (Object)System.Activator.CreateInstance(original.GetType(), true);
				map[original] = copy;
				CopyFields(original, copy, map);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Transform src = srcGo.transform;
			GameObject root;
			Engine.Hold++;
			try
			{
				root = CloneTree(srcGo, map);
				root.name = srcGo.name + "(Clone)";
				foreach (KeyValuePair<Object, Object> pair in map.ToList())
				{
					if (pair.Key is Component c && !(c is Transform))
					{
						CopyFields(c, pair.Value, map);
					}
				}
				root.transform.position = position ?? src.position;
				root.transform.rotation = rotation ?? src.rotation;
			}
			finally
			{
				Engine.Hold--;
			}
			Engine.RefreshTree(root);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name);
			go._activeSelf = src._activeSelf;
			go.tag = src.tag;
			go.layer = src.layer;
			go.hideFlags = src.hideFlags;
			go.transform.SetLocal(src.transform.localPosition, src.transform.localRotation);
			map[src] = go;
			map[src.transform] = go.transform;
			foreach (Component c in src._components)
			{
				if (!(c is Transform) && Object.Alive(c))
				{
					map[c] = go.AddComponentInternal(c.GetType(), c is Behaviour b ? b._enabled : true);
				}
			}
			foreach (Transform child in src.transform._children)
			{
				CloneTree(child.gameObject, map).transform.SetParent(go.transform, false);
			}
			return go;
		}

		static FieldInfo[] GetFields(Type type)
		{
			if (!_fieldCache.TryGetValue(type, out FieldInfo[] fields))
			{
				var list = new List<FieldInfo>();
				for (Type k = type; k != null && k != typeof(MonoBehaviour) && k != typeof(Behaviour) && k != typeof(Component) && k != typeof(Object) && k != typeof(object); k = k.BaseType)
				{
					bool engine = IsEngineType(k);
					foreach (FieldInfo f in k.GetFields(Fields))
					{
						if (f.IsInitOnly || f.IsDefined(typeof(System.NonSerializedAttribute)))
						{
							continue;
						}
						if (engine || ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && IsSerializable(f.FieldType)))
						{
							list.Add(f);
						}
					}
				}
				_fieldCache[type] = fields = list.ToArray();
			}
			return fields;
		}

		static bool IsEngineType(Type t) => t.Assembly == typeof(Object).Assembly && t.Namespace != null && t.Namespace.StartsWith("UnityEngine");

		static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsEngineType(t))
			{
				return true;
			}
			if (t.IsArray)
			{
				return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				return IsSerializable(t.GetGenericArguments()[0]);
			}
			return t.IsDefined(typeof(System.SerializableAttribute), false) && !typeof(System.Delegate).IsAssignableFrom(t) && !t.IsGenericType;
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in GetFields(src.GetType()))
			{
				f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
			}
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			switch (v)
			{
				case null:
					return null;
				case Object o:
					return map.TryGetValue(o, out Object copy) ? copy : o;
				case string _:
					return v;
				case System.Array a:
					var arr = System.Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++)
					{
						arr.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
					}
					return arr;
				case IList l when v.GetType().IsGenericType:
					var list = (IList)System.Activator.CreateInstance(v.GetType());
					foreach (object item in l)
					{
						list.Add(CopyValue(item, map, depth + 1));
					}
					return list;
				case IDictionary d when v.GetType().IsGenericType:
					var dict = (IDictionary)System.Activator.CreateInstance(v.GetType());
					foreach (DictionaryEntry e in d)
					{
						dict[e.Key] = CopyValue(e.Value, map, depth + 1);
					}
					return dict;
			}
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || depth > 10 || !t.IsDefined(typeof(System.SerializableAttribute), false) || (t.IsValueType && IsEngineType(t)))
			{
				return v;
			}
			object clone = t.IsValueType ? v : t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? System.Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			foreach (FieldInfo f in GetFields(t))
			{
				f.SetValue(clone, CopyValue(f.GetValue(v), map, depth + 1));
			}
			return clone;
		}
	}
}

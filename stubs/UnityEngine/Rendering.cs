// Stand-in for UnityEngine (Unity engine core): renderers, materials, meshes, cameras, lights, particles — plain state, nothing is drawn
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode
	{
		Off,
		On
	}
}

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();
		static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();

		/// <summary>
		/// Any name gives a shader here, made and kept on first request, unlike Unity, where Find
		/// returns null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name)
		{
			if (!_shaders.TryGetValue(name, out Shader s))
			{
				_shaders[name] = s = new Shader { name = name };
			}
			return s;
		}

		public static int PropertyToID(string name)
		{
			if (!_ids.TryGetValue(name, out int id))
			{
				_ids[name] = id = _ids.Count + 1;
			}
			return id;
		}
	}

	public class Texture : Object
	{
	}

	public class Material : Object
	{
		Dictionary<int, object> _values = new Dictionary<int, object>();

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			name = source.name;
			CopyPropertiesFromMaterial(source);
		}

		public Shader shader { get; set; }
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

		public void CopyPropertiesFromMaterial(Material mat)
		{
			shader = mat.shader;
			_values = new Dictionary<int, object>(mat._values);
		}

		T Get<T>(int id) => _values.TryGetValue(id, out object v) && v is T t ? t : default;
		public void SetColor(int nameID, Color value) => _values[nameID] = value;
		public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
		public Color GetColor(int nameID) => Get<Color>(nameID);
		public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
		public void SetFloat(int nameID, float value) => _values[nameID] = value;
		public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
		public float GetFloat(int nameID) => Get<float>(nameID);
		public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
		public void SetTexture(int nameID, Texture value) => _values[nameID] = value;
		public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
		public Texture GetTexture(int nameID) => Get<Texture>(nameID);
		public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
	}

	public class Mesh : Object
	{
	}

	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public bool receiveShadows = true;
		public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
		Material[] _materials = new Material[0];
		[System.NonSerialized] bool _instanced;

		public Material[] sharedMaterials { get => (Material[])_materials.Clone(); set => _materials = (Material[])(value ?? new Material[0]).Clone(); }

		// As in Unity: reading material gives this renderer its own copy
		public Material material
		{
			get
			{
				if (!_instanced && _materials.Length > 0 && _materials[0] != null)
				{
					_materials[0] = new Material(_materials[0]) { name = _materials[0].name + " (Instance)" };
				}
				_instanced = true;
				return _materials.FirstOrDefault();
			}
			set
			{
				_materials = new[] { value };
				_instanced = true;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public enum ParticleSystemRenderMode
	{
		Billboard,
		Stretch,
		HorizontalBillboard,
		VerticalBillboard,
		Mesh,
		None
	}

	public class ParticleSystemRenderer : Renderer
	{
		public ParticleSystemRenderMode renderMode;
	}

	public enum LightShadows
	{
		None,
		Hard,
		Soft
	}

	public class Flare : Object
	{
	}

	public class Light : Behaviour
	{
		public float intensity = 1f;
		public LightShadows shadows;
		public Flare flare;
		public int cullingMask = -1;
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float farClipPlane = 1000f;

		public static Camera main => Engine.FindObjects(typeof(Camera)).Cast<Camera>().FirstOrDefault(c => c._enabled && c.tag == "MainCamera");

		/// <summary>
		/// Draws nothing in this stub, unlike Unity, which renders the camera's view.
		/// </summary>
		public void Render()
		{
		}
	}

	public enum ParticleSystemStopBehavior
	{
		StopEmittingAndClear,
		StopEmitting
	}

	public struct ParticleCollisionEvent
	{
		public Vector3 intersection { get; internal set; }
	}

	public class ParticleSystem : Component
	{
		public float emissionRate = 10f;
		public float startSpeed = 5f;
		public Color startColor = Color.white;
		internal float _startSizeMultiplier = 1f, _startSpeedMultiplier = 1f, _startLifetimeMultiplier = 1f;

		public MainModule main => new MainModule(this);

		/// <summary>
		/// Does nothing in this stub, unlike Unity, which stops emission and, with
		/// StopEmittingAndClear, also removes the live particles.
		/// </summary>
		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
		{
		}

		/// <summary>
		/// Always empties the list and reports zero events in this stub, whereas Unity fills it
		/// with the system's collisions with that object and returns their count.
		/// </summary>
		public int GetCollisionEvents(GameObject go, List<ParticleCollisionEvent> collisionEvents)
		{
			collisionEvents.Clear();
			return 0;
		}

		// A view on the system: its setters write through, as Unity's modules do
		public struct MainModule
		{
			readonly ParticleSystem _ps;

			internal MainModule(ParticleSystem ps)
			{
				_ps = ps;
			}

			public float startSizeMultiplier { get => _ps._startSizeMultiplier; set => _ps._startSizeMultiplier = value; }
			public float startSpeedMultiplier { get => _ps._startSpeedMultiplier; set => _ps._startSpeedMultiplier = value; }
			public float startLifetimeMultiplier { get => _ps._startLifetimeMultiplier; set => _ps._startLifetimeMultiplier = value; }
		}
	}
}

// Stand-in for UnityEngine (Unity engine core): Resources (files beside the game), TextAsset, ScriptableObject, PlayerPrefs (a file in the data folder), WWW (no network)
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal byte[] _bytes = new byte[0];

		public string text => Encoding.UTF8.GetString(_bytes);
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
		public static ScriptableObject CreateInstance(System.Type type) => (ScriptableObject)System.Activator.CreateInstance(type, true);
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

		// <AppContext.BaseDirectory>/Resources/<path>.<any extension>, read as a TextAsset
		public static Object Load(string path)
		{
			if (_loaded.TryGetValue(path, out Object found))
			{
				return found;
			}
			string full = Path.Combine(System.AppContext.BaseDirectory, "Resources", path);
			string dir = Path.GetDirectoryName(full);
			string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(full) + ".*").FirstOrDefault() : null;
			if (file == null)
			{
				return null;
			}
			// Every file found comes back as a TextAsset holding its raw bytes, whatever its
			// extension, whereas Unity loads images, prefabs and other assets as their own types.
			var asset = new TextAsset { name = Path.GetFileName(path), _bytes = File.ReadAllBytes(file) };
			_loaded[path] = asset;
			return asset;
		}

		public static T Load<T>(string path) where T : Object => Load(path) as T;
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> _values;

		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

		static Dictionary<string, string> Values
		{
			get
			{
				if (_values == null)
				{
					_values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
				}
				return _values;
			}
		}

		public static void SetString(string key, string value) => Values[key] = value ?? "";
		public static string GetString(string key) => GetString(key, "");
		public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out string v) ? v : defaultValue;
		public static bool HasKey(string key) => Values.ContainsKey(key);
		public static void DeleteKey(string key) => Values.Remove(key);

		public static void Save()
		{
			if (_values != null)
			{
				File.WriteAllText(FilePath, JsonSerializer.Serialize(_values, new JsonSerializerOptions { WriteIndented = true }));
			}
		}

		internal static void Reset() => _values = null;
	}

	public class WWW : CustomYieldInstruction
	{
		/// <summary>
		/// The URL, body and headers are ignored and no request is made: the object finishes at
		/// once with a fixed error and empty text, unlike Unity's WWW, which downloads.
		/// </summary>
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
		}

		public override bool keepWaiting => false;
		public string error => "WWW is not available: no network";
		public string text => "";
		public int size => 0;
		public Dictionary<string, string> responseHeaders => new Dictionary<string, string>();
	}
}

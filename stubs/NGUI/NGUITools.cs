// Stand-in for NGUI: NGUITools (sound, children, parent lookup) and NGUIText
// (colours as hex: "RRGGBB", "RRGGBBAA").
using System.Globalization;
using UnityEngine;

public static class NGUITools
{
	/// <summary>
	/// A plain field here; NGUI stores this volume in PlayerPrefs.
	/// </summary>
	public static float soundVolume = 1f;

	static AudioSource _audio;

	public static AudioSource PlaySound(AudioClip clip, float volume)
	{
		volume *= soundVolume;
		if (clip == null || volume <= 0.01f)
			return null;
		// NGUI plays from the AudioListener's object instead and gives null when there is none;
		// here a hidden object of its own plays it.
		if (_audio == null)
		{
			GameObject go = new GameObject("NGUI Sound");
			go.hideFlags = HideFlags.HideAndDontSave;
			Object.DontDestroyOnLoad(go);
			_audio = go.AddComponent<AudioSource>();
		}
		_audio.PlayOneShot(clip, volume);
		return _audio;
	}

	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab);
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.SetParent(parent.transform, false);
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			go.layer = parent.layer;
		}
		return go;
	}

	public static T AddMissingComponent<T>(GameObject go) where T : Component
	{
		T comp = go.GetComponent<T>();
		if (comp == null)
			comp = go.AddComponent<T>();
		return comp;
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null)
			return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null)
				return comp;
		}
		return null;
	}
}

public static class NGUIText
{
	static string Hex(float v) => Mathf.RoundToInt(Mathf.Clamp01(v) * 255f).ToString("X2", CultureInfo.InvariantCulture);

	public static string EncodeColor(Color c) => Hex(c.r) + Hex(c.g) + Hex(c.b);

	public static string EncodeColor32(Color c) => EncodeColor(c) + Hex(c.a);

	// Reads "RRGGBB" at offset; anything else gives white.
	public static Color ParseColor(string text, int offset)
	{
		if (text == null || offset < 0 || text.Length < offset + 6 || !int.TryParse(text.Substring(offset, 6), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out int rgb))
			return Color.white;
		return new Color(((rgb >> 16) & 0xFF) / 255f, ((rgb >> 8) & 0xFF) / 255f, (rgb & 0xFF) / 255f, 1f);
	}
}

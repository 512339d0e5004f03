// Stand-in for HUD Text (NGUI add-on): HUDText keeps the texts added to it until
// they have stayed their time; UIFollowTarget keeps the transform its label follows.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class HUDText : MonoBehaviour
{
	public class Entry
	{
		public string text;
		public Color color;
		public float until;
	}

	public readonly List<Entry> entries = new List<Entry>();

	// Numbers are shown rounded, with their sign.
	public void Add(object obj, Color c, float stayDuration)
	{
		if (!enabled || obj == null)
			return;
		string text = obj is float f ? Mathf.RoundToInt(f).ToString("+0;-0;0", CultureInfo.InvariantCulture) : obj.ToString();
		entries.Add(new Entry { text = text, color = c, until = Time.time + stayDuration });
	}

	void Update()
	{
		entries.RemoveAll(e => e.until < Time.time);
	}
}

public class UIFollowTarget : MonoBehaviour
{
	public Transform target;
}

// Stand-in for NGUI: UIProgressBar and UISlider. `value` is kept in 0..1; a
// change runs `onChange` with `UIProgressBar.current` set (also when set from inside a handler).
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	public static UIProgressBar current;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] float _value = 1f;

	public float value
	{
		get => _value;
		set
		{
			float v = Mathf.Clamp01(value);
			if (_value == v)
				return;
			_value = v;
			UIProgressBar prev = current;
			current = this;
			try
			{
				EventDelegate.Execute(onChange);
			}
			finally
			{
				current = prev;
			}
		}
	}
}

public class UISlider : UIProgressBar
{
}

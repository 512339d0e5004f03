// Stand-in for NGUI: UIToggle. A change of `value` runs `onChange` with
// `UIToggle.current` set; turning on a toggle of a group (group != 0) first turns off the other enabled
// toggles of that group (each runs its own onChange). The "OnClick" message toggles (a group member: on).
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	public static UIToggle current;

	static readonly List<UIToggle> _list = new List<UIToggle>();

	public int group;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] bool _value;

	public bool value
	{
		get => _value;
		set => Set(value);
	}

	void OnEnable()
	{
		if (!_list.Contains(this))
			_list.Add(this);
	}

	void OnDisable()
	{
		_list.Remove(this);
	}

	void OnClick()
	{
		if (enabled)
			value = group != 0 || !_value;
	}

	void Set(bool state)
	{
		if (_value == state)
			return;
		if (state && group != 0)
		{
			_list.RemoveAll(t => t == null);
			foreach (UIToggle t in _list.ToArray())
				if (t != this && t.group == group)
					t.Set(false);
		}
		_value = state;
		UIToggle prev = current;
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

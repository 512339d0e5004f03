// Stand-in for NGUI: EventDelegate, a callback or a target + method name
// (as the editor wires buttons, toggles, sliders and tweens) resolved by reflection.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
	public delegate void Callback();

	public MonoBehaviour target;
	public string methodName;

	Callback _callback;
	MethodInfo _method;

	public EventDelegate()
	{
	}

	public EventDelegate(Callback call)
	{
		_callback = call;
	}

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
	}

	public void Execute()
	{
		if (_callback != null)
		{
			_callback();
			return;
		}
		if (target == null || string.IsNullOrEmpty(methodName))
			return;
		if (_method == null)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			for (System.Type t = target.GetType(); t != null && _method == null; t = t.BaseType)
				_method = t.GetMethod(methodName, flags | BindingFlags.DeclaredOnly);
			if (_method == null)
			{
				Debug.LogWarning("EventDelegate: no method " + methodName + " on " + target.GetType().Name);
				return;
			}
		}
		ParameterInfo[] ps = _method.GetParameters();
		object[] args = new object[ps.Length];
		for (int i = 0; i < ps.Length; i++)
			args[i] = ps[i].HasDefaultValue ? ps[i].DefaultValue : (ps[i].ParameterType.IsValueType ? System.Activator.CreateInstance(ps[i].ParameterType) : null);
		_method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
	}

	// Runs every delegate of the list; one removed by an earlier delegate of the same run is skipped.
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
			return;
		foreach (EventDelegate del in list.ToArray())
			if (del != null && list.Contains(del))
				del.Execute();
	}

	public static void Set(List<EventDelegate> list, EventDelegate del)
	{
		list.Clear();
		list.Add(del);
	}
}

// Stand-in for this game's patch of NGUI: UIHelper, the registry of the controls that are live for touch
// (HUD and driving controls, the buttons of an open popup); cleared at scene start.
using System.Collections.Generic;
using UnityEngine;

public class UIHelper
{
	static UIHelper _instance;

	readonly List<GameObject> _objects = new List<GameObject>();
	readonly Dictionary<UIWidget, bool> _widgets = new Dictionary<UIWidget, bool>();

	public static UIHelper Instance => _instance ??= new UIHelper();

	public void Add(GameObject go)
	{
		if (go != null && !_objects.Contains(go))
			_objects.Add(go);
	}

	public void Add(Component c)
	{
		if (c != null)
			Add(c.gameObject);
	}

	public void Remove(GameObject go) => _objects.Remove(go);

	public void AddWidget(UIWidget w, bool flag = true)
	{
		if (w != null)
			_widgets[w] = flag;
	}

	public void RemoveWidget(UIWidget w)
	{
		if (w != null)
			_widgets.Remove(w);
	}

	// Registers every control (button, toggle, slider, event listener) under root.
	public void AddAll(Transform root, bool includeInactive)
	{
		foreach (UIButton c in root.GetComponentsInChildren<UIButton>(includeInactive))
			Add(c.gameObject);
		foreach (UIToggle c in root.GetComponentsInChildren<UIToggle>(includeInactive))
			Add(c.gameObject);
		foreach (UIProgressBar c in root.GetComponentsInChildren<UIProgressBar>(includeInactive))
			Add(c.gameObject);
		foreach (UIEventListener c in root.GetComponentsInChildren<UIEventListener>(includeInactive))
			Add(c.gameObject);
	}

	public void RemoveAll(Transform root)
	{
		_objects.RemoveAll(go => go == null || go.transform.IsChildOf(root));
		List<UIWidget> gone = new List<UIWidget>();
		foreach (UIWidget w in _widgets.Keys)
			if (w == null || w.transform.IsChildOf(root))
				gone.Add(w);
		foreach (UIWidget w in gone)
			_widgets.Remove(w);
	}

	public void Clear()
	{
		_objects.Clear();
		_widgets.Clear();
	}
}

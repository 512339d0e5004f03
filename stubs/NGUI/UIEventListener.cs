// Stand-in for NGUI: UIEventListener, which hands the "OnClick", "OnPress"(bool),
// "OnDragStart", "OnDrag"(Vector2) and "OnDragEnd" messages of its object to delegates.
using UnityEngine;

/// <summary>
/// Get reuses or adds the listener; each handler passes its object to the delegate, if set.
/// </summary>
public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);

	public VoidDelegate onClick;
	public BoolDelegate onPress;
	public VoidDelegate onDragStart;
	public VectorDelegate onDrag;
	public VoidDelegate onDragEnd;

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null)
			listener = go.AddComponent<UIEventListener>();
		return listener;
	}

	void OnClick() => onClick?.Invoke(gameObject);

	void OnPress(bool isPressed) => onPress?.Invoke(gameObject, isPressed);

	void OnDragStart() => onDragStart?.Invoke(gameObject);

	void OnDrag(Vector2 delta) => onDrag?.Invoke(gameObject, delta);

	void OnDragEnd() => onDragEnd?.Invoke(gameObject);
}

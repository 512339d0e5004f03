// Stand-in for NGUI: UICamera, with this game's patch (`helperLastHit`, the world
// point of the touch, read by the steering wheel). Touches come from the host: Tap, Press and Drag set up
// the touch and send NGUI's messages to the object.
using UnityEngine;

public struct UIHelperHit
{
	public Vector3 point;
}

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 delta;
		public GameObject current;
		public GameObject pressed;
		public GameObject dragged;
	}

	public static MouseOrTouch currentTouch;
	public static UIHelperHit helperLastHit;
	public static bool isDragging;

	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go == null || !go.activeInHierarchy)
			return;
		if (obj == null)
			go.SendMessage(funcName, SendMessageOptions.DontRequireReceiver);
		else
			go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	public static void Tap(GameObject go)
	{
		Touch(go).delta = Vector2.zero;
		Notify(go, "OnClick", null);
	}

	// A press lands on the top edge of the object's widget (its centre when there is no widget).
	public static void Press(GameObject go, bool pressed)
	{
		MouseOrTouch touch = Touch(go);
		touch.delta = Vector2.zero;
		if (pressed)
		{
			UIWidget w = go.GetComponent<UIWidget>();
			helperLastHit.point = w != null ? w.worldCenter + Vector3.up * (w.height * 0.5f * go.transform.lossyScale.y) : go.transform.position;
			touch.pressed = go;
			Notify(go, "OnPress", true);
			return;
		}
		if (isDragging)
		{
			isDragging = false;
			touch.dragged = null;
			Notify(go, "OnDragEnd", null);
		}
		touch.pressed = null;
		Notify(go, "OnPress", false);
	}

	// Moves the touch by delta screen units (the object's world scale turns them into world units).
	public static void Drag(GameObject go, Vector2 delta)
	{
		MouseOrTouch touch = Touch(go);
		touch.delta = delta;
		touch.pos += delta;
		Vector3 scale = go.transform.lossyScale;
		helperLastHit.point += new Vector3(delta.x * scale.x, delta.y * scale.y, 0f);
		if (!isDragging)
		{
			isDragging = true;
			touch.dragged = go;
			Notify(go, "OnDragStart", null);
		}
		Notify(go, "OnDrag", delta);
	}

	static MouseOrTouch Touch(GameObject go)
	{
		if (currentTouch == null)
			currentTouch = new MouseOrTouch();
		currentTouch.current = go;
		return currentTouch;
	}
}

// Stand-in for NGUI: UICamera, with this game's patch (`helperLastHit`, the world
// point of the touch, read by the steering wheel). Touches come from the host: Tap, Press and Drag move
// that point and send NGUI's messages to the object.
using UnityEngine;

public struct UIHelperHit
{
	public Vector3 point;
}

public class UICamera : MonoBehaviour
{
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
		Notify(go, "OnClick", null);
	}

	// A press lands on the top edge of the object's widget (its centre when there is no widget).
	public static void Press(GameObject go, bool pressed)
	{
		if (pressed)
		{
			UIWidget w = go.GetComponent<UIWidget>();
			helperLastHit.point = w != null ? w.worldCenter + Vector3.up * (w.height * 0.5f) : go.transform.position;
			Notify(go, "OnPress", true);
			return;
		}
		if (isDragging)
		{
			isDragging = false;
			Notify(go, "OnDragEnd", null);
		}
		Notify(go, "OnPress", false);
	}

	// Moves the touch by delta screen units (one world unit each).
	public static void Drag(GameObject go, Vector2 delta)
	{
		helperLastHit.point += new Vector3(delta.x, delta.y, 0f);
		if (!isDragging)
		{
			isDragging = true;
			Notify(go, "OnDragStart", null);
		}
		Notify(go, "OnDrag", delta);
	}
}

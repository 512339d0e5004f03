/*
 * The minimap: a camera over the world, on this object, that Show switches on and off. While the
 * world loads, Progress tells how far it has come, in percent. The minimap moves with the world
 * when the floating origin shifts it.
 */
using UnityEngine;

public class IWMinimap : MonoBehaviour
{
	private static IWMinimap _instance;
	private Camera _camera;

	public static IWMinimap Instance
	{
		get { return _instance; }
	}

	public int Progress
	{
		get { return IWManager.Instance.Progress; }
	}

	void Awake()
	{
		_instance = this;
		_camera = GetComponent<Camera>();
	}

	public void Show(bool show)
	{
		_camera.enabled = show;
	}

	public bool IsVisible()
	{
		return _camera.enabled;
	}

	public void SetMapShift(Vector3 shift)
	{
		transform.position += shift;
	}
}

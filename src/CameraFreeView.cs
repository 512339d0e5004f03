/*
 * First-person camera: it keeps to Target, a driving-camera mount inside Controller, the
 * vehicle. Reset puts it there at once.
 */
using UnityEngine;

public class CameraFreeView : MonoBehaviour
{
	public Transform Target;
	public CarController Controller;

	public void Reset()
	{
		LateUpdate();
	}

	void LateUpdate()
	{
		if (!Target)
			return;

		transform.position = Target.position;
		transform.rotation = Target.rotation;
	}
}

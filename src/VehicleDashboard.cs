/*
 * The cockpit dashboard: the speedometer and rev counter needles, which show only in the
 * first-person view and turn with the vehicle's speed and engine rpm (0 to the full dial).
 */
using UnityEngine;

public class VehicleDashboard : MonoBehaviour
{
	public Transform SpeedNeedle;
	public Transform RpmNeedle;
	public float MaxKmh = 200f;
	public float MaxRpm = 7000f;
	public float DialAngle = 270f;

	Drivetrain _drivetrain;

	public void ShowNeedles(bool show)
	{
		SpeedNeedle.gameObject.SetActive(show);
		RpmNeedle.gameObject.SetActive(show);
	}

	void Start()
	{
		_drivetrain = GetComponentInParent<Drivetrain>();
	}

	void Update()
	{
		if (_drivetrain == null || !SpeedNeedle.gameObject.activeSelf)
			return;

		SpeedNeedle.localEulerAngles = new Vector3(0f, 0f, -DialAngle * Mathf.Clamp01(_drivetrain.FakeVeloKmh / MaxKmh));
		RpmNeedle.localEulerAngles = new Vector3(0f, 0f, -DialAngle * Mathf.Clamp01(_drivetrain.rpm / MaxRpm));
	}
}

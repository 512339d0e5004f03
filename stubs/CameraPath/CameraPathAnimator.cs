// Stand-in for Camera Path Animator: plays over animationDuration seconds,
// forward from the start or in reverse from the end, moving animationObject (else the object it sits on)
// along the points, if any, position and rotation interpolated between neighbours.
using UnityEngine;

public class CameraPathAnimator : MonoBehaviour
{
	public float animationDuration = 10f;
	public Transform animationObject;
	public Transform[] points;

	float _time;
	float _direction;

	// The playhead, in seconds from the start.
	public float animationTime => _time;

	public void PlayForward()
	{
		_time = 0f;
		_direction = 1f;
		Apply();
	}

	public void PlayReverse()
	{
		_time = animationDuration;
		_direction = -1f;
		Apply();
	}

	public void Seek(float time)
	{
		_time = Mathf.Clamp(time, 0f, animationDuration);
		Apply();
	}

	void Update()
	{
		if (_direction == 0f)
			return;
		_time += _direction * Time.deltaTime;
		if (_time >= animationDuration || _time <= 0f)
		{
			_time = Mathf.Clamp(_time, 0f, animationDuration);
			_direction = 0f;
		}
		Apply();
	}

	void Apply()
	{
		if (points == null || points.Length == 0)
			return;
		Transform target = animationObject != null ? animationObject : transform;
		float s = (animationDuration > 0f ? _time / animationDuration : 1f) * (points.Length - 1);
		int i = Mathf.Clamp(Mathf.FloorToInt(s), 0, points.Length - 1);
		int j = Mathf.Min(i + 1, points.Length - 1);
		target.position = Vector3.Lerp(points[i].position, points[j].position, s - i);
		target.rotation = Quaternion.Slerp(points[i].rotation, points[j].rotation, s - i);
	}
}

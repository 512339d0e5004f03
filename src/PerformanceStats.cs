/*
 * Measures the frame rate over half-second spans of real time and, while ShowStats is on, writes
 * it to StatsLabel. FPS is 0 until the first span has passed.
 */
using UnityEngine;

public class PerformanceStats : MonoBehaviour
{
	public UILabel StatsLabel;

	float _fps;
	bool _showStats;
	int _frames;
	float _elapsed;

	public float FPS
	{
		get { return _fps; }
	}

	public bool ShowStats
	{
		set { _showStats = value; }
	}

	void Update()
	{
		_frames++;
		_elapsed += Time.unscaledDeltaTime;
		if (_elapsed >= 0.5f)
		{
			_fps = _frames / _elapsed;
			_frames = 0;
			_elapsed = 0f;
			if (_showStats)
			{
				StatsLabel.text = Mathf.RoundToInt(_fps) + " FPS";
			}
		}
	}
}

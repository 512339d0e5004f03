// Stand-in for NGUI: UITweener and the tweens the game uses (TweenAlpha,
// TweenColor, TweenPosition, TweenRotation, TweenScale, TweenVolume). An enabled tween moves its factor
// by unscaled deltaTime / duration each frame, applies the value to its target, and at the end of a Once
// run turns itself off and runs onFinished.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The factor moves linearly in unscaled time, with only the Once and PingPong styles, no delay and
/// no easing curve; in NGUI a tween also has a Loop style, a start delay, an animation curve and an
/// ignoreTimeScale switch.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
	public enum Style
	{
		Once,
		PingPong,
	}

	public Style style = Style.Once;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float _factor;
	float _direction = 1f;

	public float tweenFactor
	{
		get => _factor;
		set => _factor = Mathf.Clamp01(value);
	}

	public void PlayForward() => Play(true);

	public void PlayReverse() => Play(false);

	public void Play(bool forward)
	{
		_direction = forward ? 1f : -1f;
		if (!enabled)
			enabled = true;
		// Only samples the current factor without stepping it; NGUI's Play runs one Update step at
		// once, so there the factor already moves during the call.
		Sample(_factor, false);
	}

	public void ResetToBeginning()
	{
		_factor = _direction < 0f ? 1f : 0f;
		Sample(_factor, false);
	}

	public void SetOnFinished(EventDelegate del) => EventDelegate.Set(onFinished, del);

	public void SetOnFinished(EventDelegate.Callback del) => EventDelegate.Set(onFinished, new EventDelegate(del));

	public void RemoveOnFinished(EventDelegate del) => onFinished.Remove(del);

	public void Sample(float factor, bool isFinished) => OnUpdate(Mathf.Clamp01(factor), isFinished);

	protected abstract void OnUpdate(float factor, bool isFinished);

	protected void Update()
	{
		_factor += duration > 0f ? _direction * Time.unscaledDeltaTime / duration : _direction;
		if (style == Style.PingPong)
		{
			if (_factor > 1f)
			{
				_factor = 2f - _factor;
				_direction = -1f;
			}
			else if (_factor < 0f)
			{
				_factor = -_factor;
				_direction = 1f;
			}
		}
		else if (_direction > 0f ? _factor >= 1f : _factor <= 0f)
		{
			_factor = _direction > 0f ? 1f : 0f;
			Sample(_factor, true);
			enabled = false;
			EventDelegate.Execute(onFinished);
			return;
		}
		Sample(_factor, false);
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	UIRect _rect;
	float _value = 1f;

	UIRect Rect
	{
		get
		{
			if (_rect == null)
				_rect = GetComponent<UIRect>();
			if (_rect == null)
				_rect = GetComponentInChildren<UIRect>();
			return _rect;
		}
	}

	public float value
	{
		get
		{
			UIRect r = Rect;
			return r != null ? r.alpha : _value;
		}
		set
		{
			_value = value;
			UIRect r = Rect;
			if (r != null)
				r.alpha = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) => value = Mathf.Lerp(from, to, factor);
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	Color _value = Color.white;

	public Color value
	{
		get
		{
			UIWidget w = GetComponent<UIWidget>();
			return w != null ? w.color : _value;
		}
		set
		{
			_value = value;
			UIWidget w = GetComponent<UIWidget>();
			if (w != null)
				w.color = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) => value = Color.Lerp(from, to, factor);
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 value
	{
		get => transform.localPosition;
		set => transform.localPosition = value;
	}

	protected override void OnUpdate(float factor, bool isFinished) => value = Vector3.Lerp(from, to, factor);
}

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Quaternion value
	{
		get => transform.localRotation;
		set => transform.localRotation = value;
	}

	protected override void OnUpdate(float factor, bool isFinished) => value = Quaternion.Euler(Vector3.Lerp(from, to, factor));
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	// Nothing reads a scale, so the tween keeps its value to itself.
	public Vector3 value { get; set; } = Vector3.one;

	public void SetStartToCurrentValue() => from = value;

	protected override void OnUpdate(float factor, bool isFinished) => value = Vector3.Lerp(from, to, factor);
}

public class TweenVolume : UITweener
{
	public float from;
	public float to = 1f;

	AudioSource _source;

	public AudioSource audioSource
	{
		get
		{
			if (_source == null)
				_source = GetComponent<AudioSource>();
			return _source;
		}
	}

	public float value
	{
		get => audioSource != null ? audioSource.volume : 0f;
		set
		{
			if (audioSource != null)
				audioSource.volume = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) => value = Mathf.Lerp(from, to, factor);
}

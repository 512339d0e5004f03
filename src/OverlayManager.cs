/*
 * Full-screen fader over the game. DoFadeOut darkens the screen, DoFadeIn clears it, and DoCycle
 * darkens it, runs atBlack, clears it and runs afterFadeIn; each callback runs as its fade ends.
 * A fade asked for while another runs waits its turn. Fades run in real time, so they also work
 * while the game is paused. SetText writes the line shown over the overlay.
 */
using System.Collections.Generic;
using UnityEngine;

public class OverlayManager : MonoBehaviour
{
	public UIWidget Overlay;
	public UILabel Text;

	const float FadeTime = 0.5f;

	class Fade
	{
		public float alpha;
		public SSTools.Callback callback;
	}

	private static OverlayManager _instance;

	private List<Fade> _fades = new List<Fade>();
	private float _alpha;

	public static OverlayManager Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
	}

	public void SetBlack()
	{
		SetAlpha(1f);
	}

	public void SetText(string text)
	{
		Text.text = text;
	}

	public bool IsPlaying()
	{
		return _fades.Count > 0;
	}

	public void DoFadeIn(SSTools.Callback callback)
	{
		AddFade(0f, callback);
	}

	public void DoFadeOut(SSTools.Callback callback)
	{
		AddFade(1f, callback);
	}

	public void DoCycle(SSTools.Callback atBlack, SSTools.Callback afterFadeIn)
	{
		AddFade(1f, atBlack);
		AddFade(0f, afterFadeIn);
	}

	void AddFade(float alpha, SSTools.Callback callback)
	{
		Fade f = new Fade();
		f.alpha = alpha;
		f.callback = callback;
		_fades.Add(f);
	}

	void Update()
	{
		if (_fades.Count == 0)
			return;

		Fade f = _fades[0];
		SetAlpha(Mathf.MoveTowards(_alpha, f.alpha, Time.unscaledDeltaTime / FadeTime));
		if (_alpha == f.alpha)
		{
			_fades.RemoveAt(0);
			if (f.callback != null)
			{
				f.callback();
			}
		}
	}

	void SetAlpha(float alpha)
	{
		_alpha = alpha;
		Color c = Overlay.color;
		c.a = alpha;
		Overlay.color = c;
		Overlay.gameObject.SetActive(alpha > 0f);
	}
}

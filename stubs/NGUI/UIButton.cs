// Stand-in for NGUI: UIButton. The "OnClick" message runs `onClick` with
// `UIButton.current` set, when the button is enabled; colours (grey when disabled) and sprite go to its widget.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	[SerializeField] bool _isEnabled = true;
	bool _init;
	Color _defaultColor = Color.white;
	string _normalSprite;

	public bool isEnabled
	{
		get => enabled && _isEnabled;
		set
		{
			if (_isEnabled == value)
				return;
			_isEnabled = value;
			UpdateColor(true);
		}
	}

	public Color defaultColor
	{
		get
		{
			Init();
			return _defaultColor;
		}
		set
		{
			Init();
			_defaultColor = value;
			UpdateColor(true);
		}
	}

	public string normalSprite
	{
		get
		{
			Init();
			return _normalSprite;
		}
		set
		{
			Init();
			_normalSprite = value;
			UISprite sprite = GetComponent<UISprite>();
			if (sprite != null)
				sprite.spriteName = value;
		}
	}

	public void UpdateColor(bool instant)
	{
		Init();
		UIWidget w = GetComponent<UIWidget>();
		if (w != null)
			w.color = isEnabled ? _defaultColor : Color.grey;
	}

	// The widget's colour and sprite as the scene set them are the button's normal state.
	void Init()
	{
		if (_init)
			return;
		_init = true;
		UIWidget w = GetComponent<UIWidget>();
		if (w != null)
			_defaultColor = w.color;
		UISprite sprite = w as UISprite;
		if (sprite != null)
			_normalSprite = sprite.spriteName;
	}

	void OnClick()
	{
		if (!isEnabled)
			return;
		UIButton prev = current;
		current = this;
		try
		{
			EventDelegate.Execute(onClick);
		}
		finally
		{
			current = prev;
		}
	}
}

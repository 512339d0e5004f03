// Stand-in for NGUI: UIRect, UIWidget, UILabel, UISprite and UIPanel with plain
// state (text, colour, alpha, sprite name, size); nothing is drawn.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }

	public Transform cachedTransform => transform;

	public void UpdateAnchors()
	{
	}
}

public class UIWidget : UIRect
{
	public int width = 100;
	public int height = 100;

	[SerializeField] Color _color = Color.white;

	public Color color
	{
		get => _color;
		set => _color = value;
	}

	public override float alpha
	{
		get => _color.a;
		set => _color.a = value;
	}

	public Vector2 localSize => new Vector2(width, height);

	// The pivot is the centre.
	public Vector3 worldCenter => transform.position;
}

public class UILabel : UIWidget
{
	[SerializeField] string _text = string.Empty;

	// NGUI markup such as "[ff0000]...[-]" is kept as written.
	public string text
	{
		get => _text;
		set => _text = value ?? string.Empty;
	}
}

public class UISprite : UIWidget
{
	public string spriteName;

	[SerializeField] float _fillAmount = 1f;

	public float fillAmount
	{
		get => _fillAmount;
		set => _fillAmount = Mathf.Clamp01(value);
	}
}

public class UIPanel : UIRect
{
	[SerializeField] float _alpha = 1f;

	public override float alpha
	{
		get => _alpha;
		set => _alpha = Mathf.Clamp01(value);
	}

	// The panel covers the screen, centred on its origin: bottom-left, top-left, top-right, bottom-right.
	public Vector3[] localCorners
	{
		get
		{
			float x = Screen.width * 0.5f;
			float y = Screen.height * 0.5f;
			return new Vector3[] { new Vector3(-x, -y), new Vector3(-x, y), new Vector3(x, y), new Vector3(x, -y) };
		}
	}
}

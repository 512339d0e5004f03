/*
 * Runs an on-screen joystick and a water button. Show resets the knob and hooks the drag and press
 * handlers; Hide and OnClose unhook them. Dragging keeps the knob within a circle half the parent
 * widget's width and turns its offset into ValueX and ValueY, each from -1 to 1 with a squared
 * response. While not dragging, Update eases the knob back to rest and records the first touch
 * position.
 */
using UnityEngine;

public class FireUI : MonoBehaviour
{
    public GameObject JoyKnob;
    public GameObject WaterBtn;
    public UIFollowTarget[] HealthTarget;
    public HUDText[] HealthText;
    public UILabel ProgressLbl;

    /// <summary>
    /// Set by Hide so that a later OnClose neither unhooks the handlers again nor runs the
    /// callback.
    /// </summary>
    private bool _done;
    private SSTools.Callback _onCloseCallback;
    private int _knobRadius;
    private int _knobRadiusSq;
    private Vector3 _defaultKnobPos;
    private Transform _knobTransf;
    private bool _drag;

    private Vector2 _touchPosition;
    public float ValueX
    {
        get
        {
            return _valueX;
        }
    }

    public float ValueY
    {
        get
        {
            return _valueY;
        }
    }

    private float _valueX;
	private float _valueY;

    private bool _waterpressed;

    public bool WaterPressed
    {
        get
        {
            return _waterpressed;
        }
    }

    public bool Drag
    {
        get
        {
            return _drag;
        }
    }

    public bool IsTouch
    {
        get
        {
            // True only while the knob is not dragged and a touch exists. TouchPosition is
            // refreshed under the same condition in Update.
            return !_drag && Input.touchCount > 0;
        }
    }

    public Vector2 TouchPosition
    {
        get
        {
            return _touchPosition;
        }
    }

	void Awake()
    {
        _knobTransf = JoyKnob.transform;
    }

	/// <summary>
	/// The radius comes from the parent widget's width. The rest position is whatever the knob's
	/// local position is when Start runs.
	/// </summary>
	void Start()
    {
        var joybase = _knobTransf.parent.GetComponent<UIWidget>();
        _knobRadius = joybase.width / 2;
        _knobRadiusSq = _knobRadius * _knobRadius;
        _defaultKnobPos = _knobTransf.localPosition;
    }

    /// <summary>
    /// For example, current 30 of max 120 shows "25%".
    /// </summary>
    public void SetProgress(float current, float max)
    {
        ProgressLbl.text = Mathf.RoundToInt(current / max * 100.0f).ToString() + "%";
    }

    /// <summary>
    /// Unhooks the handlers without calling the close callback and marks the UI done, so a
    /// following OnClose does nothing.
    /// </summary>
    public void Hide()
    {
        _done = true;

        // Removing a freshly created delegate works because delegate equality compares target and
        // method.
        UIEventListener.Get(JoyKnob).onDragStart -= new UIEventListener.VoidDelegate(OnDragStart);
        UIEventListener.Get(JoyKnob).onDragEnd -= new UIEventListener.VoidDelegate(OnDragEnd);
        UIEventListener.Get(JoyKnob).onDrag -= new UIEventListener.VectorDelegate(OnDrag);
        UIEventListener.Get(WaterBtn).onPress -= new UIEventListener.BoolDelegate(OnPressWater);

        gameObject.SetActive(false);
    }

	/// <summary>
	/// Unhooks the handlers and runs the callback given to Show. It leaves the object active and
	/// _done unchanged.
	/// </summary>
	public void OnClose()
    {
		if (_done)
        {
			return;
		}

        UIEventListener.Get(JoyKnob).onDragStart -= new UIEventListener.VoidDelegate(OnDragStart);
        UIEventListener.Get(JoyKnob).onDragEnd -= new UIEventListener.VoidDelegate(OnDragEnd);
        UIEventListener.Get(JoyKnob).onDrag -= new UIEventListener.VectorDelegate(OnDrag);
        UIEventListener.Get(WaterBtn).onPress -= new UIEventListener.BoolDelegate(OnPressWater);

        if (_onCloseCallback != null)
        {
			_onCloseCallback();
		}
	}

    /// <summary>
    /// Each call adds the handlers again, so calls are expected to alternate with Hide or OnClose.
    /// </summary>
    public void Show(SSTools.Callback closeCallback)
    {
		_done = false;
        _onCloseCallback = closeCallback;
		gameObject.SetActive(true);
        _knobTransf.localPosition = _defaultKnobPos;
        _drag = false;

        UIEventListener.Get(JoyKnob).onDragStart += new UIEventListener.VoidDelegate(OnDragStart);
        UIEventListener.Get(JoyKnob).onDragEnd += new UIEventListener.VoidDelegate(OnDragEnd);
        UIEventListener.Get(JoyKnob).onDrag += new UIEventListener.VectorDelegate(OnDrag);
        UIEventListener.Get(WaterBtn).onPress += new UIEventListener.BoolDelegate(OnPressWater);
    }

    private void OnDragStart(GameObject go)
    {
        if (go != JoyKnob)
        {
            return;
        }

        _drag = true;
    }

    private void OnDragEnd(GameObject go)
    {
        if (go != JoyKnob)
        {
            return;
        }

        _drag = false;
    }

    private void OnDrag(GameObject go, Vector2 delta)
    {
        if (go != JoyKnob)
        {
            return;
        }

        // Adds the drag delta to the knob position, clamps it, then squares each axis offset,
        // divides by the squared radius and restores the sign. With radius 50, an offset of (25,
        // 0) gives ValueX 0.25, and a full-radius offset gives 1.
        var newPos = _knobTransf.localPosition;

        newPos.x += delta.x;
        newPos.y += delta.y;

        var diff = _defaultKnobPos - newPos;

        // The clamp rescales newPos from the parent's origin, not from the rest position, so it
        // matches the rest circle when the knob rests at that origin. With radius 50, (60, 80)
        // becomes (30, 40).
        if (diff.sqrMagnitude > _knobRadiusSq)
        {
            // Get the new angle in respect to the center of the smaller circle
            float yy = _knobRadius * newPos.y / newPos.magnitude;
            float xx = _knobRadius * newPos.x / newPos.magnitude;

            newPos.x = Mathf.RoundToInt(xx);
            newPos.y = Mathf.RoundToInt(yy);
        }

        _knobTransf.localPosition = newPos;

        var diffValue = newPos.x - _defaultKnobPos.x;
        diffValue *= diffValue;

        _valueX = diffValue / _knobRadiusSq;

        diffValue = newPos.y - _defaultKnobPos.y;
        diffValue *= diffValue;

        _valueY = diffValue / _knobRadiusSq;

        // Squaring drops the sign, so it is put back from the direction of the offset.
        if (newPos.x < _defaultKnobPos.x)
        {
            _valueX = -_valueX;
        }

        if (newPos.y < _defaultKnobPos.y)
        {
            _valueY = -_valueY;
        }
    }

    private void OnPressWater(GameObject go, bool pressed)
    {
        if (go != WaterBtn)
        {
            return;
        }

        _waterpressed = pressed;
    }

    void Update()
    {
        if (!_drag)
        {
            // The knob returns at twice the radius per second, so from the edge it takes about
            // half a second.
            _knobTransf.localPosition = Vector3.MoveTowards(_knobTransf.localPosition, _defaultKnobPos, Time.deltaTime * _knobRadius * 2.0f);

            if (Input.touchCount > 0)
            {
                // Only the first touch is read, because the loop breaks on its first pass.
                for (int i = 0; i < Input.touchCount; i++)
                {
                    var touch = Input.touches[i];

                    _touchPosition = touch.position;
                    break;
                }
            }
        }
    }
}

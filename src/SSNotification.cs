/*
 * Shows one text message at a time on an NGUI label that slides in from the top or bottom edge of
 * its panel, with later messages waiting in a queue. Start moves the label to a hidden position
 * and points the position tween from there to the label's placed position. ShowMessage takes the
 * oldest queued text, plays the tween forward and starts a 5 second timer. The timer calls
 * HideMessage, which plays the tween back and, when it finishes, shows the next message or
 * deactivates the object. A non-null _timer marks a message as on screen.
 */
using UnityEngine;

public class SSNotification : MonoBehaviour
{
	public ENotificationPlacement Placement;

	private UILabel _label;
	private TweenPosition _tween;
	private UIPanel _panel;
	private Transform _transf;
	private Vector3 _displayPosition;

	private vp_Timer _timer;
	private BetterList<string> _messages = new BetterList<string>();

	private void Start ()
	{
		_label = GetComponent<UILabel>();
		_tween = GetComponent<TweenPosition>();
		_panel = NGUITools.FindInParents<UIPanel>(gameObject);
		_transf = transform;
		_displayPosition = _transf.localPosition;

		if (Placement == ENotificationPlacement.TOP)
		{
			// Hidden position is offset from a panel corner's y by half the label height, so the
			// label starts past the panel edge.
			float hiddenPositionTop = _panel.localCorners[3].y - _label.localSize.y / 2;
			_transf.localPosition = new Vector3(_transf.localPosition.x, hiddenPositionTop, _transf.localPosition.z);
		}
		else
		{
			float hiddenPositionBottom = _panel.localCorners[1].y + _label.localSize.y / 2;
			_transf.localPosition = new Vector3(_transf.localPosition.x, hiddenPositionBottom, _transf.localPosition.z);
		}
		_tween.from = _transf.localPosition;
		_tween.to = _displayPosition;
	}

	private void Update ()
	{
	}

	public void Add(string text, bool queue=true)
	{
		// Drops text that is already shown or already queued.
		if (ContainsMessage(text))
		{
			return;
		}
		if (queue)
		{
			_messages.Add(text);
			ShowMessage();
		}
		else
		{
			// With queue false, the new text replaces everything; if a message is on screen it is
			// hidden first, and the hide callback then shows the new text.
			_messages.Clear();
			_messages.Add(text);
			if (_timer)
			{
				_timer.Cancel();
				_timer = null;
				HideMessage();
			}
			else
			{
				ShowMessage();
			}
		}
	}

	private bool ShowMessage()
	{
		// Returns true while a message is active or one was just started, false only when nothing
		// is left to show.
		if (_timer)
			return true;
		if (_messages.size==0)
			return false;
		_timer = vp_Timer.In (5f, () => 
		{
			HideMessage();
		});
		string text = _messages[0];
		_messages.RemoveAt(0);
		gameObject.SetActive(true);
		_label.text = text;
		// Removes the hide callback so playing forward doesn't immediately trigger the next
		// message.
		_tween.onFinished.Clear();
		_tween.PlayForward();

		return true;
	}

	private void HideMessage()
	{
		_tween.onFinished.Add(new EventDelegate(delegate ()
			{
				// Chains the queue: each finished hide starts the next message, and only an empty
				// queue clears the label and deactivates.
				if (!ShowMessage())
				{
					_label.text = string.Empty;
					this.gameObject.SetActive(false);
				}
			}));
		_tween.PlayReverse();
	}

	public void CancelActiveMessage(bool clearQueue=true)
	{
		if (_timer)
		{
			_timer.Cancel();
			_timer = null;
			// Jumps the tween back to the hidden start instead of animating out.
			_tween.ResetToBeginning();
			gameObject.SetActive(false);
		}
		if (clearQueue)
		{
			_messages.Clear();
		}
	}

	void OnDestroy()
	{
		if (_timer)
		{
			_timer.Cancel();
			_timer = null;
		}
	}

	bool ContainsMessage(string text)
	{
		if (_label.text == text)
			return true;
		foreach (string message in _messages) {
			if (message==text)
				return true;
		}
		return false;
	}
}

/*
 * The message box: a title, a text and a button, shown by MessageManager one message at a time.
 * OnOk (the button) and OnClose (the box's close button) hide it and tell the manager which was
 * pressed; only the first press counts.
 */
using UnityEngine;

public class MessageUI : MonoBehaviour
{
	public UILabel Title;
	public UILabel Text;
	public UILabel ButtonLbl;

	private SSTools.CallbackArg _onClosed;

	public void Show(string title, string text, string buttonText, SSTools.CallbackArg onClosed)
	{
		_onClosed = onClosed;
		Title.text = title;
		Text.text = text;
		ButtonLbl.text = buttonText;
		gameObject.SetActive(true);
		UIHelper.Instance.AddAll(transform, true);
	}

	public void OnOk()
	{
		Close(true);
	}

	public void OnClose()
	{
		Close(false);
	}

	void Close(bool ok)
	{
		if (_onClosed == null)
			return;

		SSTools.CallbackArg onClosed = _onClosed;
		_onClosed = null;
		UIHelper.Instance.RemoveAll(transform);
		gameObject.SetActive(false);
		onClosed(ok);
	}
}

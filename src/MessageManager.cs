/*
 * Queue of modal messages. AddMessage puts a message in line and Message (the MessageUI) shows
 * them one at a time. Its button, labelled buttonText ("OK" when none is given), runs onOk and
 * moves on to the next message; closing the box moves on without running it.
 */
using System.Collections.Generic;
using UnityEngine;

public class MessageManager : MonoBehaviour
{
	public MessageUI Message;

	class MessageData
	{
		public string text;
		public string title;
		public SSTools.Callback onOk;
		public string buttonText;
	}

	private static MessageManager _instance;

	private List<MessageData> _messages = new List<MessageData>();
	private MessageData _current;

	public static MessageManager Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
	}

	public void AddMessage(string text, string title, SSTools.Callback onOk = null, string buttonText = null)
	{
		MessageData m = new MessageData();
		m.text = text;
		m.title = title;
		m.onOk = onOk;
		m.buttonText = buttonText ?? "OK";
		_messages.Add(m);
		ShowNext();
	}

	void ShowNext()
	{
		if (_current != null || _messages.Count == 0)
			return;

		_current = _messages[0];
		_messages.RemoveAt(0);
		Message.Show(_current.title, _current.text, _current.buttonText, OnMessageClosed);
	}

	void OnMessageClosed(object ok)
	{
		MessageData m = _current;
		_current = null;
		if ((bool)ok && m.onOk != null)
		{
			m.onOk();
		}
		ShowNext();
	}
}

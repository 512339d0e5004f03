// Typed commands and the text screen: the host's side of input (NGUI clicks, presses, drags, sliders, keys, tilt)
// and of the frame loop (30 frames a second of game time), and the app going to the background and back.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
	public class Runner
	{
		public const float FrameTime = 1f / 30f;

		private readonly TextWriter _out;

		public Runner(TextWriter output)
		{
			_out = output;
		}

		public bool Stopped
		{
			get { return EngineLoop.QuitRequested; }
		}

		// Registers the scenes and loads the first one, as the player does at launch.
		public void Start(string firstScene = "Intro")
		{
			Scenes.Register();
			SceneManager.LoadScene(firstScene);
			Frame();
		}

		public void Frame()
		{
			EngineLoop.Frame(FrameTime);
		}

		public void Wait(float seconds)
		{
			int frames = Mathf.RoundToInt(seconds / FrameTime);
			for (int i = 0; i < frames && !Stopped; i++)
			{
				Frame();
			}
		}

		public void Execute(string line)
		{
			string[] p = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (p.Length == 0 || p[0].StartsWith("#"))
			{
				return;
			}
			try
			{
				Run(p);
			}
			catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
			{
				_out.WriteLine("? " + line + " (" + e.Message + ")");
			}
		}

		private void Run(string[] p)
		{
			switch (p[0].ToLowerInvariant())
			{
				case "wait":
					Wait(Number(p[1]));
					break;
				case "tap":
					Touch(p[1], go => UICamera.Tap(go));
					break;
				case "press":
					Touch(p[1], go => UICamera.Press(go, p.Length < 3 || p[2] != "off"));
					break;
				case "drag":
					Touch(p[1], go => UICamera.Drag(go, new Vector2(Number(p[2]), Number(p[3]))));
					break;
				case "slide":
					Slide(p[1], Number(p[2]));
					break;
				case "key":
					Input.SetKeyDown((KeyCode)Enum.Parse(typeof(KeyCode), p[1], true));
					Frame();
					break;
				case "tilt":
					Input.SetAcceleration(new Vector3(Number(p[1]), Number(p[2]), Number(p[3])));
					Frame();
					break;
				case "joystick":
					Input.SetJoystickNames(new[] { p[1] });
					break;
				case "axis":
					Input.SetAxis(p[1], Number(p[2]));
					Frame();
					break;
				case "button":
					Input.SetButtonDown(p[1]);
					Frame();
					Frame();
					break;
				case "goto":
					Goto(p[1]);
					break;
				case "pause":
					EngineLoop.SendApplicationPause(p[1] != "off");
					Frame();
					break;
				case "show":
					_out.Write(Screen());
					break;
				case "quit":
					EngineLoop.QuitRequested = true;
					break;
				default:
					_out.WriteLine("? unknown command: " + p[0]);
					break;
			}
		}

		private static float Number(string s)
		{
			return float.Parse(s, CultureInfo.InvariantCulture);
		}

		// The active object of that name (or ending with that path); the last one made wins, as it sits on top.
		public static GameObject Find(string name)
		{
			GameObject found = null;
			foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
			{
				if (Named(t, name))
				{
					found = t.gameObject;
				}
			}
			return found;
		}

		// An NGUI touch on the active object of that name, then a frame.
		private void Touch(string name, Action<GameObject> touch)
		{
			GameObject go = Find(name);
			if (go == null)
			{
				_out.WriteLine("? no active object named " + name);
				return;
			}
			touch(go);
			Frame();
		}

		private void Slide(string name, float value)
		{
			GameObject go = Find(name);
			UISlider slider = go != null ? go.GetComponent<UISlider>() : null;
			if (slider == null)
			{
				_out.WriteLine("? no active slider named " + name);
				return;
			}
			slider.value = value;
			Frame();
		}

		// Moves the player's vehicle onto the named object: a shortcut for trying the world's places.
		private void Goto(string name)
		{
			GameObject go = Find(name) ?? WorldPlace(name);
			if (go == null || IWPlayer.Instance == null)
			{
				_out.WriteLine("? no vehicle or no active object named " + name);
				return;
			}
			Transform vehicle = IWPlayer.Instance.Transf;
			vehicle.position = go.transform.position + Vector3.up * 0.5f;
			Rigidbody body = vehicle.GetComponent<Rigidbody>();
			if (body != null)
			{
				body.velocity = Vector3.zero;
				body.position = vehicle.position;
			}
			Frame();
		}

		// A place in a world cell that is not built yet (the cells wait inactive under IWManager, named "X_Y").
		private static GameObject WorldPlace(string name)
		{
			if (IWManager.Instance == null)
			{
				return null;
			}
			foreach (Transform t in IWManager.Instance.GetComponentsInChildren<Transform>(true))
			{
				if (Named(t, name))
				{
					return t.gameObject;
				}
			}
			return null;
		}

		private static bool Named(Transform t, string name)
		{
			return t.name == name || Path(t).EndsWith("/" + name);
		}

		public static string Path(Transform t)
		{
			return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
		}

		private static string ColourName(Color c)
		{
			var names = new[] { ("white", Color.white), ("black", Color.black), ("red", Color.red), ("green", Color.green), ("blue", Color.blue), ("yellow", Color.yellow), ("grey", Color.grey), ("darkgreen", SSTools.darkgreen), ("orange", SSTools.orange) };
			foreach (var (name, colour) in names)
			{
				if (c == colour)
				{
					return name;
				}
			}
			return string.Format(CultureInfo.InvariantCulture, "{0:0.00} {1:0.00} {2:0.00} {3:0.00}", c.r, c.g, c.b, c.a);
		}

		// The text screen: every active label's text with its object path (with its colour when not white), the
		// coloured widgets and buttons, the player's vehicle in the world and the traffic cars (WorldTraffic.Screen).
		public static string Screen()
		{
			var lines = new List<string>();
			foreach (UILabel l in UnityEngine.Object.FindObjectsOfType<UILabel>())
			{
				if (l.enabled && !string.IsNullOrEmpty(l.text))
				{
					lines.Add(Path(l.transform) + ": " + l.text.Replace("\n", " | ") + (l.color != Color.white ? " [" + ColourName(l.color) + "]" : ""));
				}
			}
			foreach (TMPro.TMP_Text l in UnityEngine.Object.FindObjectsOfType<TMPro.TMP_Text>())
			{
				if (!string.IsNullOrEmpty(l.text))
				{
					lines.Add(Path(l.transform) + ": " + l.text);
				}
			}
			// Other widgets with a colour (or a fill, as a gauge's) of their own, buttons without a widget by theirs.
			foreach (UIWidget w in UnityEngine.Object.FindObjectsOfType<UIWidget>())
			{
				UISprite s = w as UISprite;
				string fill = s != null && s.fillAmount < 1f ? " " + (Math.Floor(s.fillAmount * 1000f) / 10f).ToString(CultureInfo.InvariantCulture) + "%" : "";
				if (!(w is UILabel) && w.enabled && w.alpha > 0f && (fill.Length > 0 || w.color != Color.white))
				{
					lines.Add(Path(w.transform) + ":" + fill + " [" + ColourName(w.color) + "]");
				}
			}
			foreach (UIButton b in UnityEngine.Object.FindObjectsOfType<UIButton>())
			{
				if (b.GetComponent<UIWidget>() == null && b.defaultColor != Color.white)
				{
					lines.Add(Path(b.transform) + ": [" + ColourName(b.defaultColor) + "]");
				}
			}
			if (IWPlayer.Instance != null && IWPlayer.Instance.Cell != null)
			{
				Transform v = IWPlayer.Instance.Transf;
				lines.Add(string.Format(CultureInfo.InvariantCulture, "Vehicle: {0} at {1:0.0}, {2:0.0} heading {3:0}", IWPlayer.Instance.Cell.GetKey(), v.position.x, v.position.z, v.eulerAngles.y));
			}
			lines.AddRange(WorldTraffic.Screen());
			return "--- " + SceneManager.GetActiveScene().name + " ---\n" + string.Join("\n", lines) + "\n";
		}
	}
}

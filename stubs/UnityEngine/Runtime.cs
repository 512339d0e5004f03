// Stand-in for UnityEngine (Unity engine core): Time, Input (fed by the host), Debug, Application, Screen, SystemInfo, QualitySettings
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		static float _time, _fixedTime, _deltaTime, _unscaledDeltaTime, _realtime;
		static bool _inFixed;

		public static float time => _inFixed ? _fixedTime : _time;
		public static float deltaTime => _inFixed ? fixedDeltaTime : _deltaTime;
		public static float unscaledDeltaTime => _unscaledDeltaTime;
		public static float realtimeSinceStartup => _realtime;
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get; private set; }

		internal static void BeginFrame(float dt)
		{
			frameCount++;
			_unscaledDeltaTime = dt;
			_deltaTime = dt * timeScale;
			_time += _deltaTime;
			_realtime += dt;
		}

		internal static bool NextFixedStep()
		{
			_inFixed = _fixedTime + fixedDeltaTime <= _time + 1e-5f;
			if (_inFixed)
			{
				_fixedTime += fixedDeltaTime;
			}
			return _inFixed;
		}

		internal static void EndFixedSteps() => _inFixed = false;

		internal static void Reset()
		{
			_time = _fixedTime = _deltaTime = _unscaledDeltaTime = _realtime = 0f;
			_inFixed = false;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
			frameCount = 0;
		}
	}

	public enum KeyCode
	{
		None = 0,
		Escape = 27,
		L = 108
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();
		static HashSet<string> _buttonsDown = new HashSet<string>(), _buttonsUp = new HashSet<string>();
		static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
		static string[] _joysticks = new string[0];
		static Touch[] _touches = new Touch[0];

		// Host-facing: a key or button pressed for the next frame (released the frame after), the accelerometer, an axis, the joysticks,
		// the touches (kept until set again)
		public static void SetKeyDown(KeyCode key) => _keysDown.Add(key);
		public static void SetButtonDown(string buttonName) => _buttonsDown.Add(buttonName);
		public static void SetAcceleration(Vector3 value) => acceleration = value;
		public static void SetAxis(string axisName, float value) => _axes[axisName] = value;
		public static void SetJoystickNames(string[] names) => _joysticks = names ?? new string[0];
		public static void SetTouches(params Touch[] touches) => _touches = touches;

		public static bool GetKeyDown(KeyCode key) => _keysDown.Contains(key);
		public static bool GetButtonDown(string buttonName) => _buttonsDown.Contains(buttonName);
		public static bool GetButtonUp(string buttonName) => _buttonsUp.Contains(buttonName);
		public static float GetAxisRaw(string axisName) => _axes.TryGetValue(axisName, out float v) ? v : 0f;
		public static string[] GetJoystickNames() => (string[])_joysticks.Clone();
		public static Vector3 acceleration { get; private set; }
		public static int touchCount => _touches.Length;
		public static Touch[] touches => (Touch[])_touches.Clone();

		internal static void EndFrame()
		{
			(_buttonsUp, _buttonsDown) = (_buttonsDown, _buttonsUp);
			_keysDown.Clear();
			_buttonsDown.Clear();
		}

		internal static void Reset()
		{
			_keysDown.Clear();
			_buttonsDown.Clear();
			_buttonsUp.Clear();
			_axes.Clear();
			_joysticks = new string[0];
			_touches = new Touch[0];
			acceleration = Vector3.zero;
		}
	}

	public static class Debug
	{
		public static void Log(object message) => System.Console.WriteLine(message);
		public static void LogWarning(object message) => Log("Warning: " + message);
		public static void LogError(object message) => Log("Error: " + message);
		public static void LogException(System.Exception exception) => Log("Exception: " + exception);
		/// <summary>
		/// Draws nothing; Unity draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color)
		{
		}
	}

	public enum ThreadPriority
	{
		Low = 0,
		BelowNormal = 1,
		Normal = 2,
		High = 4
	}

	public static class Application
	{
		internal static bool _quitSent;

		public static string persistentDataPath
		{
			get
			{
				string dir = System.Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				dir = Path.GetFullPath(string.IsNullOrEmpty(dir) ? "data" : dir);
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		public static string identifier => "com.jallerel.eas";
		public static bool runInBackground { get; set; }
		public static int targetFrameRate { get; set; } = -1;
		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

		public static void Quit()
		{
			System.Console.WriteLine("Application.Quit");
			EngineLoop.QuitRequested = true;
		}

		/// <summary>
		/// Only prints the URL; Unity opens it in the system's browser.
		/// </summary>
		public static void OpenURL(string url) => System.Console.WriteLine("OpenURL: " + url);

		internal static void Reset()
		{
			_quitSent = false;
			runInBackground = false;
			targetFrameRate = -1;
			backgroundLoadingPriority = ThreadPriority.BelowNormal;
			Screen.Reset();
			QualitySettings.Reset();
		}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;
		public static int sleepTimeout { get; set; } = -2;

		/// <summary>
		/// The fullscreen flag is ignored and only the reported size changes; Unity also switches
		/// the display mode.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
		}

		internal static void Reset()
		{
			width = 1280;
			height = 720;
			sleepTimeout = -2;
		}
	}

	public static class SystemInfo
	{
		/// <summary>
		/// Fixed values; Unity reads these from the running device.
		/// </summary>
		public static int systemMemorySize => 4096;
		public static string deviceModel => "Desktop";
		public static string graphicsDeviceName => "None";
	}

	public static class QualitySettings
	{
		static int _level = 1;

		public static void SetQualityLevel(int index, bool applyExpensiveChanges) => _level = index;
		internal static void Reset() => _level = 1;
	}
}

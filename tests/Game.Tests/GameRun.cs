// Runs the game in process as the host does: a fresh engine, a fresh data folder and the game's static state
// as it was at launch, then typed commands through the host's Runner.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	public sealed class GameRun : IDisposable
	{
		private static readonly List<KeyValuePair<FieldInfo, object>> _launchState = LaunchState();
		private readonly StringWriter _out = new StringWriter();

		public readonly Runner Runner;
		public readonly string DataFolder;

		public GameRun(string dataFolder = null)
		{
			DataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(DataFolder);
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataFolder);
			Restart();
			Runner = new Runner(_out);
		}

		// A restart of the program: the engine and every static field back to their state at launch.
		public void Restart()
		{
			EngineLoop.Reset();
			foreach (var pair in _launchState)
			{
				pair.Key.SetValue(null, pair.Value);
			}
		}

		public string Output
		{
			get { return _out.ToString(); }
		}

		public GameRun Do(params string[] commands)
		{
			foreach (string c in commands)
			{
				Runner.Execute(c);
			}
			return this;
		}

		public string Show()
		{
			return Runner.Screen();
		}

		// What the engine and platform stand-ins print (opened pages, the achievements UI, logged errors) while `run` runs.
		public string Printed(Action run)
		{
			TextWriter console = Console.Out;
			var printed = new StringWriter();
			Console.SetOut(printed);
			try
			{
				run();
			}
			finally
			{
				Console.SetOut(console);
			}
			return printed.ToString();
		}

		// The Welcome sheet of a new game (or of the save in `folder`), the first-run info box closed.
		public static GameRun Menu(string folder = null)
		{
			var game = new GameRun(folder);
			game.Runner.Start();
			game.Do("wait 14", "tap MessageBox/OkBtn");
			return game;
		}

		// From the menu, Start driving with the Controls sheet's toggles named in `controls` tapped, until the vehicle
		// is in its cell; `inMenu` runs in the menu first.
		public static GameRun StartDriving(string folder = null, Action<GameRun> inMenu = null, params string[] controls)
		{
			GameRun game = Menu(folder);
			if (inMenu != null)
			{
				inMenu(game);
			}
			game.Do("tap StartBtn", "wait 2");
			foreach (string c in controls)
			{
				game.Do("tap " + c);
			}
			game.Do("tap PlayBtn");
			for (int i = 0; i < 900 && (IWPlayer.Instance == null || IWPlayer.Instance.Cell == null); i++)
			{
				game.Runner.Frame();
			}
			game.Do("wait 1.5");
			return game;
		}

		// A request to the game's server, answered by its local API, with the player's profile id and the
		// given key/value pairs; runs frames until the answer comes.
		public APIResponse Api(string url, params object[] pairs)
		{
			var request = new Dictionary<string, object> { { "id", LocalPlayer.Instance().ActiveProfile.ID } };
			for (int i = 0; i < pairs.Length; i += 2)
			{
				request[(string)pairs[i]] = pairs[i + 1];
			}
			APIResponse answer = null;
			APIManager.Instance.SendRequest(url, request, r => answer = r);
			for (int i = 0; i < 10 && answer == null; i++)
			{
				Runner.Frame();
			}
			return answer;
		}

		public void Dispose()
		{
			EngineLoop.Reset();
		}

		private static List<KeyValuePair<FieldInfo, object>> LaunchState()
		{
			var state = new List<KeyValuePair<FieldInfo, object>>();
			foreach (Assembly a in new[] { typeof(LocalPlayer).Assembly, typeof(GameObject).Assembly, typeof(Runner).Assembly })
			{
				foreach (Type t in a.GetTypes())
				{
					if (t.IsGenericTypeDefinition)
					{
						continue;
					}
					RuntimeHelpers.RunClassConstructor(t.TypeHandle);
					foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (!f.IsLiteral && !f.IsInitOnly)
						{
							state.Add(new KeyValuePair<FieldInfo, object>(f, f.GetValue(null)));
						}
					}
				}
			}
			return state;
		}
	}
}

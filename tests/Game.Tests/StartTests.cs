// Job 1 (start the game), job 2 (keep progress) and job 3 (cloud save), through the host's scenes.
using System.IO;
using Xunit;

namespace Game.Tests
{
	public class StartTests
	{
		[Fact]
		public void IntroGoesThroughTheLoaderToTheWelcomeSheet()
		{
			using (var game = new GameRun())
			{
				game.Runner.Start();
				game.Do("wait 3.2");
				Assert.Contains("--- LevelLoader ---", game.Show());
				Assert.Contains("Loading... ", game.Show());
				game.Do("wait 10");
				string screen = game.Show();
				Assert.Contains("--- Menu ---", screen);
				Assert.Contains("Welcome/WelcomePanel/Funds: $500", screen);
				Assert.Contains("Version: v1.0.2", screen);
				Assert.Contains("We use device identifiers", screen);
			}
		}
	}
}

// The start: plays the Unity player's part. It registers the scene builders, loads the first scene (Intro),
// then reads typed commands, one a line, until the end of input or `quit` (see README.md).
using System;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			var runner = new Runner(Console.Out);
			runner.Start();
			string line;
			while (!runner.Stopped && (line = Console.ReadLine()) != null)
			{
				runner.Execute(line);
			}
			return 0;
		}
	}
}

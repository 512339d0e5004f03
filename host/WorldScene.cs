// The driving world `IW_World`.
namespace Host
{
	public static partial class Scenes
	{
		public static void World()
		{
			Build.Finish();
		}
	}
}

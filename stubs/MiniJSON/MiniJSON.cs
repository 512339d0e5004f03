// Stand-in for MiniJSON (namespace MiniJSON): the game only imports the namespace (LocalVehicle.cs) and uses
// nothing from it; a namespace exists for another assembly only through a type, so it holds MiniJSON's Json
// class, empty (the game's JSON goes through MiniJSONSS.Json).
namespace MiniJSON
{
	public static class Json
	{
	}
}

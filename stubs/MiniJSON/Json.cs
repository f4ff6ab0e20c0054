// Stand-in for MiniJSON: the game imports namespace MiniJSON (Brain.cs) and calls nothing in it.
namespace MiniJSON
{
	public static class Json { }
}

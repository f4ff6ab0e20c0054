// Stand-in for the Leanplum SDK: the game imports namespace LeanplumSDK (UILobby.cs) and calls nothing in it.
namespace LeanplumSDK
{
	public static class Leanplum { }
}

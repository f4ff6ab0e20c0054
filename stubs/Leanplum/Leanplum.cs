// Stand-in for the Leanplum SDK (namespace LeanplumSDK). The game only imports the namespace
// (UILobby.cs) and calls nothing in it, so this holds one empty placeholder type that makes the
// namespace exist.
namespace LeanplumSDK
{
	/// <summary>Placeholder: src/ calls no Leanplum member.</summary>
	public static class Leanplum { }
}

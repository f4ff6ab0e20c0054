// Stand-in for MiniJSON (namespace MiniJSON). The game only imports the namespace (Brain.cs) and
// calls nothing in it, so this holds one empty placeholder type that makes the namespace exist.
namespace MiniJSON
{
	/// <summary>Placeholder: src/ calls no MiniJSON member.</summary>
	public static class Json { }
}

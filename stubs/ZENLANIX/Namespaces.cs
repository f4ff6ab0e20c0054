// Stand-in for the ZENLANIX framework's namespaces ZENLANIX.Math, ZENLANIX.Framework and
// ZENLANIX.EditorAttributes: the game imports them (PaylineVectrosity.cs, ReelSpinConditionBlock.cs)
// but uses nothing in them, so each holds one empty placeholder type that makes it exist.
namespace ZENLANIX.Math
{
	/// <summary>Placeholder: src/ uses nothing from ZENLANIX.Math.</summary>
	public static class MathPlaceholder { }
}

namespace ZENLANIX.Framework
{
	/// <summary>Placeholder: src/ uses nothing from ZENLANIX.Framework.</summary>
	public static class FrameworkPlaceholder { }
}

namespace ZENLANIX.EditorAttributes
{
	/// <summary>Placeholder: src/ uses nothing from ZENLANIX.EditorAttributes.</summary>
	public static class EditorAttributesPlaceholder { }
}

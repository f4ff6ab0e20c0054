// Stand-in for the ZENLANIX framework's namespaces ZENLANIX.Math, .Framework and .EditorAttributes: the
// game imports them (PaylineVectrosity.cs, ReelSpinConditionBlock.cs) and uses nothing in them.
namespace ZENLANIX.Math { public static class MathPlaceholder { } }
namespace ZENLANIX.Framework { public static class FrameworkPlaceholder { } }
namespace ZENLANIX.EditorAttributes { public static class EditorAttributesPlaceholder { } }

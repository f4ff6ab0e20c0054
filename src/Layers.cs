/// <summary>
/// Names of the render layers.
/// </summary>
public static class Layers
{
	public const string ui = "UI";
	public const string reelsOverlay = "ReelsOverlay";
}

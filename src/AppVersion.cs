/// <summary>
/// The game's version. BaseVersion is "major.minor.patch", read from the game's assembly version.
/// </summary>
public static class AppVersion
{
	public static string BaseVersion
	{
		get { return typeof(AppVersion).Assembly.GetName().Version.ToString(3); }
	}
}

/// <summary>
/// Started once the game has fully loaded, to fetch the themes' bundles in the background.
/// </summary>
public static class BackgroundThemeDownloader
{
	public static void Start()
	{
		// background theme downloads are the downloads job (issue 12); nothing is fetched yet
	}
}

/// <summary>
/// Who asked for a download; a request keeps one callback group per source.
/// </summary>
public enum DownloadRequestSource
{
	Dummy,
	Retry,
	Promo,
	/// <summary>a lobby tile: the theme's bundle before its machine starts</summary>
	Lobby
}

/// <summary>
/// Who asked for a download; a request keeps one callback group per source.
/// </summary>
public enum DownloadRequestSource
{
	Dummy,
	Retry,
	Promo
}

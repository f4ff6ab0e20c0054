/// <summary>
/// What a download request holds and how it is treated; combined as bit flags (0 = none).
/// </summary>
[System.Flags]
public enum DownloadFlags
{
	None = 0,
	AssetBundle = 1,
	Theme = 2,
	Background = 4,
	Promo = 8,
	Texture = 16,
	SpritePacking = 32
}

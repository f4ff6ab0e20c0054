/// <summary>
/// The kind of win a reel-spin condition asks for.
/// </summary>
public enum ReelSpinWinTypeEnum
{
	DontCare,
	NoWin,
	Win,
	BigWin
}

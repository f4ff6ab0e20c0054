/// <summary>
/// Whether a reel-spin condition holds in free spins, outside them, or either way.
/// </summary>
public enum ReelSpinFreeSpinEnum
{
	DontCare,
	FreeSpinsOnly,
	NotInFreeSpins
}

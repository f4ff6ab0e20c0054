/// <summary>
/// The bonus game a theme plays.
/// </summary>
public enum SlotMachineBonusGameType
{
	None,
	FreeSpins,
	MiniGame
}

/// <summary>
/// Payline win kind; only InARow wins can get a drawn line.
/// </summary>
public enum PaylineResultMatchType
{
	None,
	InARow,
	Scatter
}

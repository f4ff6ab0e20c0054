/// <summary>
/// The symbols a reel can show. Values are 1-based (None is 0) and stay at most 20, as the spin
/// statistics index them that way.
/// </summary>
public enum SymbolValue
{
	None = 0,
	Lo_1 = 1,
	Lo_2 = 2,
	Lo_3 = 3,
	Lo_4 = 4,
	Lo_5 = 5,
	Hi_1 = 6,
	Hi_2 = 7,
	Hi_3 = 8,
	Hi_4 = 9,
	Hi_5 = 10,
	Hi_Wild = 11,
	Hi_Scatter = 12,
	Hi_Bonus = 13
}

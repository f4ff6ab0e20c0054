using System.Collections.Generic;

/// <summary>
/// The bets a player can choose from, lowest first.
/// </summary>
public class BetAmountManager
{
	public static List<double> _betAmounts = new List<double>();

	/// <summary>
	/// The bet and its place in the bet list, e.g. "5,000 (3/10)"; just the bet when it is not in
	/// the list.
	/// </summary>
	public static string GetBetDescription(double bet)
	{
		int idx = _betAmounts.IndexOf(bet);
		if (idx < 0)
		{
			return bet.ToString("N0");
		}
		return string.Format("{0:N0} ({1}/{2})", bet, idx + 1, _betAmounts.Count);
	}
}

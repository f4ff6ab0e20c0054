using System;

/// <summary>
/// The player's coin balance: the save's coins, with bets taken from it and wins paid into it.
/// </summary>
public class CreditBalanceModel
{
	Brain _brain;

	public CreditBalanceModel(Brain brain)
	{
		_brain = brain;
	}

	public double GetCredits()
	{
		return _brain._pd.numCoins;
	}

	/// <summary>
	/// False, with nothing taken, when the balance is short of the bet.
	/// </summary>
	public bool TakeBet(double bet)
	{
		PersistedData pd = _brain._pd;
		if (pd.numCoins < bet)
		{
			return false;
		}
		pd.numCoins = pd.numCoins - bet;
		pd.totalCoinsBet += bet;
		return true;
	}

	public void AddWin(double win)
	{
		PersistedData pd = _brain._pd;
		pd.numCoins = pd.numCoins + win;
		pd.numCoinsEver += win;
		pd.maxCoinsToday = Math.Max(pd.maxCoinsToday, pd.numCoins);
	}
}

/// <summary>
/// The player's coin balance (bets taken and wins paid: issue 9).
/// </summary>
public class CreditBalanceModel
{
}

/// <summary>
/// Prize ids as the ints gifts carry (FreeGifts.prizeId).
/// </summary>
public static class ePrizeID
{
    public const int PRIZE_COINS = (int)TreasurePrizeType.CoinVariableAmount;
}

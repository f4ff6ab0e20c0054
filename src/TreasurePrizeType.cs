/// <summary>
/// What a prize or gift gives. Stored as an int (FreeGifts.prizeId).
/// </summary>
public enum TreasurePrizeType
{
    None,
    CoinVariableAmount,
}

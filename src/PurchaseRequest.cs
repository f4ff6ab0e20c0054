/// <summary>
/// One purchase asked of the store: the sku, the prize it stands for and its coins.
/// </summary>
public class PurchaseRequest
{
	public string _sku;
	public TreasurePrizeType _prizeType;
	public int _coinAmount;

	public PurchaseRequest(string sku, TreasurePrizeType prizeType, int coinAmount)
	{
		_sku = sku;
		_prizeType = prizeType;
		_coinAmount = coinAmount;
	}
}

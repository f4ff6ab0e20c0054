/// <summary>
/// One purchase asked of the store: its sku.
/// </summary>
public class PurchaseRequest
{
	public string _sku;

	public PurchaseRequest(string sku, TreasurePrizeType prizeType, int coinAmount)
	{
		_sku = sku;
	}
}

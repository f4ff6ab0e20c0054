// Stand-in for Prime31 GoogleIAB's purchase record (GooglePurchase): what the store stand-in
// (GoogleIAB) reports for an owned or just-bought product.
public class GooglePurchase
{
	public enum GooglePurchaseState { Purchased }

	public string productId;
	public string orderId;
	public GooglePurchaseState purchaseState;
}

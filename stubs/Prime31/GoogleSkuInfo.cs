// Stand-in for Prime31 GoogleIAB's product listing (GoogleSkuInfo): a product id and its price as
// the store shows it.
public class GoogleSkuInfo
{
	public string productId;
	public string price;
}

using UnityEngine;

public class IAPReceiptVerificationRequest {
	public string receipt;
	public string txId;
	public string sku;
	public int quantity;
	/// <summary>
	/// The Google Play fields go together with receipt, txId and sku.
	/// </summary>
	public string json;						// for Google Play
	public string userId;					// for Google Play
	public string signature;				// for Google Play
}

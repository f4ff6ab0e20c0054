using System;
using System.Collections.Generic;

/// <summary>
/// Checks one store purchase: the purchase data and signature the store sends before the purchase
/// completes, then the completed purchase. Verify returns true when the check is finished.
/// </summary>
public class IapSignatureCheck
{
	public string token;
	public string orderId;
	public string sku;
	public string json;
	public string signature;

	/// <summary>
	/// Keeps the store's purchase data and signature and reads the order id, sku and token from the
	/// data. The check stays open (false) until the purchase itself arrives.
	/// </summary>
	public bool Verify(string purchaseJson, string purchaseSignature)
	{
		json = purchaseJson;
		signature = purchaseSignature;

		if (!string.IsNullOrEmpty(purchaseJson))
		{
			try
			{
				Dictionary<string, object> data = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>>(purchaseJson);
				if (data != null)
				{
					orderId = GetString(data, "orderId", orderId);
					sku = GetString(data, "productId", sku);
					token = GetString(data, "purchaseToken", token);
				}
			}
			catch (Exception e)
			{
				FC.Debug.LogError("IapSignatureCheck: can't read purchase data: " + e.Message);
			}
		}

		return false;
	}

	/// <summary>
	/// Verifies the completed purchase's receipt. The receipt check with the server is the store
	/// job's; until it is joined no receipt counts as verified: the fail callback runs and the check
	/// ends.
	/// </summary>
	public bool Verify(GooglePurchase purchase, Action<GooglePurchase> onVerified, Action<string> onFailed, List<TrackingEvent> events)
	{
		if (purchase != null)
		{
			if (string.IsNullOrEmpty(orderId))
			{
				orderId = purchase.orderId;
			}
			if (string.IsNullOrEmpty(sku))
			{
				sku = purchase.productId;
			}
		}

		FC.Debug.LogWarning("IapSignatureCheck: receipt verification is not joined yet, receipt not verified: " + sku);
		if (onFailed != null)
		{
			onFailed("Your purchase could not be verified. Please try again.");
		}

		return true;
	}

	private static string GetString(Dictionary<string, object> data, string key, string defaultValue)
	{
		object value;
		if (data.TryGetValue(key, out value) && value != null)
		{
			return value.ToString();
		}
		return defaultValue;
	}
}

using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Checks one Google Play purchase: its data must be signed (RSA/SHA1) for the app's public key,
/// match the purchase and carry an unused order id. A verified purchase gives its goods once and
/// uploads its events. Verify returns true when the check is finished.
/// </summary>
public class IapSignatureCheck
{
	/// <summary>
	/// The base64 RSA public key (X.509) signatures are checked against: the key IAPManager inits the
	/// store with. The game ships a placeholder, so no signature verifies until a real key is set.
	/// </summary>
	public static string _publicKey = "YOUR_BASE64_RSA_PUBLIC_KEY";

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
	/// Verifies the completed purchase against the signed data kept by the first Verify. If it holds,
	/// the receipt is recorded, onVerified runs, the sku is recorded as purchased, its goods are given
	/// and the events uploaded (which records the verified spend); otherwise onFailed runs.
	/// </summary>
	public bool Verify(GooglePurchase purchase, Action<GooglePurchase> onVerified, Action<string> onFailed, List<TrackingEvent> events)
	{
		IAPManager iap = IAPManager.instance;
		string error = null;
		if (purchase == null || string.IsNullOrEmpty(json))
		{
			error = "no signed purchase data";
		}
		else if (!SignatureIsValid())
		{
			error = "bad signature";
		}
		else if (orderId != purchase.orderId || sku != purchase.productId)
		{
			error = "signed data is for another purchase";
		}
		else if (!iap.IsUniqueReceipt(orderId))
		{
			error = "repeated receipt";
		}

		if (error != null)
		{
			PersistedData data = DataPersister.instance._data;
			if (json != null)
			{
				data.shady = true;   // signed data that does not hold up
			}
			if (data.owedSkus != null)
			{
				data.owedSkus.Remove(sku);   // a refused purchase is owed nothing
			}
			RemoteSaves.instance.UploadUserError("IAP", string.Format("IapSignatureCheck: purchase refused ({0}): sku({1}) order({2})", error, sku, orderId), false);
			if (onFailed != null)
			{
				onFailed("Your purchase could not be verified.");
			}
			return true;
		}

		FC.Debug.Log("IapSignatureCheck: purchase verified: " + sku + " " + orderId);
		iap.AddReceipt(orderId);
		if (onVerified != null)
		{
			onVerified(purchase);
		}
		iap.AddPurchasedSkuUnverified(sku);
		PersistedDataChangeInfoPurchase.GiveGoodsForSku(sku, json, Brain.instance, ServerTimeManager.instance.GetServerTimeUtcNow(true), iap.GetPackageData());
		iap.SendEvents(true, events);
		DataPersister.instance.SaveData(true, false);
		return true;
	}

	private bool SignatureIsValid()
	{
		try
		{
			using (RSA rsa = RSA.Create())
			{
				rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(_publicKey), out _);
				return rsa.VerifyData(Encoding.UTF8.GetBytes(json), Convert.FromBase64String(signature ?? ""), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
			}
		}
		catch (Exception e)
		{
			FC.Debug.LogError("IapSignatureCheck: can't check the signature: " + e.Message);
			return false;
		}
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

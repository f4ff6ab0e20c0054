// Stand-in for Prime31 GoogleIAB (the Google Play billing plug-in): a store that takes no payment.
// Billing is reported supported; an inventory query lists each SKU asked for with a price read
// from its name ("unlock4_99" -> "$4.99"; "$0.99" when the name has none) and the products
// bought and not yet consumed. A purchase ALWAYS fails as not paid, unless a test's own call to
// SucceedNextPurchaseForTest has set exactly the next one to succeed. Answers arrive as
// GoogleIABManager events on a later frame.
using System.Collections.Generic;
using System.Text.RegularExpressions;

public static class GoogleIAB
{
	/// <summary>Google's "user canceled" response: what a purchase nobody paid for ends with.</summary>
	const int RESPONSE_NOT_PAID = 1;
	const int RESPONSE_BILLING_UNAVAILABLE = 3;

	static bool _initialized;
	static bool _logging;
	static string _nextPurchaseSignature;
	static int _orderCount;
	static readonly List<GooglePurchase> _owned = new List<GooglePurchase>();

	public static void enableLogging(bool shouldEnable) { _logging = shouldEnable; }

	/// <summary>Kept for the call's sake: the stand-in makes no signatures of its own to verify.</summary>
	public static void setAutoVerifySignatures(bool shouldVerify) { Log("setAutoVerifySignatures " + shouldVerify); }

	public static void init(string publicKey)
	{
		_initialized = true;
		Log("init: billing supported");
		GoogleIABManager.PostBillingSupported();
	}

	public static void queryInventory(string[] skus)
	{
		var infos = new List<GoogleSkuInfo>();
		foreach (string sku in skus) infos.Add(new GoogleSkuInfo { productId = sku, price = PriceOf(sku) });
		Log("queryInventory: " + infos.Count + " skus, " + _owned.Count + " owned");
		GoogleIABManager.PostQueryInventorySucceeded(new List<GooglePurchase>(_owned), infos);
	}

	static string PriceOf(string sku)
	{
		Match m = Regex.Match(sku ?? "", @"(\d+)_(\d\d)(?!.*\d)");
		return m.Success ? "$" + int.Parse(m.Groups[1].Value) + "." + m.Groups[2].Value : "$0.99";
	}

	public static void purchaseProduct(string sku, string developerPayload)
	{
		string signature = _nextPurchaseSignature;
		_nextPurchaseSignature = null;
		if (!_initialized)
		{
			GoogleIABManager.PostPurchaseFailed("Billing unavailable: init was not called", RESPONSE_BILLING_UNAVAILABLE);
			return;
		}
		if (signature == null)
		{
			Log("purchaseProduct " + sku + ": not paid");
			GoogleIABManager.PostPurchaseFailed("Purchase not paid: this store takes no payment (User canceled)", RESPONSE_NOT_PAID);
			return;
		}
		_orderCount++;
		var purchase = new GooglePurchase { productId = sku, orderId = "TEST.order." + _orderCount, purchaseState = GooglePurchase.GooglePurchaseState.Purchased };
		// the purchase as the store's JSON text, which the signature stands for
		string json = "{\"orderId\":" + Quote(purchase.orderId) + ",\"productId\":" + Quote(sku) + ",\"purchaseState\":0,\"developerPayload\":"
			+ Quote(developerPayload) + ",\"purchaseToken\":" + Quote("test-token-" + _orderCount) + "}";
		_owned.Add(purchase);
		Log("purchaseProduct " + sku + ": succeeded (set by a test)");
		GoogleIABManager.PostPurchaseCompleteAwaitingVerification(json, signature);
		GoogleIABManager.PostPurchaseSucceeded(purchase);
	}

	public static void consumeProduct(string sku)
	{
		GooglePurchase purchase = _owned.Find(p => p.productId == sku);
		if (purchase == null)
		{
			Log("consumeProduct " + sku + ": not owned");
			GoogleIABManager.PostConsumePurchaseFailed("consume failed: " + sku + " is not owned");
			return;
		}
		_owned.Remove(purchase);
		Log("consumeProduct " + sku + ": consumed");
		GoogleIABManager.PostConsumePurchaseSucceeded(purchase);
	}

	/// <summary>
	/// TESTS ONLY; no start-up code, setting or game class may call it. Makes exactly the next
	/// purchaseProduct succeed, reporting the given signature with the purchase.
	/// </summary>
	public static void SucceedNextPurchaseForTest(string signature)
	{
		_nextPurchaseSignature = signature ?? "";
	}

	static string Quote(string s) { return Newtonsoft.Json.JsonConvert.ToString(s); }

	static void Log(string message)
	{
		if (_logging) UnityEngine.Debug.Log("GoogleIAB: " + message);
	}
}

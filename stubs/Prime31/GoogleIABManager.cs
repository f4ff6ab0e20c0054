// Stand-in for Prime31 GoogleIAB's event hub (GoogleIABManager): the store's answers arrive as
// these events. The store stand-in (GoogleIAB) posts them and they are raised on a later frame
// (from EngineHost.OnFrame), as a real store answers asynchronously.
using System;
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable CS0067 // answers this store stand-in never gives (billing is always supported)
public static class GoogleIABManager
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string, int> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	static readonly List<KeyValuePair<int, Action>> _pending = new List<KeyValuePair<int, Action>>();

	internal static void PostBillingSupported() { Post(() => billingSupportedEvent?.Invoke()); }
	internal static void PostQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { Post(() => queryInventorySucceededEvent?.Invoke(purchases, skus)); }
	internal static void PostPurchaseCompleteAwaitingVerification(string json, string signature) { Post(() => purchaseCompleteAwaitingVerificationEvent?.Invoke(json, signature)); }
	internal static void PostPurchaseSucceeded(GooglePurchase purchase) { Post(() => purchaseSucceededEvent?.Invoke(purchase)); }
	internal static void PostPurchaseFailed(string error, int response) { Post(() => purchaseFailedEvent?.Invoke(error, response)); }
	internal static void PostConsumePurchaseSucceeded(GooglePurchase purchase) { Post(() => consumePurchaseSucceededEvent?.Invoke(purchase)); }
	internal static void PostConsumePurchaseFailed(string error) { Post(() => consumePurchaseFailedEvent?.Invoke(error)); }

	/// <summary>Queues an event for a later frame. EngineHost.Reset() drops frame hooks, so it hooks in again on each post.</summary>
	static void Post(Action raise)
	{
		_pending.Add(new KeyValuePair<int, Action>(Time.frameCount, raise));
		EngineHost.OnFrame -= RaisePending;
		EngineHost.OnFrame += RaisePending;
	}

	static void RaisePending()
	{
		foreach (var pending in _pending.ToArray())
		{
			if (pending.Key == Time.frameCount) continue;
			_pending.Remove(pending);
			try { pending.Value(); }
			catch (Exception e) { UnityEngine.Debug.LogException(e); }
		}
		if (_pending.Count == 0) EngineHost.OnFrame -= RaisePending;
	}
}

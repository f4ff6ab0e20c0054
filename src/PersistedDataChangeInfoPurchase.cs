using System;

/// <summary>
/// The save change for a purchase, and the store's coin packages.
/// </summary>
public class PersistedDataChangeInfoPurchase : PersistedDataChangeInfoBase
{
	/// <summary>
	/// Packages used until the tuning data brings the real list. The store job supplies them; until
	/// then the list is empty.
	/// </summary>
	public static IAPPackageData[] _defaultPackages = new IAPPackageData[0];

	public PersistedDataChangeInfoPurchase()
		: base()
	{
		_isAsync = false;
	}

	/// <summary>
	/// Reads the package list from the tuning data's JSON text. Empty or unreadable text keeps the
	/// default packages.
	/// </summary>
	public static void UpdateCoinPackages(string oldData, string newData, out IAPPackageData[] packages)
	{
		packages = _defaultPackages;
		if (string.IsNullOrEmpty(newData))
		{
			FC.Debug.LogWarning("PersistedDataChangeInfoPurchase.UpdateCoinPackages: no package data, using the defaults");
			return;
		}

		try
		{
			IAPPackageData[] parsed = JsonFx.Json.JsonReader.Deserialize<IAPPackageData[]>(newData);
			if (parsed != null && parsed.Length > 0)
			{
				packages = parsed;
			}
		}
		catch (Exception e)
		{
			FC.Debug.LogError("PersistedDataChangeInfoPurchase.UpdateCoinPackages: can't read package data: " + e.Message);
		}
	}

	/// <summary>
	/// Gives the goods of a verified purchase. Giving coins and items belongs to the store job; until
	/// it is joined nothing is given.
	/// </summary>
	public static void GiveGoodsForSku(string sku, string userData, Brain brain, DateTime now, IAPPackageData[] packages)
	{
		FC.Debug.LogWarning("PersistedDataChangeInfoPurchase.GiveGoodsForSku: giving goods is not joined yet, nothing given for " + sku);
	}
}

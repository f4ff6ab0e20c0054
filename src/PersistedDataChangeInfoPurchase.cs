using System;

/// <summary>
/// The save change for a purchase, and the store's coin packages.
/// </summary>
public class PersistedDataChangeInfoPurchase : PersistedDataChangeInfoBase
{
	/// <summary>
	/// Packages used until the tuning data brings the real list, dearest first (IAPManager.GetVipPointsForSku
	/// reads them in that order and takes the sixth as the cheapest).
	/// </summary>
	public static readonly IAPPackageData[] _defaultPackages = new IAPPackageData[]
	{
		new IAPPackageData { sku = "coin99_99", dollarPrice = 99.99f, vipPoints = 1000, coinAmount = 3000000 },
		new IAPPackageData { sku = "coin49_99", dollarPrice = 49.99f, vipPoints = 500, coinAmount = 1300000 },
		new IAPPackageData { sku = "coin19_99", dollarPrice = 19.99f, vipPoints = 200, coinAmount = 450000 },
		new IAPPackageData { sku = "coin9_99", dollarPrice = 9.99f, vipPoints = 100, coinAmount = 200000 },
		new IAPPackageData { sku = "coin4_99", dollarPrice = 4.99f, vipPoints = 50, coinAmount = 90000 },
		new IAPPackageData { sku = "coin1_99", dollarPrice = 1.99f, vipPoints = 20, coinAmount = 30000 },
	};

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
	/// Gives the goods of a verified purchase: the coins (with the VIP bonus) and VIP points of the
	/// package sold under that sku. The caller gives them once per receipt.
	/// </summary>
	public static void GiveGoodsForSku(string sku, string userData, Brain brain, DateTime now, IAPPackageData[] packages)
	{
		IAPPackageData package = packages != null ? Array.Find(packages, p => p.sku == sku) : null;
		if (package == null)
		{
			FC.Debug.LogError("PersistedDataChangeInfoPurchase.GiveGoodsForSku: no package for sku " + sku + ", nothing given");
			return;
		}

		PersistedData data = DataPersister.instance._data;
		double coins = package.FinalCoinAmount(brain._vipManagerModel);
		data.numCoins += coins;
		data.numCoinsEver += coins;
		data.vipPoints += package.vipPoints;
		FC.Debug.Log(string.Format("PersistedDataChangeInfoPurchase.GiveGoodsForSku: {0} gives {1} coins and {2} vip points, now {3} coins", sku, coins, package.vipPoints, (double)data.numCoins));
	}
}

using UnityEngine;

/// <summary>
/// One coin package of the store, as the tuning data (TuningData.coinPurchaseData) or a coin-store
/// promo lists it.
/// </summary>
[System.Serializable]
public class IAPPackageData
{
	public string sku;
	public float dollarPrice;
	public float vipPoints;
	public double coinAmount;

	/// <summary>
	/// The coins the player gets: the package's coins plus the VIP bonus.
	/// </summary>
	public double FinalCoinAmount(VipManagerModel vipManagerModel)
	{
		return coinAmount + GetVipAddCoinAmount(vipManagerModel);
	}

	/// <summary>
	/// The extra coins for the player's VIP level. The game's files define no VIP levels or bonus
	/// rates (VipManagerModel keeps none), so there is no bonus to add.
	/// </summary>
	public double GetVipAddCoinAmount(VipManagerModel vipManagerModel)
	{
		return 0;
	}
}

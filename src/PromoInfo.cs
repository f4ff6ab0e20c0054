using System;

/// <summary>
/// One promo as the server lists it (SaveResponse.p). The promo runs from _startTime to _endTime
/// (UTC). A player's instance of it starts when the player first sees it (the time kept in
/// PersistedDataLog.seenPromoLog): it is shown for _duration minutes, and _retriggerTime minutes
/// after that it may start again. A _retriggerTime of 0 or less never retriggers.
/// </summary>
[Serializable]
public class PromoInfo
{
	/// <summary>
	/// One purchase choice of a sale promo, with the amounts it gives.
	/// </summary>
	[Serializable]
	public class ComboInfo
	{
		public string _sku;
		public double _coinAmount;
		public double _expAmount;
		public int _keyAmount;
		public float _vipPoints;
		public float _bonusPercent;
		// A price, or the sku whose price is shown struck through.
		public string _strikeThrough;
	}

	public string _id;
	public string _segmentName;
	public int _priority;
	public int _priority2;
	public string _url;
	public DateTime _startTime;
	public DateTime _endTime;
	public float _duration;
	public float _showTime;
	public float _retriggerTime;
	public IAPPackageData[] _iapPackageData;
	public ComboInfo[] _combos;

	public bool IsCurrentlyValidPromo()
	{
		DateTime now = DateTime.UtcNow;
		return now >= _startTime && now < _endTime;
	}

	/// <summary>
	/// Valid, and either not seen yet or still within the display time of the current instance.
	/// </summary>
	public bool IsCurrentlyActivePromo()
	{
		if (!IsCurrentlyValidPromo())
		{
			return false;
		}

		PersistedDataLog log = PersistedDataLog.GetLog();
		DateTime seen;
		if (log == null || _id == null || !log.seenPromoLog.TryGetValue(_id, out seen))
		{
			return true;
		}

		return seen <= DateTime.UtcNow && DateTime.UtcNow < GetPromoInstanceDisplayEndTime(seen);
	}

	// A sale promo offers purchase choices.
	public bool IsSalePromo()
	{
		return _combos != null && _combos.Length > 0;
	}

	// A coin-store promo brings its own coin packages, which replace the store's.
	public bool IsCoinStorePromo()
	{
		return _iapPackageData != null && _iapPackageData.Length > 0;
	}

	/// <summary>
	/// The end of the display time of an instance seen at seenTime, at the latest the promo's end.
	/// </summary>
	public DateTime GetPromoInstanceDisplayEndTime(DateTime seenTime)
	{
		DateTime end = seenTime.AddMinutes(_duration);
		return end > _endTime ? _endTime : end;
	}

	/// <summary>
	/// The end of an instance seen at seenTime: its display time plus the retrigger delay.
	/// </summary>
	public DateTime GetPromoInstanceTriggerEndTime(DateTime seenTime)
	{
		return seenTime.AddMinutes(_duration + Math.Max(_retriggerTime, 0f));
	}

	public bool TimeForRetrigger(DateTime seenTime)
	{
		return _retriggerTime > 0 && IsCurrentlyValidPromo() && DateTime.UtcNow >= GetPromoInstanceTriggerEndTime(seenTime);
	}

	public string GetUniqueId()
	{
		return _id + "_" + _segmentName;
	}

	public ComboInfo GetCombo(int index)
	{
		if (_combos == null || index < 0 || index >= _combos.Length)
		{
			FC.Debug.LogError("PromoInfo.GetCombo: no combo " + index + " in promo " + _id);
			return null;
		}
		return _combos[index];
	}
}

using System;
using UnityEngine;

/// <summary>
/// The promo object on a downloaded promo prefab. PromoManager fills in its info when it is loaded.
/// </summary>
public class Promo : MonoBehaviour
{
	public PromoInfo _info;
	public string _id;
	public IAPPackageData[] _iapPackageDatas;
	public float _minutesBetweenShows;
	public string _validTheme;
	public PromoActionType[] _promoActions = new PromoActionType[0];
	// The lobby tile art of a LobbyPromo promo.
	public GameObject _lobbyPromo;

	private DateTime _lastShownTime = DateTime.MinValue;

	/// <summary>
	/// Active, and not shown within the last _minutesBetweenShows minutes.
	/// </summary>
	public bool ReadyToShow
	{
		get
		{
			if (_info == null || !_info.IsCurrentlyActivePromo())
			{
				return false;
			}
			return _minutesBetweenShows <= 0 || DateTime.UtcNow >= _lastShownTime.AddMinutes(_minutesBetweenShows);
		}
	}

	public void InitializePromo()
	{
		PromoManager.instance.ProcessNewPromo(this);
	}

	public void DestroyPromo()
	{
		PromoManager.instance.ProcessDeletedPromo(this);
		Destroy(gameObject);
	}

	// A promo past its end is removed.
	public void PotentiallyDeletePromo()
	{
		if (_info == null || !_info.IsCurrentlyValidPromo())
		{
			DestroyPromo();
		}
	}

	public bool IsThemeUnlockPromo()
	{
		return _promoActions != null && Array.IndexOf(_promoActions, PromoActionType.ThemeUnlock) >= 0;
	}

	/// <summary>
	/// Shows the promo's window when it is ready; showing it starts (or keeps) its seen time.
	/// </summary>
	public bool TryShowFullScreenWindow()
	{
		if (!ReadyToShow)
		{
			return false;
		}

		if (!UiManager.instance.ShowPromoPopup(this, null, "auto", null))
		{
			return false;
		}

		PromoManager.instance.GetAndSetEndTimeForPromoId(_info);
		_lastShownTime = DateTime.UtcNow;
		return true;
	}
}

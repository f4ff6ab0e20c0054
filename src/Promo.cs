using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The promo object on a downloaded promo prefab: its window (shown over the lobby, closed by a
/// click on it), what it does while active (_promoActions: a theme unlock of _validTheme, the lobby
/// tile art _lobbyPromo) and the server's info, which PromoManager fills in when it is loaded.
/// </summary>
public class Promo : MonoBehaviour, IPointerClickHandler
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
	private Action _noPurchaseCloseCb;

	/// <summary>
	/// Active, and not shown yet, or last shown _minutesBetweenShows minutes ago (0: shown once).
	/// </summary>
	public bool ReadyToShow
	{
		get
		{
			if (_info == null || !_info.IsCurrentlyActivePromo())
			{
				return false;
			}
			return _lastShownTime == DateTime.MinValue || (_minutesBetweenShows > 0 && DateTime.UtcNow >= _lastShownTime.AddMinutes(_minutesBetweenShows));
		}
	}

	/// <summary>
	/// The window stays hidden until it is shown. Loading the promo starts (or retriggers) the
	/// player's instance of it in the seen log; then its actions take effect.
	/// </summary>
	public void InitializePromo()
	{
		gameObject.SetActive(false);
		DateTime end = PromoManager.instance.GetAndSetEndTimeForPromoId(_info);
		FC.Debug.Log("Promo: " + _id + " (" + _info._segmentName + ") loaded, active until " + end.ToString("u") + ", actions: " + string.Join(",", _promoActions));
		PromoManager.instance.ProcessNewPromo(this);
	}

	public void DestroyPromo()
	{
		FC.Debug.Log("Promo: " + _id + " removed");
		PromoManager.instance.ProcessDeletedPromo(this);
		Destroy(gameObject);
	}

	// A promo whose instance is over (or whose promo has ended) is removed.
	public void PotentiallyDeletePromo()
	{
		if (_info == null || !_info.IsCurrentlyActivePromo())
		{
			DestroyPromo();
		}
	}

	public bool IsThemeUnlockPromo()
	{
		return _promoActions != null && Array.IndexOf(_promoActions, PromoActionType.ThemeUnlock) >= 0;
	}

	public bool TryShowFullScreenWindow()
	{
		if (!ReadyToShow || !UiManager.instance.ShowPromoPopup(this, null, "auto", null))
		{
			return false;
		}
		_lastShownTime = DateTime.UtcNow;
		return true;
	}

	/// <summary>
	/// UiManager.ShowPromoPopup: the window opens; noPurchaseCloseCb runs if it is closed.
	/// </summary>
	public void ShowWindow(Action noPurchaseCloseCb)
	{
		_noPurchaseCloseCb = noPurchaseCloseCb;
		gameObject.SetActive(true);
	}

	/// <summary>
	/// The window's close button: the window closes, PromoManager hears it, and the lobby's next
	/// pop-up may show.
	/// </summary>
	public void OnPointerClick(PointerEventData eventData)
	{
		gameObject.SetActive(false);
		UiManager.instance._currentFullScreenWindow = null;
		FC.Debug.Log("Promo: window closed: " + _id);
		Action cb = _noPurchaseCloseCb;
		_noPurchaseCloseCb = null;
		if (cb != null)
		{
			cb();
		}
		PromoManager.instance.OnPromoWindowClosed(this);
		PromoManager.instance.TryShowingLobbyPopUps();
	}
}

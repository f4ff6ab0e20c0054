using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// One tile of the tiled lobby: a theme's card, or the promo tile. Its collider meets the lobby's
/// loading and middle triggers as the grid scrolls. The tile's object is named after its theme id.
/// </summary>
[RequireComponent(typeof(BoxCollider2D))]
public class UITileNew : MonoBehaviour, IPointerClickHandler
{
    public SlotMachineLobbyConfig _theme;
    public bool _isPromo;
    public bool _addToQueue;
    public bool _locked;

    /// <summary>
    /// The tile's index in the lobby's tile list, promo tile included.
    /// </summary>
    public int _siblingIndex;

    // the tile prefab's parts: the card art goes under _artRoot while the tile is loaded
    public Transform _artRoot;
    public GameObject _lockIcon;
    public ThemeSelectorTags _tags;
    public ThemeSelectorCardObs _cardPrefab;
    public ThemeSelectorAnimation _loadingAnimationPrefab;
    // shown over the tile while its theme's bundle downloads, filling with the download's progress
    public DownloadAnimationControllerBase _downloadLock;

    public ThemeSelectorCardObs _card;
    private ThemeSelectorCardBorder _border;
    private int _themeIndex;
    private GameObject _promoArt;
    // the machine is starting from this tile: its card stays for the loading overlay
    private bool _launching;

    // the overlay's sides take this long to open over the machine (ClassicLoadingAnimation.OnMachineLoad)
    private const float MACHINE_REVEAL_TIME = 1.5f;

    public void SetTileInitial(SlotMachineLobbyConfig theme, int index)
    {
        _theme = theme;
        _isPromo = false;
        _themeIndex = index;
        _siblingIndex = index;
        gameObject.name = theme._id;
        // the collider covers the tile's cell, which UILobby sizes for the device
        GetComponent<BoxCollider2D>().size = UILobby.instance._tilesGrid.cellSize;
        ResetLockedStatus();

        // the promo tile goes in front of the themes, which moves every theme tile up by one
        UILobby.instance.OnPromoTileAddedOrRemoved += UpdateSiblingIndex;
    }

    void OnDestroy()
    {
        if (!_isPromo && UILobby.instance != null)
        {
            UILobby.instance.OnPromoTileAddedOrRemoved -= UpdateSiblingIndex;
        }
    }

    private void UpdateSiblingIndex()
    {
        _siblingIndex = _themeIndex + (UILobby.instance._promoTile != null ? 1 : 0);
    }

    public void SetPromoTileArt(string name, int index)
    {
        _isPromo = true;
        _siblingIndex = index;
        gameObject.name = name;
        GetComponent<BoxCollider2D>().size = UILobby.instance._tilesGrid.cellSize;

        _promoArt = new GameObject(name);
        _promoArt.transform.SetParent(_artRoot, false);
        _promoArt.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(name);
        FC.Debug.Log("UITileNew: promo tile " + name);
    }

    /// <summary>
    /// Shows the prefab at the middle of the tile, in place of any earlier one.
    /// </summary>
    public void ReplacePromoTileArt(GameObject prefab)
    {
        if (_promoArt != null)
        {
            Destroy(_promoArt);
        }

        _promoArt = Instantiate(prefab);
        _promoArt.transform.SetParent(transform, false);
        _promoArt.transform.localPosition = Vector3.zero;
        FC.Debug.Log("UITileNew: promo tile art " + prefab.name);
    }

    /// <summary>
    /// True when the tile lies wholly outside the visible width around the screen middle.
    /// </summary>
    public bool IsTileOffScreen()
    {
        float halfScreen = Brain._screenWidth / 2f;
        float halfTile = UILobby.instance._tilesGrid.cellSize.x / 2f;
        float middle = Brain.GetMiddleScreenPosition().x;
        float x = transform.position.x;
        return x + halfTile < middle - halfScreen || x - halfTile > middle + halfScreen;
    }

    /// <summary>
    /// Puts the tile's art one screen height below its place, ready to slide in.
    /// </summary>
    public void SetUpForSlideIn()
    {
        UiManager.instance._enteringLobbyAnimationsPlaying = true;
        _artRoot.localPosition = new Vector3(0f, -Brain.GetMiddleScreenPosition().y * 2f, 0f);
    }

    /// <summary>
    /// Slides the art back into place; the last tile ends the lobby's entering animations.
    /// </summary>
    public void SlideIn(float time, bool isLast = false)
    {
        Tweener slide = DOTween.To(() => _artRoot.localPosition, x => _artRoot.localPosition = x, Vector3.zero, time).SetEase(Ease.OutCubic);
        if (isLast)
        {
            slide.OnComplete(() => UiManager.instance._enteringLobbyAnimationsPlaying = false);
        }
    }

    /// <summary>
    /// Makes the theme's card (its art, grey and unlock states and border) under the tile.
    /// </summary>
    public void SetThemeTileArt()
    {
        _addToQueue = false;
        if (_card != null || _isPromo)
        {
            return;
        }

        _card = Utils.InstantiateAsChild(_cardPrefab.transform, _artRoot).GetComponent<ThemeSelectorCardObs>();
        _card._rotatorIndex = _themeIndex;
        _card._rotatorTotal = GameSettings.instance._themes.Length;
        _card.ResetRotator();
        foreach (ThemeSelectorCardRotator rotator in _card.GetComponentsInChildren<ThemeSelectorCardRotator>(true))
        {
            rotator.tile = this;
        }
        if (_card._borderPrefab != null)
        {
            _border = Utils.InstantiateAsChild(_card._borderPrefab, _card.transform).GetComponent<ThemeSelectorCardBorder>();
        }

        // the theme's art (a downloaded theme would bring its own card)
        Sprite art = Resources.Load<Sprite>("lobby/" + _theme._id);
        foreach (ThemeSelectorCard card in _card.GetComponentsInChildren<ThemeSelectorCard>(true))
        {
            card._animationRoot.GetComponent<SpriteRenderer>().sprite = art;
        }
        foreach (ThemeSelectorCardExtraData data in _card.GetComponentsInChildren<ThemeSelectorCardExtraData>(true))
        {
            data._title = Resources.Load<Sprite>("lobby/" + _theme._id + "_title");
            data._description = _theme._name;
        }

        ResetLockedStatus();
        ResetTag();
        UILobby.instance._tilesLoaded++;
        FC.Debug.Log("UITileNew: art set for " + _theme._id);
    }

    public void ClearTile(bool hiding)
    {
        _addToQueue = false;
        if (_card == null || _launching)
        {
            return;
        }

        Destroy(_card.gameObject);
        _card = null;
        _border = null;
        UILobby.instance._tilesLoaded--;
        FC.Debug.Log("UITileNew: art cleared for " + _theme._id + (hiding ? " (lobby hidden)" : string.Empty));
    }

    /// <summary>
    /// Locked unless the save has the theme unlocked (or every theme is, GameSettings
    /// _allThemesUnlocked): the lock shows, the card goes grey and its border fades. A theme that
    /// has just been unlocked plays its unlock state.
    /// </summary>
    public void ResetLockedStatus()
    {
        if (_isPromo)
        {
            return;
        }

        bool wasLocked = _locked;
        // a theme-unlock promo opens a locked theme while it is active
        _locked = !DataPersister.instance._data.IsMachineUnlocked(_theme._id) && !PromoManager.instance.IsThemeUnlocked(_theme._id);
        _lockIcon.SetActive(_locked);
        if (_card == null)
        {
            return;
        }

        if (_locked)
        {
            _card.MakeGrayed();
        }
        else if (wasLocked)
        {
            _card.MakeUnlock();
        }
        else
        {
            _card.MakeAnimated();
        }

        if (_border != null)
        {
            if (_locked)
            {
                _border.Fade();
            }
            else
            {
                _border.Restore();
            }
        }
    }

    public void ResetTag()
    {
        if (!_isPromo)
        {
            _tags.SetTags(_theme._TagType, _theme._SecondaryTagType);
        }
    }

    /// <summary>
    /// A tap centres the tile (UILobby.SelectTheme); once it is centred the lobby calls this again
    /// with null, and the machine starts. A locked theme does not start.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        UILobby lobby = UILobby.instance;
        if (_isPromo && !lobby._locked)
        {
            // the promo tile opens the active sale or coin-store promo
            PromoManager.instance.PromoTileClicked(transform);
            return;
        }
        if (_isPromo || _theme == null || lobby._locked || lobby._themeIsDownloading)
        {
            return;
        }

        if (_locked)
        {
            FC.Debug.Log("UITileNew: " + _theme._id + " is locked: it is not among the save's unlocked themes");
            return;
        }

        if (eventData != null)
        {
            // a tap on a fast-moving lobby only stops it
            if (lobby._speed < lobby._movementSettings._thresholdForHighSpeedClicks)
            {
                lobby.SelectTheme(_theme._id, true, 0.3f);
            }
            return;
        }

        lobby._startPlayingAfterJump = false;
        lobby._lastThemeIndex = _siblingIndex;
        lobby.SetLockStatus(true);
        LoadThemeBundle();
    }

    /// <summary>
    /// The theme's bundle: on disk, it is loaded; otherwise it is downloaded first, the lock
    /// showing its progress, and a failed download shows an error. The machine starts once the
    /// bundle has loaded (UiManager.GoBack lets it go). A request the download queue refuses
    /// leaves the tile and the lobby as they were.
    /// </summary>
    private void LoadThemeBundle()
    {
        DownloadRequestCallbackGroup callbacks = new DownloadRequestCallbackGroup();
        if (!DownloadManager.instance.IsThemeDownloaded(_theme._id))
        {
            FC.Debug.Log("UITileNew: " + _theme._id + " is not on disk: downloading it");
            UILobby.instance._themeIsDownloading = true;
            _downloadLock._parentTile = this;
            _downloadLock.gameObject.SetActive(true);
            _downloadLock.progress = 0;
            callbacks._statusCb = percent =>
            {
                FC.Debug.Log("UITileNew: " + _theme._id + " download " + percent + "%");
                _downloadLock.progress = percent;
            };
        }
        callbacks._successCb = OnThemeOnDisk;
        callbacks._assetBundleLoadedCb = req =>
        {
            FC.Debug.Log("UITileNew: " + _theme._id + " bundle loaded (" + req._assetBundle.LoadAllAssets().Length + " assets)");
            UiManager.instance.StartCoroutine(StartMachine());
        };
        callbacks._errorCb = OnThemeDownloadError;
        DownloadRequest request = DownloadManager.instance.DownloadTheme(_theme._id, DownloadRequestSource.Lobby, callbacks);
        if (!request._complete && DownloadManager.instance.IsThemeDownloading(_theme._id) == null)
        {
            UILobby.instance._themeIsDownloading = false;
            _downloadLock.gameObject.SetActive(false);
            UILobby.instance.SetLockStatus(false);
        }
    }

    private bool OnThemeOnDisk(DownloadRequest req)
    {
        if (UILobby.instance._themeIsDownloading)
        {
            UILobby.instance._themeIsDownloading = false;
            _downloadLock.AnimateOnUnlock();
        }
        req.LoadAssetBundle(DownloadRequestSource.Lobby);
        return true;
    }

    private void OnThemeDownloadError(DownloadRequest req)
    {
        FC.Debug.Log("UITileNew: " + _theme._id + " could not be downloaded: " + req._error);
        UILobby.instance._themeIsDownloading = false;
        _downloadLock.ShowError(_theme._name);
        _downloadLock.OnHide();
        _downloadLock.gameObject.SetActive(false);
        UILobby.instance.SetLockStatus(false);
        Brain.instance.ShowGenericErrorMessage("Error: " + _theme._name + " could not be downloaded. Please ensure you have a working internet connection.", null, "OK");
    }

    /// <summary>
    /// The loading overlay over the card while the machine loads, then the machine is shown.
    /// Runs on UiManager, since the lobby is hidden on the way.
    /// </summary>
    private IEnumerator StartMachine()
    {
        SetThemeTileArt();
        _launching = true;
        FC.Debug.Log("UITileNew: loading " + _theme._id);
        ThemeSelectorAnimation overlay = Instantiate(_loadingAnimationPrefab);
        overlay.PlayAnimation(_card.transform);
        yield return null;

        UiManager.instance.PlayTheme(_theme._id);
        bool playing = UiManager.instance._state == UiState.SlotMachine;
        if (playing)
        {
            UiManager.instance._inStateTransition = true;
            overlay.OnMachineLoad();
            yield return new WaitForSeconds(MACHINE_REVEAL_TIME);
            UiManager.instance._inStateTransition = false;
        }
        overlay.StopAnimation();
        _downloadLock.gameObject.SetActive(false);
        _launching = false;
        FC.Debug.Log("UITileNew: loading overlay done for " + _theme._id);

        if (!playing)
        {
            UILobby.instance.SetLockStatus(false);
        }
        else if (!UILobby.instance.gameObject.activeSelf)
        {
            ClearTile(true);
        }
    }
}

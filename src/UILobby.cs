using DG.Tweening;
using DG.Tweening.Core.Surrogates;
using LeanplumSDK;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Math = System.Math;

/// <summary>
/// Struct to contain a few values that control the movement of things in the tiled lobby
/// </summary>
[System.Serializable]
public class LobbyMovementSettings
{
    public float _normalDecelerationRate = 0.05f;
    public float _decelerationRateWhenMovingSlow = 0.0001f;
    public float _thresholdSpeedForDecelerationRateChange = 80f;
    public float _thresholdForHighSpeedClicks = 300f;
    public float _thresholdForLowSpeedClicks = 10f;
}

/// <summary>
/// Handles all aspects of the tiled lobby
/// </summary>
public class UILobby : MonoBehaviour
{
    public Image _backgroundImage;
    public ScrollRect _scrollRect;
    public GridLayoutGroup _tilesGrid;
    public UITileNew _tilePrefab;

    public TileLoadingTrigger _loadingTrigger;
    public TileLoadingTrigger _secondaryLoadingTrigger;
    public GameObject _tagsProviderPrefab;

    [Header("Config")]
    public LobbyMovementSettings _movementSettings;

    public static UILobby instance;

    [HideInInspector]
    public RectTransform _scrollRectTransform;

    [HideInInspector]
    public Vector2 _scrollRectShownPos;

    [HideInInspector]
    public bool _loaded;

    [HideInInspector]
    public bool _locked;

    [HideInInspector]
    public bool _themeIsDownloading;

    [HideInInspector]
    public bool _startPlayingAfterJump;

    private const int MIN_SPEC_MEM_MAX = 400;
    private const int MED_SPEC_MEM_MAX = 800;
    private const int MED_SPEC_TILE_LIMIT = 15;

    public int _currentCenteredTheme = 0;

    private SlotMachineLobbyConfig[] _themes;
    private List<UITileNew> _tiles;

    [HideInInspector]
    public UITileNew _promoTile;

    public float _speed;
    public int _tilesLoaded;
    public int _lastThemeIndex = 0;

    [HideInInspector]
    public Dictionary<string, ThemeTagData> _themeTagOverrides;

    public event Action OnPromoTileAddedOrRemoved;

    [HideInInspector]
    public bool _instantiatingTiles;
    private bool _firstBuild = false;
    private bool _checkedTuningData = false;

    private int _slideStartIndex;
    private int _totalTilesToSlide;

    private string _nextThemeToPlay;

    public bool _tryEnterTournament = false;

    private GameObject _gameSpecificObject; 

    /// <summary>
    /// Set up the required singleton instance
    /// Also build references to required RectTransforms and matching correct settings to app type (phone/tablet)
    /// Additionally instantiate required tiles and prefabs
    /// </summary>
    void Awake()
    {
        // A tags provider from GameSettings takes priority over the prefab on this component.
        GameObject tagsProvider = GameSettings.instance._tiledLobbyTagsProvider != null ? GameSettings.instance._tiledLobbyTagsProvider : _tagsProviderPrefab;
        Utils.InstantiateAsChild(tagsProvider.transform, transform);

        _scrollRectTransform = _scrollRect.gameObject.GetComponent<RectTransform>();

        if (GameSettings.instance._useTiledLobbyCustomCellSize)
        {
            _tilesGrid.cellSize = GameSettings.instance._tiledLobbyCustomCellSize;
        }

        // An aspect ratio of at least 1.6 is treated as a phone; anything narrower uses the tablet
        // settings.
        if (Brain._aspectRatio >= 1.6f)
        {
            if (GameSettings.instance._useTiledLobbyYPos)
            {
                _scrollRectTransform.localPosition = new Vector2(_scrollRectTransform.localPosition.x, GameSettings.instance._tiledLobbyYPos);
                // The shown position is recorded only when a custom Y is configured;
                // CheckReadyForSecondaryBuild waits until the scroll rect reaches this Y.
                _scrollRectShownPos = _scrollRectTransform.localPosition;
            }

            if (GameSettings.instance._useTiledLobbyHeight)
            {
                _scrollRectTransform.sizeDelta = new Vector2(_scrollRectTransform.sizeDelta.x, GameSettings.instance._tiledLobbyHeight);
            }

            if (GameSettings.instance._useTiledLobbyCustomScale)
            {
                _tilesGrid.cellSize = new Vector2(_tilesGrid.cellSize.x * GameSettings.instance._tiledLobbyCustomScale.x,
                    _tilesGrid.cellSize.y * GameSettings.instance._tiledLobbyCustomScale.y);
            }

            _movementSettings = GameSettings.instance._lobbyMovementSettingsPhone;
        }
        else
        {
            if (GameSettings.instance._useTiledLobbyTabletYPos)
            {
                _scrollRectTransform.localPosition = new Vector2(_scrollRectTransform.localPosition.x, GameSettings.instance._tiledLobbyTabletYPos);
                _scrollRectShownPos = _scrollRectTransform.localPosition;
            }

            if (GameSettings.instance._useTiledLobbyTabletHeight)
            {
                _scrollRectTransform.sizeDelta = new Vector2(_scrollRectTransform.sizeDelta.x, GameSettings.instance._tiledLobbyTabletHeight);
            }

            if (GameSettings.instance._useTiledLobbyCustomScaleTablet)
            {
                _tilesGrid.cellSize = new Vector2(_tilesGrid.cellSize.x * GameSettings.instance._tiledLobbyCustomScaleTablet.x,
                    _tilesGrid.cellSize.y * GameSettings.instance._tiledLobbyCustomScaleTablet.y);
            }

            _movementSettings = GameSettings.instance._lobbyMovementSettingsTablet;
        }

        if (GameSettings.instance._useTiledLobbyCustomPadding)
        {
            _tilesGrid.padding = GameSettings.instance._tiledLobbyCustomPadding;
        }

        // Set after the layout work but before tiles are created, so tile setup that reaches
        // UILobby.instance finds this object.
        instance = this;
        _tilesGrid.constraintCount = GameSettings.instance._itemsPerColumn;

        if (Brain._aspectRatio >= 1.6f)
        {
            _tilesGrid.spacing = GameSettings.instance._tiledLobbySpacing;
        }
        else
        {
            if (GameSettings.instance._useTiledLobbyCustomSpacingTablet)
            {
                _tilesGrid.spacing = GameSettings.instance._tiledLobbySpacingTablet;
            }
            else
            {
                _tilesGrid.spacing = GameSettings.instance._tiledLobbySpacing;
            }
        }

        _themes = GameSettings.instance._themes;
        int len = _themes.Length;

        _tiles = new List<UITileNew>();

        for (int i = 0; i < len; i++)
        {
            UITileNew tile = Instantiate(_tilePrefab) as UITileNew;
            tile.gameObject.transform.SetParent(_tilesGrid.transform, false);
            tile.SetTileInitial(_themes[i], i);
            _tiles.Add(tile);
        }

        // One extra cell width is allowed for the promo tile, which Build adds only outside the
        // classic and vacation modes.
        int extraTileWidth = (GameSettings.instance._isClassic || GameSettings.instance._isSlotsVacation) ? 0 : 1; // for lbp tile

        if (SystemInfo.systemMemorySize >= MED_SPEC_MEM_MAX)
        {
            // Twice the full row width means the secondary trigger covers every tile wherever the
            // lobby is scrolled; for example 20 themes plus the promo tile with 200-unit cells and
            // 10-unit spacing give 210 × 42 = 8820 units.
            _secondaryLoadingTrigger.SetWidth((_tilesGrid.cellSize.x + _tilesGrid.spacing.x) * ((len + extraTileWidth) * 2f));
            _secondaryLoadingTrigger._onlyLoadTiles = true;
            FC.Debug.Log("UILobby: High spec device in use, memory = " + SystemInfo.systemMemorySize + ", loading all tiles");
        }
        else if (SystemInfo.systemMemorySize >= MIN_SPEC_MEM_MAX)
        {
            // Covers about 15 tiles plus the promo tile, and with _onlyLoadTiles off, tiles that
            // leave it are cleared again.
            _secondaryLoadingTrigger.SetWidth((_tilesGrid.cellSize.x + _tilesGrid.spacing.x) * (MED_SPEC_TILE_LIMIT + extraTileWidth));
            _secondaryLoadingTrigger._onlyLoadTiles = false;
            FC.Debug.Log("UILobby: Medium spec device in use, memory = " + SystemInfo.systemMemorySize + ", loading " + MED_SPEC_TILE_LIMIT + " tiles");
        }
        else
        {
            FC.Debug.Log("UILobby: Low spec device in use, memory = " + SystemInfo.systemMemorySize + ", loading only visible tiles");
        }

        // initialize theme tags with overrides
        if (GameSettings.instance._tagOverrides.Length > 0)
        {
            ThemeTagOverride[] overrides = GameSettings.instance._tagOverrides;
            _themeTagOverrides = new Dictionary<string, ThemeTagData>();
            for (int i = 0; i < overrides.Length; i++)
            {
                // Only the first override per theme id is kept; later duplicates are skipped.
                if (!_themeTagOverrides.ContainsKey(overrides[i]._theme))
                {
                    _themeTagOverrides.Add(overrides[i]._theme, 
                        new ThemeTagData((int)overrides[i]._primaryTag, (int)overrides[i]._secondaryTag));
                }
            }
        }

        CreateGameSpecificObject();

        _firstBuild = true;
    }

    /// <summary>
    /// Connect to the specific thing and do stuff when tuning data is loaded
    /// </summary>
    void Start()
    {
        TuningDataManager.instance.AddOnGotTuningDataCallback(OnDataLoaded);
    }

    /// <summary>
    /// Updates the scrolling speed to make movements smoother
    /// </summary>
    void Update()
    {
        // adjust the speed of the movement to make it more natural
		_speed = Math.Abs(_scrollRect.velocity.magnitude);
        // Below the threshold speed, the much smaller rate makes a slow drag stop almost at once
        // instead of gliding.
        if (_speed < _movementSettings._thresholdSpeedForDecelerationRateChange)
        {
            _scrollRect.decelerationRate = _movementSettings._decelerationRateWhenMovingSlow;
        }
        else
        {
            _scrollRect.decelerationRate = _movementSettings._normalDecelerationRate;
        }

        // if we're not already loading queued tiles, start loading them
        if (_instantiatingTiles == false && _secondaryLoadingTrigger.gameObject.activeInHierarchy)
        {
            StartCoroutine(InstantiateTileQueue());
        }
    }

    /// <summary>
    /// Build the tiles themselves, does not create them as that has previously been done in Awake()
    /// </summary>
    public void Build()
    {
        // background
        _backgroundImage.sprite = Resources.Load<Sprite>("lobby_background");

        _loadingTrigger.gameObject.SetActive(true);

        // add promo tile
        if (!GameSettings.instance._isClassic && !GameSettings.instance._isSlotsVacation)
        {
            GameObject specialPromoOverride = null;
            
            // check if there is a special lobby promo
            if (PromoManager.instance != null)
            {
                List<Promo> promos = PromoManager.instance._promos;
                for (int i = 0; i < promos.Count; i++)
                {
                    for (int j = 0; j < promos[i]._promoActions.Length; j++)
                    {
                        if (promos[i]._promoActions[j] == PromoActionType.LobbyPromo)
                        {
                            specialPromoOverride = promos[i]._lobbyPromo;
                            break;
                        }
                    }

                    if (specialPromoOverride != null)
                    {
                        break;
                    }
                }
            }

            if (specialPromoOverride != null)
            {
                // Both overloads insert at index 0, which shifts every theme tile's position in
                // _tiles up by one.
                CreatePromoTile(0, specialPromoOverride);
            }
            else
            {
                CreatePromoTile(0, "promos2");
            }
        }

        _loaded = true;
        _locked = false;

        // jump to the right theme if there's one defined
        if (!string.IsNullOrEmpty(_nextThemeToPlay))
        {
            SelectTheme(_nextThemeToPlay, true);

            _nextThemeToPlay = string.Empty;
        }
        // jump to the highest playable after the initial build.
        else if (_firstBuild)
        {
            SelectTheme(HelperMethods.GetLastMachineOrHighestPlayable(), false);

        }
        // this is a late game rebuild so jump to last known theme
        else if (_lastThemeIndex > 0)
        {
            JumpToTheme(_lastThemeIndex);
        }

        // Devices at or below the minimum memory size never get a secondary build and keep loading
        // only visible tiles.
        if (SystemInfo.systemMemorySize > MIN_SPEC_MEM_MAX)
        {
            // is this the first build?
            if (_firstBuild && PromoManager.instance != null)
            {
                // On the first build the switch to the secondary trigger waits for the promo
                // window to close; SecondaryBuild unsubscribes itself.
                PromoManager.instance._onPromoWindowClosed += SecondaryBuild;
            }
            else
            {
                StartCoroutine(CheckReadyForSecondaryBuild());
            }
        }
    }

    IEnumerator CheckReadyForSecondaryBuild()
    {
        // Waits for the scroll rect to reach its shown Y and for the game to finish loading,
        // checking once per frame.
        while (_scrollRectTransform.localPosition.y != _scrollRectShownPos.y || !Brain.FullyLoaded)
        {
            yield return null;
        }

        SecondaryBuild(null);
    }

    private void SecondaryBuild(Promo promo)
    {
        if (_firstBuild)
        {
            if (PromoManager.instance != null)
            {
                PromoManager.instance._onPromoWindowClosed -= SecondaryBuild;
            }
            _firstBuild = false;
        }

        // kill loading trigger so we don't destroy tiles we care about
        // and set the right amount of tiles to always be there
        _loadingTrigger._active = false;
        _loadingTrigger.gameObject.SetActive(false);
        _secondaryLoadingTrigger.gameObject.SetActive(true);
    }

    /// <summary>
    /// Set the provided theme as the next one to be played.
    /// </summary>
    public void SetNextThemeToPlay(string nextTheme)
    {
        _nextThemeToPlay = nextTheme;
    }

    /// <summary>
    /// Create a promo tile with the named art (this method should only be called internally by build, like during LayoutChange).
    /// </summary>
    public void CreatePromoTile(int index, string name = "promos")
    {
        // Only one promo tile can exist; later calls do nothing until Hide destroys it.
        if (_promoTile != null)
        {
            return;
        }

        _promoTile = Instantiate(_tilePrefab) as UITileNew;
        _promoTile.transform.SetParent(_tilesGrid.transform, false);
        _promoTile.transform.SetSiblingIndex(index);
        _promoTile.SetPromoTileArt(name, index);
        _tiles.Insert(index, (_promoTile));

        // Forces layout at once so tile positions already include the inserted promo tile before
        // listeners react.
        Canvas.ForceUpdateCanvases();

        if (OnPromoTileAddedOrRemoved != null)
        {
            OnPromoTileAddedOrRemoved();
        }
    }

    /// <summary>
    /// Create a promo tile and show the passed in prefab at the middle of the tile.
    /// </summary>
    public void CreatePromoTile(int index, GameObject promo)
    {
        CreatePromoTile(index, "promos2");
        _promoTile.ReplacePromoTileArt(promo);
    }

    /// <summary>
    /// Gets a list of the tiles that should slide in at lobby entry based on the 
    /// center tile.
    /// </summary>
    public void GetVisibleTilesForSlideIn()
    {
        bool foundStartingTile = false;
        bool foundEndingTile = false;
        int endingIndex = 0;
        int loopCounter = 0;

        // check ending tile
        int length = _tiles.Count;
        // Walks right from the centred tile, preparing each on-screen tile to slide in, until it
        // meets an off-screen tile or the end of the list.
        while (!foundEndingTile)
        {
            int index = _currentCenteredTheme + loopCounter;

            if (index < length)
            {
                if (_tiles[index].IsTileOffScreen())
                {
                    foundEndingTile = true;
                    endingIndex = index - 1;
                }
                else
                {
                    _tiles[index].SetUpForSlideIn();
                }
            }
            else // we've reached then end of all the tiles
            {
                foundEndingTile = true;
                endingIndex = index - 1;
            }
            loopCounter++;
        }
                
        loopCounter = 0;
                
        // check starting index
        while (!foundStartingTile)
        {
            int index = _currentCenteredTheme - loopCounter;

            if (index >= 0)
            {
                if (_tiles[index].IsTileOffScreen())
                {
                    foundStartingTile = true;
                    _slideStartIndex = index + 1;
                }
                else
                {
                    _tiles[index].SetUpForSlideIn();
                } 
            }
            else // we've reached then end of all the tiles
            {
                foundStartingTile = true;
                _slideStartIndex = index + 1;
            }
            loopCounter++;
        }

        // Counts the tiles from start to end inclusive; for example start 3 and end 7 give 5
        // tiles.
        _totalTilesToSlide = endingIndex + 1 - _slideStartIndex;
    }

    /// <summary>
    /// Slides in the tiles visible on the screen, and sets the tile to be ready for lobby music when complete.
    /// </summary>
    public IEnumerator SlideInVisibleTiles()
    {
        float animTime = 0.3f;

        if (GameSettings.instance._isSlotsVacation)
        {
            animTime = 0.1f;
        }

        // Tiles slide in one after another, each waiting animTime seconds, so the last one starts
        // after (count - 1) × animTime.
        for (int i = 0; i < _totalTilesToSlide; i++)
        {
            if (i == _totalTilesToSlide - 1)
            {
                // this is the last tile to slide, do something different on animation complete.
                _tiles[_slideStartIndex + i].SlideIn(animTime, true);
        
            }
            else
            {
                _tiles[_slideStartIndex + i].SlideIn(animTime);
            }

            yield return new WaitForSeconds(animTime);
        }
    }

    private IEnumerator InstantiateTileQueue()
    {
        _instantiatingTiles = true;

        int count = 0;
        bool atEnd = false;
        bool atStart = false;
        bool isMoving = false;

        // Spreads outward from the centred tile on both sides at once, loading at most one queued
        // tile per side per frame.
        while (!atEnd || !atStart)
        {
            int index = _currentCenteredTheme + count;

            if (index < _tiles.Count)
            {
                if (_tiles[index]._addToQueue == true)
                {
                    _tiles[index].SetThemeTileArt();

                    // When the lobby is scrolling at 5 or more, the pass stops after one load so
                    // loading doesn't compete with the movement.
                    if (_speed >= 5f)
                    {
                        isMoving = true;
                        break;
                    }
                    else
                    {
                        yield return null;
                    }
                }
            }
            else
            {
                atEnd = true;
            }

            index = _currentCenteredTheme - count;

            if (index >= 0)
            {
                if (_tiles[index]._addToQueue == true)
                {
                    _tiles[index].SetThemeTileArt();

                    if (_speed >= 5f)
                    {
                        isMoving = true;
                        break;
                    }

                    yield return null;
                }
            }
            else
            {
                atStart = true;
            }

            count++;
        }

        if (isMoving)
        {
			// After stopping early, waits a fixed 15 frames before another pass can begin.
			int timerFrames = MED_SPEC_TILE_LIMIT;
            while (timerFrames > 0)
            {
                timerFrames--;
                yield return null;
            }
        }

        isMoving = false;

        // On high-memory devices the secondary trigger is switched off once every theme has
        // loaded, which also stops Update from starting more passes.
        if (_tilesLoaded == _themes.Length && SystemInfo.systemMemorySize >= MED_SPEC_MEM_MAX)
        {
            _secondaryLoadingTrigger.gameObject.SetActive(false);
        }

        _instantiatingTiles = false;
    }

    /// <summary>
    /// Centers the tiled lobby scroller view on the tile matching the provided theme id and starts playing it if told to.
    /// </summary>
    public void SelectTheme(string theme, bool startPlaying = false, float time = 0f, bool fromPromo = false)
    {
        for (int i = 0; i < _tiles.Count; i++)
        {
            // The promo tile is skipped and the first match is used, so the index includes any
            // promo tile in front.
            if (!_tiles[i]._isPromo && _tiles[i]._theme._id == theme)
            {
                _startPlayingAfterJump = startPlaying;
                _tryEnterTournament = fromPromo;
                JumpToTheme(i, startPlaying, time);
                FC.Debug.Log(string.Format("*********** UILobby: SelectTheme: theme({0}) startPlaying({1})", theme, startPlaying));
                return;
            }
        }

        FC.Debug.Log(string.Format("*********** UILobby: SelectTheme: Couldn't find theme({0}), not doing anything.", theme));
    }

    private void JumpToTheme(int index, bool startPlaying = false, float time = 0f)
    {
        // Moves the grid by the tile's distance from the screen middle, which puts that tile at
        // the centre.
        float diff = Brain.GetMiddleScreenPosition().x - _tiles[index].gameObject.transform.position.x;
        float newPos = _tilesGrid.transform.position.x + diff;

        _tilesGrid.transform.DOMove(new Vector3(newPos, _tilesGrid.transform.position.y, _tilesGrid.transform.position.z), time)
            .SetEase(Ease.OutCubic).OnComplete(() =>
            {
                if (startPlaying)
                {
                    // A null pointer event stands for a tap once the tile is centred.
                    _tiles[index].OnPointerClick(null);
                }

                Canvas.ForceUpdateCanvases();
            });
    }

    /// <summary>
    /// Resets the lock status of all of the tiles in the tiled lobby.
    /// </summary>
    public void ResetLockedStatus()
    {
        // An inactive lobby is left alone; its tiles are reset the next time they are built.
        if (!gameObject.activeSelf)
        {
            return;
        }

        for (int i = 0; i < _tiles.Count; i++)
        {
            _tiles[i].ResetLockedStatus();
            _tiles[i].ResetTag();
        }
    }

    /// <summary>
    /// Called on the unlock of a theme due to a promo.
    /// </summary>
    public void SetThemeUnlockPromo()
    {
        ResetLockedStatus();
    }

    /// <summary>
    /// Callback for getting the tuning data we need for the early unlock logic.
    /// </summary>
    public void OnDataLoaded(TuningData data)
    {
        ResetLockedStatus();

        // Jumps to the last or highest playable theme only the first time tuning data arrives;
        // later updates only refresh locks and tags.
        if (!_checkedTuningData)
        {
            SelectTheme(HelperMethods.GetLastMachineOrHighestPlayable());
            _checkedTuningData = true;
        }
    }

    /// <summary>
    /// Used to lock the whole tiled lobby.
    /// </summary>
    public void SetLockStatus(bool locked)
    {
        _locked = locked;
    }

    /// <summary>
    /// Centers the tiled lobby view on the first tile.  Theoretically called by buttons in the UI.
    /// </summary>
    public void Reset()
    {
        ResetLockedStatus();

        SelectTheme(UiManager.GetFirstTheme());
    }

    /// <summary>
    /// Simulate the lock of a scroll of a scrollrect.
    /// </summary>
    public void LockScrolling(bool lockScrolling)
    {
        var canvasGroup = _scrollRect.GetComponent<CanvasGroup>();
        if (canvasGroup == null)
        {
            // surely every scrollrect has a CanvasGroup so this shouldn't happen
            FC.Debug.LogError("There's no canvas group on the scroll rect! Something is VERY WRONG!");
        }
        else
        {
            canvasGroup.blocksRaycasts = !lockScrolling;
        }
    }

    /// <summary>
    /// Called when the tiled lobby UI is exiting.
    /// </summary>
    public void Hide()
    {
        // Cleared before the active check, so the next Build restores the last theme instead of
        // repeating the first-build jump; a first build still waiting for the promo window stops
        // waiting here, since SecondaryBuild unsubscribes only on a first build.
        _firstBuild = false;
        if (PromoManager.instance != null)
        {
            PromoManager.instance._onPromoWindowClosed -= SecondaryBuild;
        }

        if (!gameObject.activeSelf)
        {
            return;
        }

        // Puts the triggers back to their first-build state so the next Show loads only what is
        // visible at first.
        _loadingTrigger._active = true;
        _secondaryLoadingTrigger.gameObject.SetActive(false);

        DOTween.ToAlpha(() => _backgroundImage.color, x => _backgroundImage.color = x, 0f, 0.1f);

        for (int i = 0; i < _tiles.Count; i++)
        {
            if (!_tiles[i]._isPromo)
            {
                _tiles[i].ClearTile(true);
            }
        }

        if (_promoTile != null)
        {
            // The promo tile is removed from _tiles before it is destroyed so indices match the
            // sibling order again, and CreatePromoTile can then add a new one.
            _tiles.Remove(_promoTile);
            Destroy(_promoTile.gameObject);

            if (OnPromoTileAddedOrRemoved != null)
            {
                OnPromoTileAddedOrRemoved();
            }
        }

        gameObject.SetActive(false);
        _instantiatingTiles = false;
        _backgroundImage.sprite = null;

        UiManager.instance.UnloadAssets(0.5f, true);
    }

    /// <summary>
    /// Called when the tiled lobby UI is shown.
    /// </summary>
    public void Show()
    {
        gameObject.SetActive(true);

        DOTween.ToAlpha(() => _backgroundImage.color, x => _backgroundImage.color = x, 1, 0.1f);

        this.LockScrolling(false);

        Build();
    }

    private void CreateGameSpecificObject()
    {
        // An empty path means no game-specific object; a path that fails to load is skipped
        // without error.
        if (GameSettings.instance._footprint.tiledLobbyGameSpecificObject != string.Empty)
        {
            GameObject prefab = Resources.Load(GameSettings.instance._footprint.tiledLobbyGameSpecificObject) as GameObject;

            if (prefab != null)
            {
                _gameSpecificObject = Instantiate(prefab);
            }

            if (_gameSpecificObject != null)
            {
                _gameSpecificObject.transform.parent = transform;
                _gameSpecificObject.transform.position = Vector3.zero;
            }
        }
    }

    private void DestroyGameSpecificObject()
    {
        Destroy(_gameSpecificObject);
    }
}

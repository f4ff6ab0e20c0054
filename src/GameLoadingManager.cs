using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The first scene's root object: it builds and joins the game's objects, as the scene and its
/// prefabs would, in code and in their plainest form (blank art).
/// </summary>
public class GameLoadingManager : MonoBehaviour
{
    /// <summary>
    /// The settings file (Resources/settings.json): what the scene's GameSettings and GameConsts
    /// hold.
    /// </summary>
    public class Settings
    {
        public double startCoins;
        public bool _allThemesUnlocked, _isClassic, _isSlotsVacation;
        public int _itemsPerColumn;
        public Vector2 _tiledLobbySpacing;
        public LobbyMovementSettings _lobbyMovementSettingsPhone, _lobbyMovementSettingsTablet;
        public Theme[] _themes;
        public ThemeTagOverride[] _tagOverrides;
        public List<string> INITIAL_THEMES;
        public float START_KEYS;
        public string ON_CONNECTED_GIFT_GUID;
        public ulong ON_CONNECTED_COIN_BONUS;
    }

    public class Theme
    {
        public string _id, _name;
    }

    public static GameLoadingManager instance;
    public static bool _loaded;

    public ReelSpinManager _reelSpinManager;
    public Sprite[] _tournamentGuestSprites = new Sprite[0];

    private Transform _prefabs;

    private void Awake()
    {
        instance = this;
        FC.Debug.Log("GameLoadingManager: loading started");

        // the tournament guests' pictures, as the scene holds them (blank art)
        _tournamentGuestSprites = new Sprite[TournamentDataManagerModel.NUM_GUEST_PICTURES];
        for (int i = 0; i < _tournamentGuestSprites.Length; i++)
        {
            _tournamentGuestSprites[i] = Resources.Load<Sprite>("guest-" + i);
        }
    }

    private IEnumerator Start()
    {
        BuildSettings();
        BuildCamera();
        BuildServices();
        BuildBrain();
        // one frame, so that Brain.Start measures the screen before the UI is laid out for it
        yield return null;
        BuildUi();
        BuildAdsAndHelp();
        BuildPromos();
        BuildLobby();
        BuildSlotMachine();
        BuildXpMusicAndTuning();
        // first-time milestones: they listen to the slot machine model, XP, keys and the store
        new Tracking(Brain.instance);

        _loaded = true;
        Brain brain = Brain.instance;
        brain.StartCoroutine(brain.CheckFullyLoaded());
        brain.StartCoroutine(brain.SetupCudlr(1f));
    }

    /// <summary>
    /// A prefab: an object under an inactive holder, so that only its copies wake and run.
    /// </summary>
    private GameObject NewPrefab(string name)
    {
        if (_prefabs == null)
        {
            _prefabs = NewChild(gameObject, "Prefabs").transform;
            _prefabs.gameObject.SetActive(false);
        }
        return NewChild(_prefabs.gameObject, name);
    }

    private static GameObject NewChild(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    private void BuildSettings()
    {
        Settings file = JsonReader.Deserialize<Settings>(Resources.Load<TextAsset>("settings").text);

        GameObject go = new GameObject("GameSettings");
        GameSettings settings = go.AddComponent<GameSettings>();
        settings.startCoins = file.startCoins;
        settings._allThemesUnlocked = file._allThemesUnlocked;
        settings._isClassic = file._isClassic;
        settings._isSlotsVacation = file._isSlotsVacation;
        settings._itemsPerColumn = file._itemsPerColumn;
        settings._tiledLobbySpacing = file._tiledLobbySpacing;
        settings._lobbyMovementSettingsPhone = file._lobbyMovementSettingsPhone;
        settings._lobbyMovementSettingsTablet = file._lobbyMovementSettingsTablet;
        settings._tagOverrides = file._tagOverrides;
        settings._themes = new SlotMachineLobbyConfig[file._themes.Length];
        for (int i = 0; i < file._themes.Length; i++)
        {
            SlotMachineLobbyConfig theme = NewPrefab(file._themes[i]._id).AddComponent<SlotMachineLobbyConfig>();
            theme._id = file._themes[i]._id;
            theme._name = file._themes[i]._name;
            settings._themes[i] = theme;
        }

        GameConsts consts = go.AddComponent<GameConsts>();
        consts.INITIAL_THEMES = file.INITIAL_THEMES;
        consts.START_KEYS = file.START_KEYS;
        consts.ON_CONNECTED_GIFT_GUID = file.ON_CONNECTED_GIFT_GUID;
        consts.ON_CONNECTED_COIN_BONUS = file.ON_CONNECTED_COIN_BONUS;
    }

    /// <summary>
    /// The XP bar's parts, the music (the lobby's to start with) and sounds beside the audio player, and
    /// dynamic tuning, which listens to the slot machine model's spins.
    /// </summary>
    private void BuildXpMusicAndTuning()
    {
        ExpManager xp = ExpManager.instance;
        xp._progressBar = NewChild(xp.gameObject, "Bar").AddComponent<ProgressBarControlBase>();
        xp._levelText = NewChild(xp.gameObject, "LevelText").AddComponent<TextBoxProxy>();
        xp._levelStarText = NewChild(xp.gameObject, "LevelStarText").AddComponent<TextBoxProxy>();
        xp._expText = NewChild(xp.gameObject, "ExpText").AddComponent<TextBoxProxy>();
        xp._starRootT = xp._levelStarText.transform;

        AudioPlayer audio = AudioPlayer.instance;
        audio._globalAudio._lobbyMusic = FCMusicClip.Load("Lobby");
        audio._globalAudio._winLineWoosh = new[] { FCSoundClip.Load("WinLineWoosh") };
        audio._globalAudio._unlockLockSpin = FCSoundClip.Load("UnlockLockSpin");
        audio.gameObject.AddComponent<MusicController>().Play(audio._globalAudio._lobbyMusic);

        Brain.instance._dtm = new DynamicTuningManager(Brain.instance);
    }

    /// <summary>
    /// The UI's tk2d camera, fitted to the screen.
    /// </summary>
    private void BuildCamera()
    {
        GameObject go = new GameObject("UICamera");
        go.AddComponent<Camera>();
        tk2dCamera camera = go.AddComponent<tk2dCamera>();
        go.AddComponent<FlexibleUICamera>();
        go.AddComponent<CameraLocator>()._uiTk2d = camera;
    }

    /// <summary>
    /// The promo manager (it takes the server's promos from the save reply) and the daily gift
    /// check that the lobby's pop-ups wait for.
    /// </summary>
    private void BuildPromos()
    {
        new GameObject("PromoManager").AddComponent<PromoManager>();
        new GameObject("DailyGiftController").AddComponent<DailyGiftController>();
    }

    /// <summary>
    /// The managers without a view: console log, server client, pausing, server time, tuning,
    /// the platform and the save.
    /// </summary>
    private void BuildServices()
    {
        new GameObject("ConsoleLog").AddComponent<ConsoleLog>();
        new GameObject("RemoteSaves").AddComponent<RemoteSaves>();
        // the download cache; it marks the run (cache/wrekt.txt) and reports a crash of the last one
        new GameObject("DownloadManager").AddComponent<DownloadManager>();
        new GameObject("AsynchronousLoadingManager").AddComponent<AsynchronousLoadingManager>();
        new GameObject("BrainForPausing").AddComponent<BrainForPausing>();
        new ServerTimeManager();
        new TuningDataManager();
        new GameObject("CymetecPlatform").AddComponent<Cymetec.CymetecPlatform>();
        new DataPersister();
    }

    /// <summary>
    /// Brain with its prefab's settings; the save loads once Brain is there, before Brain.Init.
    /// </summary>
    private void BuildBrain()
    {
        _reelSpinManager = NewPrefab("ReelSpinManager").AddComponent<ReelSpinManager>();

        GameObject go = new GameObject("Brain");
        go.AddComponent<AudioListener>();
        Brain brain = go.AddComponent<Brain>();
        brain._brainPrefab = go.AddComponent<BrainPrefab>();
        brain._gameSettings = GameSettings.instance;
        brain._gameConsts = GameConsts.instance;
        DataPersister.instance.Start();
        brain.Init();
    }

    /// <summary>
    /// The UI manager, the top bar with the coin balance and the XP bar, and the views and
    /// managers that FullyLoaded waits for.
    /// </summary>
    private void BuildUi()
    {
        new GameObject("UiManager").AddComponent<UiManager>();

        GameObject topBar = new GameObject("LobbyTopBar");
        topBar.AddComponent<LobbyTopBar>()._optionsButton = NewChild(topBar, "OptionsButton").transform;
        NewChild(topBar, "TotalCredits").AddComponent<CreditBalance>();
        NewChild(topBar, "ExpBar").AddComponent<ExpManager>();

        new GameObject("Bonus").AddComponent<Bonus>();
        new GameObject("AudioPlayer").AddComponent<AudioPlayer>();
        new GameObject("SpewManager").AddComponent<SpewManager>();
        new GameObject("FreeGiftManager").AddComponent<FreeGiftManager>();
    }

    /// <summary>
    /// The platform's ads (an AdsManager object under the platform's, where native code sends its
    /// callbacks), support (Helpshift with the config's keys; the save's level and spend for its
    /// metadata) and attribution id (the save's guid and the device token).
    /// </summary>
    private void BuildAdsAndHelp()
    {
        Cymetec.CymetecPlatform platform = Cymetec.CymetecPlatform.Instance;
        // its own object: its native callbacks (e.g. TrackAd) share names with the platform's calls
        Cymetec.AdsManager ads = NewChild(platform.gameObject, "AdsManager").AddComponent<Cymetec.AdsManager>();
        ads.Init();
        ads.OnIncentivizedReward += (currency, amount) => FC.Debug.Log("Ads: incentivized reward " + currency + " " + amount);

        platform.HelpManager = new Cymetec.HelpManager(platform, Cymetec.CymetecPlatformConfig.LoadFromResources());
        platform.HelpManager.Initialize();

        Cymetec.MATUserIdUtil attribution = new Cymetec.MATUserIdUtil();
        Cymetec.AnalyticsService.OnDeviceTokenReceived += token =>
        {
            platform.HelpManager.SetDeviceToken(token);
            attribution.DeviceToken = token;
        };
        if (Cymetec.AnalyticsService.Instance.DeviceToken != null)
        {
            attribution.DeviceToken = Cymetec.AnalyticsService.Instance.DeviceToken;
        }
        DataPersister.instance.AddOnDataLoadedCallback(data =>
        {
            UpdatePlatformProfile();
            attribution.UserId = data.guid;
        });
        RemoteSaves.instance._onPlayerNamed += guid => attribution.UserId = guid;
        Brain.instance._xp._onLevelIncreased += level => UpdatePlatformProfile();
        IAPManager.instance._afterSuccessCbVerified += UpdatePlatformProfile;
    }

    /// <summary>
    /// The save's level and lifetime spend (in cents, PlayerPrefs "CymetecProfile.P") where the
    /// platform's support reads them.
    /// </summary>
    private static void UpdatePlatformProfile()
    {
        PersistedData data = DataPersister.instance._data;
        Cymetec.CymetecPlatform.Instance.PersistedPlayerLevel = data.xpLevel.ToString();
        if (data.lifetimeUsdSpendVerified > 0)
        {
            PlayerPrefs.SetInt("CymetecProfile.P", (int)System.Math.Round(data.lifetimeUsdSpendVerified * 100));
        }
    }

    /// <summary>
    /// The lobby's objects: scroll rect, grid, tile prefab (named after its theme when made),
    /// loading and middle triggers, tag art.
    /// </summary>
    private void BuildLobby()
    {
        Vector2 cell = new Vector2(240f, 300f);
        Vector2 visible = new Vector2(Brain._screenWidth, cell.y);

        // blank art for each tag type but None
        GameObject tagsProvider = NewPrefab("TagsProvider");
        List<ThemeSelectorTags.ThemeSelectorTagArt> tagArt = new List<ThemeSelectorTags.ThemeSelectorTagArt>();
        foreach (ThemeSelectorTags.TagType type in System.Enum.GetValues(typeof(ThemeSelectorTags.TagType)))
        {
            if (type != ThemeSelectorTags.TagType.None)
            {
                tagArt.Add(new ThemeSelectorTags.ThemeSelectorTagArt { _tagType = type, _sprite = Resources.Load<Sprite>("tag_" + type) });
            }
        }
        tagsProvider.AddComponent<ThemeTagsArtProvider>()._art = tagArt.ToArray();

        GameObject tile = NewPrefab("Tile");
        tile.AddComponent<RectTransform>();
        tile.AddComponent<BoxCollider2D>().size = cell;
        UITileNew tilePrefab = tile.AddComponent<UITileNew>();
        tilePrefab._artRoot = NewChild(tile, "Art").transform;
        tilePrefab._lockIcon = NewChild(tile, "Lock");
        tilePrefab._lockIcon.AddComponent<SpriteRenderer>();
        tilePrefab._tags = NewChild(tile, "Tags").AddComponent<ThemeSelectorTags>();
        tilePrefab._tags._primary = NewChild(tilePrefab._tags.gameObject, "PrimaryTag").AddComponent<SpriteRenderer>();
        tilePrefab._tags._secondary = NewChild(tilePrefab._tags.gameObject, "SecondaryTag").AddComponent<SpriteRenderer>();
        tilePrefab._cardPrefab = NewLobbyCard();
        tilePrefab._loadingAnimationPrefab = NewLoadingOverlay();
        tilePrefab._downloadLock = NewDownloadLock(tile);

        // joined while inactive, then woken as the scene would wake it
        GameObject root = new GameObject("UILobby");
        root.SetActive(false);
        UILobby lobby = root.AddComponent<UILobby>();
        lobby._backgroundImage = NewChild(root, "Background").AddComponent<Image>();

        GameObject scroll = NewChild(root, "ScrollRect");
        scroll.AddComponent<RectTransform>();
        lobby._scrollRect = scroll.AddComponent<ScrollRect>();
        scroll.AddComponent<CanvasGroup>();

        // the grid's origin is its top-left corner: one row of tiles centred on the screen's middle
        GameObject grid = NewChild(scroll, "TilesGrid");
        RectTransform gridRect = grid.AddComponent<RectTransform>();
        gridRect.localPosition = new Vector3(0f, Brain.GetMiddleScreenPosition().y + cell.y / 2f, 0f);
        lobby._scrollRect.content = gridRect;
        lobby._tilesGrid = grid.AddComponent<GridLayoutGroup>();
        lobby._tilesGrid.cellSize = cell;
        lobby._tilesGrid.constraint = GridLayoutGroup.Constraint.FixedRowCount;
        lobby._tilesGrid.startAxis = GridLayoutGroup.Axis.Vertical;

        lobby._tilePrefab = tilePrefab;
        lobby._tagsProviderPrefab = tagsProvider;
        lobby._loadingTrigger = NewTrigger(root, "LoadingTrigger", visible).AddComponent<TileLoadingTrigger>();
        lobby._secondaryLoadingTrigger = NewTrigger(root, "SecondaryLoadingTrigger", visible).AddComponent<TileLoadingTrigger>();
        lobby._secondaryLoadingTrigger._addToQueue = true;
        lobby._secondaryLoadingTrigger.gameObject.SetActive(false);
        NewTrigger(root, "MiddleTrigger", new Vector2(1f, cell.y)).AddComponent<MiddleTileTrigger>();

        root.SetActive(true);
        // the canvas lays the new tiles out at the end of the frame they are made in
        Canvas.ForceUpdateCanvases();
    }

    /// <summary>
    /// A theme card's prefab (blank art): its animation (art, spine, particles, mask, the extra data
    /// the loading overlay reads), its unlock animation and its border.
    /// </summary>
    private ThemeSelectorCardObs NewLobbyCard()
    {
        GameObject animation = NewPrefab("CardAnimation");
        ThemeSelectorCard card = animation.AddComponent<ThemeSelectorCard>();
        card._animationRoot = NewChild(animation, "Root").transform;
        card._animationRoot.gameObject.AddComponent<SpriteRenderer>();
        NewChild(card._animationRoot.gameObject, "Spine").AddComponent<SkeletonAnimation>();
        NewChild(card._animationRoot.gameObject, "Sparkles").AddComponent<ParticleSystem>();
        GameObject mask = NewChild(animation, "Mask");
        mask.AddComponent<SpriteMask>();
        card._mask = mask.AddComponent<FCSymbolMask>();
        animation.AddComponent<ThemeSelectorCardExtraData>()._borderColor = Color.white;

        GameObject unlock = NewPrefab("CardUnlock");
        NewChild(unlock, "Mask").AddComponent<FCSymbolMask>();

        GameObject border = NewPrefab("CardBorder");
        ThemeSelectorCardBorder.BorderPart part = new ThemeSelectorCardBorder.BorderPart();
        part._renderer = border.AddComponent<SpriteRenderer>();
        part._animator = border.AddComponent<Animator>();
        border.AddComponent<ThemeSelectorCardBorder>()._parts = new[] { part };

        ThemeSelectorCardObs obs = NewPrefab("Card").AddComponent<ThemeSelectorCardObs>();
        obs._animationPrefab = animation.transform;
        obs._unlockAnimationPrefab = unlock.transform;
        obs._borderPrefab = border.transform;
        return obs;
    }

    /// <summary>
    /// The overlay shown over a card while its machine loads: two progress bars, the theme's
    /// title and text, and the sides that open over the machine.
    /// </summary>
    private ClassicLoadingAnimation NewLoadingOverlay()
    {
        GameObject go = NewPrefab("LoadingOverlay");
        ClassicLoadingAnimation overlay = go.AddComponent<ClassicLoadingAnimation>();
        overlay._root = go.transform;
        overlay._canvas = go.AddComponent<Canvas>();
        overlay._leftProgressBar = NewChild(go, "LeftBar").AddComponent<ProgressBarControlBase>();
        overlay._rightProgressBar = NewChild(go, "RightBar").AddComponent<ProgressBarControlBase>();
        overlay._titleImage = NewChild(go, "Title").AddComponent<Image>();
        overlay._iconImage = NewChild(go, "Icon").AddComponent<Image>();
        overlay._descriptionText = NewChild(go, "Description").AddComponent<TextBoxProxy>();
        overlay._cardTargetPosition = NewChild(go, "CardTarget").transform;
        overlay._cardTargetPosition.position = Brain.GetMiddleScreenPosition();
        overlay._leftSide = NewChild(go, "LeftSide").transform;
        overlay._rightSide = NewChild(go, "RightSide").transform;
        overlay._colorBorder = NewChild(go, "ColorBorder").AddComponent<Image>();
        overlay._corners = new[] { NewChild(go, "Corner").AddComponent<Image>() };
        overlay._bgsideFade = new[] { NewChild(go, "SideFade").AddComponent<Image>() };
        overlay._bg = NewChild(go, "Background").AddComponent<Image>();
        return overlay;
    }

    /// <summary>
    /// The lock over a tile while its theme downloads (hidden till then): key hole, rising edge,
    /// two water levels and a shadow.
    /// </summary>
    private static DownloadAnimationController NewDownloadLock(GameObject tile)
    {
        GameObject go = NewChild(tile, "DownloadLock");
        go.SetActive(false);
        DownloadAnimationController downloadLock = go.AddComponent<DownloadAnimationController>();
        downloadLock._keyHole = NewChild(go, "KeyHole").transform;
        downloadLock._edge = NewChild(go, "Edge").transform;
        downloadLock._water1 = NewChild(go, "Water1").transform;
        downloadLock._water2 = NewChild(go, "Water2").transform;
        downloadLock._shadow = NewChild(go, "Shadow").transform;
        return downloadLock;
    }

    /// <summary>
    /// A 2D trigger box at the screen's middle.
    /// </summary>
    private static GameObject NewTrigger(GameObject parent, string name, Vector2 size)
    {
        GameObject go = NewChild(parent, name);
        go.transform.position = Brain.GetMiddleScreenPosition();
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.isTrigger = true;
        box.size = size;
        return go;
    }

    /// <summary>
    /// The slot machine prefab: SlotMachine and the components it holds.
    /// </summary>
    private void BuildSlotMachine()
    {
        Brain brain = Brain.instance;
        brain._credits = new CreditBalanceModel(brain);
        brain._slotMachineModel = new SlotMachineModel(brain);
        brain._slotMachineSpinResolverModel = brain._slotMachineModel._spinResolver;
        brain.CreatedSlotMachineModel(brain._slotMachineModel);

        // five reels of three visible symbols, with a hidden one above and below each
        const float symbolWidth = 140f, symbolHeight = 120f;
        const int numReels = 5, numSymbols = SlotReelModel.EXTRA_SYMBOLS_TOP + 3 + SlotReelModel.EXTRA_SYMBOLS_BOT;
        GameObject go = NewPrefab("SlotMachine");
        go.transform.position = Brain.GetMiddleScreenPosition();
        SlotMachine slotMachine = go.AddComponent<SlotMachine>();
        slotMachine._themeConfig = go.AddComponent<SlotMachineThemeConfig>();
        slotMachine._symbolCollectionManager = go.AddComponent<SymbolCollectionManager>();
        slotMachine._symbolWidth = symbolWidth;
        slotMachine._symbolHeight = symbolHeight;

        tk2dSpriteCollectionData collection = NewChild(go, "Symbols").AddComponent<tk2dSpriteCollectionData>();
        string[] names = System.Enum.GetNames(typeof(SymbolValue));
        collection.spriteDefinitions = new tk2dSpriteDefinition[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            collection.spriteDefinitions[i] = new tk2dSpriteDefinition { name = names[i], materialInst = new Material(Shader.Find("tk2d/BlendVertexColor")) };
        }
        slotMachine._symbolCollectionManager._collection = collection;

        GameObject reels = NewChild(go, "Reels");
        slotMachine._reelsHolder = reels.transform;
        for (int r = 0; r < numReels; r++)
        {
            GameObject reelGo = NewChild(reels, "Reel" + r);
            reelGo.transform.localPosition = new Vector3((r - (numReels - 1) / 2f) * symbolWidth, 0f, 0f);
            SlotReelDistance reel = reelGo.AddComponent<SlotReelDistance>();
            reel._reelId = r;
            for (int s = 0; s < numSymbols; s++)
            {
                GameObject symbolGo = NewChild(reelGo, "Symbol" + s);
                symbolGo.transform.localPosition = new Vector3(0f, ((numSymbols - 1) / 2f - s) * symbolHeight, 0f);
                SlotReelSymbol symbol = symbolGo.AddComponent<SlotReelSymbol>();
                symbol._reelId = r;
                symbol._row = s;
                // the sprite is a child, so win animations can move it about the symbol's place
                symbol._sprite = NewChild(symbolGo, "Sprite").AddComponent<tk2dSprite>();
                reel._symbolsList.Add(symbol);
                reel._symbolsFromTopToBottom.Add(symbol);
            }
            slotMachine._reels.Add(reel);
        }

        UiManagerSlotMachine ui = NewChild(go, "SlotMachineUI").AddComponent<UiManagerSlotMachine>();
        ui._reels = reels.transform;
        ui._spinButtonText = NewChild(ui.gameObject, "SpinButtonText").AddComponent<TextBoxProxy>();
        slotMachine._uiManagerSlotMachine = ui;

        BuildWinShow(slotMachine);
        BuildFreeSpinsAndBanners(slotMachine);

        UiManager.instance._slotMachinePrefab = slotMachine;
    }

    /// <summary>
    /// What the machine prefab holds to show a spin's wins (blank art): the message bar, the three
    /// payline renderers (inactive: the theme's data picks one) with their symbol highlights, the
    /// off-screen cameras and the symbols' win animation, land and suspense effects, the frenzy
    /// bar, coin hits and the wild multiplier display.
    /// </summary>
    private void BuildWinShow(SlotMachine slotMachine)
    {
        GameObject go = slotMachine.gameObject;
        InformationMessages messages = NewChild(go, "InformationMessages").AddComponent<InformationMessages>();
        messages._text = messages.gameObject.AddComponent<TextBoxProxy>();
        NewChild(go, "FrenzyBar").AddComponent<FrenzyBar>().transform.localPosition = new Vector3(0f, 300f, 0f);
        CoinHitAnimation coinHit = NewChild(go, "CoinHit").AddComponent<CoinHitAnimation>();
        coinHit._particles = new[] { coinHit.gameObject.AddComponent<ParticleSystem>() };
        slotMachine._coinHit = coinHit;

        // the payline renderers; lines are drawn in world space, so they sit at the origin
        PaylineColors colors = NewPrefab("PaylineColors").AddComponent<PaylineColors>();
        SpriteMaskHelper animData = NewPrefab("SymbolAnimData").AddComponent<SpriteMaskHelper>();
        animData._mask = new Texture2D(1, 1, TextureFormat.Alpha8, false);
        GameObject fxGo = NewPrefab("PaylineFx");
        PaylineFx fx = fxGo.AddComponent<PaylineFx>();
        fx._fx = fxGo.AddComponent<ParticleSystem>();
        fxGo.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Particles/Additive"));
        fxGo.GetComponent<Renderer>().sharedMaterial.SetColor("_TintColor", Color.white);
        fx._lineMaterial = new Material(Shader.Find("Vectrosity/Line"));
        Material highlightMat = new Material(Shader.Find("Custom/SymbolHighlight"));
        foreach (System.Type type in new[] { typeof(PaylineMesh), typeof(PaylineRageSpline), typeof(PaylineVectrosity) })
        {
            GameObject linesGo = NewChild(go, type.Name);
            linesGo.SetActive(false);
            linesGo.transform.position = Vector3.zero;
            if (type == typeof(PaylineMesh))
            {
                linesGo.AddComponent<MeshFilter>();
                linesGo.AddComponent<MeshRenderer>();
            }
            PaylineController lines = (PaylineController)linesGo.AddComponent(type);
            lines._go = linesGo;
            lines._t = linesGo.transform;
            lines._colorsPrefab = colors;
            lines._defaultSymbolAnimData = animData;
            lines._defaultSymbolAnimShaderSlow = Shader.Find("Custom/SymbolHighlightSlow");
            lines._symbolHighlights = new List<SymbolHighlight>();
            for (int i = 0; i < 5; i++)
            {
                GameObject highlightGo = NewChild(linesGo, "symbol highlight " + i);
                SymbolHighlightRageSpline highlight = highlightGo.AddComponent<SymbolHighlightRageSpline>();
                highlight._t = highlightGo.transform;
                highlight._go = highlightGo;
                highlight._rageSpline = highlightGo.AddComponent<RageSpline>();
                highlight._renderer = highlightGo.AddComponent<MeshRenderer>();
                highlight._effectSprite = NewChild(highlightGo, "Effect").AddComponent<tk2dSprite>();
                highlight._effectSprite.gameObject.AddComponent<MeshRenderer>();
                highlight._effectMat = highlightMat;
                lines._symbolHighlights.Add(highlight);
            }
            slotMachine._paylineRenderers.Add(lines);
        }
        PaylineMesh mesh = (PaylineMesh)slotMachine._paylineRenderers[0];
        mesh._meshFilter = mesh.GetComponent<MeshFilter>();
        mesh._meshRenderer = mesh.GetComponent<MeshRenderer>();
        tk2dSpriteCollectionData lineSprites = NewPrefab("PaylineSprites").AddComponent<tk2dSpriteCollectionData>();
        lineSprites.spriteDefinitions = new[] { new tk2dSpriteDefinition { name = "payline", materialInst = new Material(Shader.Find("tk2d/BlendVertexColor")),
            uvs = new[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) } } };
        mesh._collection = lineSprites;
        // the strip's corners come from the cube's +x face: vertices 20 to 23 in Unity's cube mesh
        mesh._cubeHelper = NewChild(mesh.gameObject, "CubeHelper");
        Vector3[] cube = new Vector3[24];
        cube[20] = new Vector3(0.5f, -0.5f, -0.5f);
        cube[21] = new Vector3(0.5f, 0.5f, -0.5f);
        cube[22] = new Vector3(0.5f, 0.5f, 0.5f);
        cube[23] = new Vector3(0.5f, -0.5f, 0.5f);
        mesh._cubeHelper.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = cube };
        PaylineRageSpline spline = (PaylineRageSpline)slotMachine._paylineRenderers[1];
        spline._paylineRageSplinePrefab = NewPrefab("PaylineSpline").AddComponent<RageSpline>();
        spline._paylineParticlesPrefab = fx;
        PaylineVectrosity vectrosity = (PaylineVectrosity)slotMachine._paylineRenderers[2];
        vectrosity.Settings = new PaylineVectrosity.LineSettings();
        vectrosity._paylineParticlesPrefab = fx;
        vectrosity._scatterHighlightPrefab = NewEffect("ScatterHighlight", true).transform;
        vectrosity._scatterHighlightPrefab.gameObject.AddComponent<ColorableObject>();

        // symbol animations, seen through cameras off screen
        OffScreenCameras cameras = NewChild(go, "OffScreenCameras").AddComponent<OffScreenCameras>();
        GameObject cameraGo = NewPrefab("OffScreenCamera");
        cameraGo.AddComponent<Camera>();
        cameras._cameraPrefab = cameraGo.AddComponent<tk2dCamera>();
        cameras._animationsRoot = NewChild(cameras.gameObject, "Animations").transform;
        cameras._animationsRoot.localPosition = new Vector3(0f, -5000f, 0f);
        for (int i = 0; i < 15; i++)
        {
            Transform pos = NewChild(cameras._animationsRoot.gameObject, "SymbolPos" + i).transform;
            pos.localPosition = new Vector3(i * 400f, 0f, 0f);
            cameras._positions.Add(new OffScreenCameras.SymbolPos { _pos = pos });
        }
        slotMachine._symbolAnimationPrefab = NewPrefab("SymbolAnimation").AddComponent<SymbolAnimation>();
        FrameAnimation frame = NewEffect("SymbolFrame", true);
        frame.gameObject.AddComponent<ColorableObject>();
        slotMachine._themeConfig._fxSymbolFramePrefab = frame;
        slotMachine._themeConfig._fxTallSymbolFramePrefab = frame;

        // land animations: scatters stretch in and fade, wilds sparkle and hold the reels a moment
        GameObject scatterLand = NewPrefab("ScatterLand");
        scatterLand.AddComponent<SpriteRenderer>();
        scatterLand.AddComponent<FrameAnimation>()._loop = false;
        SymbolLandAnimatorWithPrefab wildLand = NewPrefab("WildLand").AddComponent<SymbolLandAnimatorWithPrefab>();
        wildLand._animPrefab = NewEffect("WildLandSparkle", false).transform;
        SymbolLandAnimation land = NewChild(go, "SymbolLandAnimation").AddComponent<SymbolLandAnimation>();
        land._defaultAnimations = new List<SymbolLandAnimation.AnimationEntry>
        {
            new SymbolLandAnimation.AnimationEntry { _symbolValue = SymbolValue.Hi_Scatter, _animation = scatterLand.AddComponent<SymbolLandAnimator>() },
            new SymbolLandAnimation.AnimationEntry { _symbolValue = SymbolValue.Hi_Wild, _animation = wildLand, _blocking = true, _blockingDelay = 0.5f },
        };
        NewChild(go, "SuspenseAnimation").AddComponent<SuspenseAnimation>()._fxSuspensePrefab = NewEffect("FxSuspense", true).transform;

        // the displays of a theme's mechanics, made when a theme with mechanics is played
        GameObject mechanics = NewPrefab("CustomMechanics");
        slotMachine._themeConfig._customMechanicsContainer = mechanics;
        WinMultiplierAnimation multiplier = NewChild(mechanics, "WinMultiplierAnimation").AddComponent<WinMultiplierAnimation>();
        multiplier._animationContainerPrefab = NewPrefab("MultiplierContainer");
        multiplier._animationContainerStaticPrefab = NewPrefab("MultiplierContainerStatic");
        multiplier._animationPrefab = NewPrefab("WildsMultiplierAnimation").AddComponent<WildsMultiplierAnimation>();
        multiplier._animationPrefab._text = multiplier._animationPrefab.gameObject.AddComponent<tk2dTextMesh>();
        multiplier._anchor = NewChild(multiplier.gameObject, "Anchor").transform;
        multiplier._anchor.localPosition = new Vector3(0f, 220f, 0f);
    }

    /// <summary>
    /// The machine's free-spins banner with its label, the free spins' tier choice (a button per
    /// tier, named by it) and the match tutorial banner with its arrows (blank art).
    /// </summary>
    private void BuildFreeSpinsAndBanners(SlotMachine slotMachine)
    {
        GameObject go = slotMachine.gameObject;
        // the banners are laid out in screen space, centred on Brain._slotMachineMiddle
        GameObject banners = NewChild(go, "Banners");
        banners.transform.position = Vector3.zero;
        Vector3 middle = Brain.GetMiddleScreenPosition();
        SliderFreeSpins banner = NewChild(banners, "SliderFreeSpins").AddComponent<SliderFreeSpins>();
        banner.transform.localPosition = new Vector3(middle.x, middle.y + 250f, -10f);
        banner._text = banner.gameObject.AddComponent<TextBoxProxy>();
        banner._labelT = NewChild(go, "FreeSpinsLabel").transform;
        banner._labelT.localScale = Vector3.zero;
        banner._glowFx = banner._labelT.gameObject.AddComponent<ParticleSystem>();

        GameObject choice = NewChild(go, "FreeSpinsMultipliersChoice");
        choice.SetActive(false);
        for (FreeSpinsWithMultipliers.Multipliers m = 0; m < FreeSpinsWithMultipliers.Multipliers.END; m++)
        {
            NewChild(choice, m.ToString()).AddComponent<FreeSpinsMultipliersChoice>()._option = m;
        }
        slotMachine._freeSpinsMultipliersChoice = choice;

        SliderOutOfBoosts tutorial = NewChild(banners, "SliderMatchTutorial").AddComponent<SliderOutOfBoosts>();
        tutorial._type = SliderOutOfBoosts.SliderOutOfBoostsType.MatchTutorial;
        tutorial.transform.localPosition = new Vector3(middle.x, middle.y - 250f, -10f);
        tutorial._hideY = -150f;
        tutorial._hideAfterNextSpin = true;
        tutorial._text = tutorial.gameObject.AddComponent<TripleTextBox>();
        tutorial._tk2dText = tutorial.gameObject.AddComponent<tk2dTextMesh>();
        tutorial._tk2dText.text = "Match symbols from the left along a line to win!";
        TripleArrow arrows = NewChild(tutorial.gameObject, "TripleArrow").AddComponent<TripleArrow>();
        arrows._arrows = new tk2dSprite[3];
        for (int i = 0; i < 3; i++)
        {
            arrows._arrows[i] = NewChild(arrows.gameObject, "Arrow" + i).AddComponent<tk2dSprite>();
        }
    }

    /// <summary>
    /// A frame-by-frame effect prefab (blank art).
    /// </summary>
    private FrameAnimation NewEffect(string name, bool loop)
    {
        GameObject fx = NewPrefab(name);
        fx.AddComponent<tk2dSprite>();
        FrameAnimation frames = fx.AddComponent<FrameAnimation>();
        frames._loop = loop;
        return frames;
    }
}

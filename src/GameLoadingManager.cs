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
        BuildLobby();
        BuildSlotMachine();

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
    /// The managers without a view: console log, server client, pausing, server time, tuning,
    /// the platform and the save.
    /// </summary>
    private void BuildServices()
    {
        new GameObject("ConsoleLog").AddComponent<ConsoleLog>();
        new GameObject("RemoteSaves").AddComponent<RemoteSaves>();
        // the download cache; it marks the run (cache/wrekt.txt) and reports a crash of the last one
        new GameObject("DownloadManager").AddComponent<DownloadManager>();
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
    /// The lobby's objects: scroll rect, grid, tile prefab, loading and middle triggers.
    /// </summary>
    private void BuildLobby()
    {
        Vector2 cell = new Vector2(240f, 300f);
        Vector2 visible = new Vector2(Brain._screenWidth, cell.y);

        GameObject tagsProvider = NewPrefab("TagsProvider");
        tagsProvider.AddComponent<ThemeTagsArtProvider>()._art = new ThemeSelectorTags.ThemeSelectorTagArt[0];

        GameObject tile = NewPrefab("Tile");
        tile.AddComponent<RectTransform>();
        tile.AddComponent<BoxCollider2D>().size = cell;
        UITileNew tilePrefab = tile.AddComponent<UITileNew>();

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
                symbol._sprite = symbolGo.AddComponent<tk2dSprite>();
                reel._symbolsList.Add(symbol);
                reel._symbolsFromTopToBottom.Add(symbol);
            }
            slotMachine._reels.Add(reel);
        }

        UiManagerSlotMachine ui = NewChild(go, "SlotMachineUI").AddComponent<UiManagerSlotMachine>();
        ui._reels = reels.transform;
        ui._spinButtonText = NewChild(ui.gameObject, "SpinButtonText").AddComponent<TextBoxProxy>();
        slotMachine._uiManagerSlotMachine = ui;

        UiManager.instance._slotMachinePrefab = slotMachine;
    }
}

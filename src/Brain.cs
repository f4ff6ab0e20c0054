/*
 * Central singleton controller. Awake records the instance, seeds a random generator and sets new
 * keys for the obscured value types. Init picks a texture scale from screen size and startup time
 * and creates the managers; Start hooks Android alert events and sets the static _loaded flag that
 * Update and FullyLoaded wait for. FullyLoaded is polled until every required singleton exists,
 * and its first success latches and runs one-time startup work, including the tuning callback that
 * replaces _secureRnd. Update handles Escape, Space and a periodic save that SaveSoon can pull
 * forward, and the class also owns purchase timeouts, memory-warning throttling and dialog
 * helpers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using Cymetec;
using CodeStage.AntiCheat.ObscuredTypes;

public class Brain : MonoBehaviour
{
    /// <summary>
    /// Aspect thresholds are the long screen side divided by the short side; GetScreenSize compares
    /// against ASPECT_RATIO_FOR_WIDESCREEN to choose the widescreen layout.
    /// </summary>
    public const float ASPECT_RATIO_FOR_WIDESCREEN = 1.5f;
    public const float ASPECT_RATIO_FOR_WIDESCREEN_SLOTMACHINE = 1.6f;
    public const float ASPECT_RATIO_FOR_IPHONE5 = 1.775f;
    public const float ASPECT_RATIO_FOR_WIDESCREEN_SLOTMACHINE_LIGHTS = 1.7777778f;

    private void Awake()
    {
        // The instance is set first so that FullyLoaded, GotTuningData and the static helpers can
        // reach this object as soon as it wakes.
        instance = this;

        // The seed mixes the device id hash with the low 32 bits of the current UTC tick count, so
        // runs on the same device start from different seeds.
        int idHash = HelperMethods.DeviceId.GetHashCode();
        int nowDatetimeHash = (int)DateTime.UtcNow.Ticks;
        _rnd = new UnityRandom(idHash + nowDatetimeHash + 65 + 1);

        // New keys for the obscured types are drawn from _rnd before any obscured value is created
        // by the managers built in Init.
        ObscuredDouble.SetNewCryptoKey((long)_rnd._rand.NextDouble());
        ObscuredLong.SetNewCryptoKey((long)_rnd._rand.NextDouble());
        ObscuredULong.SetNewCryptoKey((ulong)_rnd._rand.NextDouble());
        ObscuredFloat.SetNewCryptoKey(_rnd._rand.Next());
        ObscuredInt.SetNewCryptoKey(_rnd._rand.Next());
        ObscuredString.SetNewCryptoKey(_rnd.Value().ToString());

        // The listener on this object is turned off, so audio is heard through a listener
        // elsewhere in the scene.
        GetComponent<AudioListener>().enabled = false;
        Application.targetFrameRate = 60;
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
    }

    public void Init()
    {
        FindShaders();
        CollectMemoryStats(true);

        new IAPManager();
        new VipManagerModel(this);
        new LevelUpModel(this);

        Cymetec.CymetecPlatform.Instance.TrackAppOpen();

        //tournaments
        GameObject go = new GameObject("Tournament Manager");
        _tdm = go.AddComponent<TournamentDataManager>();

        _rsm = (ReelSpinManager)Instantiate(GameLoadingManager.instance._reelSpinManager);

        // Maps real pixels into the 1024x768 reference space; for example a 2048x1536 screen gives
        // (0.5, 0.5).
        _normalizePixelFactor = new Vector2((float)1024 / Screen.width, (float)768 / Screen.height);

        PlatformResolutionPlatform _platform = _brainPrefab._platformResolution;
        _platform = PlatformResolutionPlatform.AutoDetect;
        if (_platform == PlatformResolutionPlatform.AutoDetect)
        {
            // The shorter screen side decides the tier in either orientation. For example,
            // 1280x720 gives 720, which is at most 900, so TwoX; 480x320 gives 320, which is at
            // most 400, so OneX.
            float minScreenSize = Mathf.Min(Screen.height, Screen.width);
            if (minScreenSize <= 400)
            {
                _platform = PlatformResolutionPlatform.OneX;
            }
            else if (minScreenSize <= 900)
            {
                _platform = PlatformResolutionPlatform.TwoX;
            }
            else
            {
                _platform = PlatformResolutionPlatform.TwoX;
            }
        }

        FC.Debug.Log(string.Format("platform resolution setting: {0}, {1}x{2}", _platform, Screen.width, Screen.height));

        // The 2x assets are used only on a TwoX screen when Init runs less than 5 seconds after
        // startup (speed score 10). For example, a TwoX screen reached at 7 seconds scores 5 and
        // falls back to scale 1, normalize factor 2 and _slowDevice true.
        if (_platform == PlatformResolutionPlatform.TwoX && GetDeviceSpeedScore() >= 10)
        {
            _scaleFactor = 2;
            _normalizeFactor = 1f;
            _slowDevice = false;
        }
        else
        {
            _scaleFactor = 1;
            _normalizeFactor = 2f;
            _slowDevice = true;
        }

        FC.Debug.Log(string.Format("Speed Score is: {0}, slowDevice: {1}, realTimeSinceStartUp: {2}", GetDeviceSpeedScore(), _slowDevice, Time.realtimeSinceStartup));

        // tk2d picks its asset platform by name, so scale 2 selects "2x" and scale 1 selects "1x".
        tk2dSystem.CurrentPlatform = _scaleFactor.ToString() + "x";

        // The guard comes after the managers and scale settings, so a repeat call, or a call after
        // Start, still repeats those steps; only the tween setup below is skipped.
        if (_awake || _loaded) {
            return;
        }

        _awake = true;
        Holoville.HOTween.HOTween.Init(false, false, true);
        Holoville.HOTween.HOTween.defEaseType = Holoville.HOTween.EaseType.EaseInOutCubic;
        Holoville.HOTween.HOTween.defUpdateType = Holoville.HOTween.UpdateType.Update;
        Holoville.HOTween.HOTween.EnableOverwriteManager(true);
    }

    private void Start()
    {
        // A fake brain skips screen measurement and the Android event hooks but still sets
        // _loaded.
        if (!_fakeBrain)
        {
            GetScreenSize();
            EtceteraAndroidManager.askForReviewWillOpenMarketEvent += AskForReviewYes;
            EtceteraAndroidManager.alertButtonClickedEvent += AlertButtonClickedEvent;
            EtceteraAndroidManager.alertCancelledEvent += AlertCancelledEvent;
        }
        // _loaded is static. Update does nothing until it is set, and FullyLoaded also requires
        // it.
        _loaded = true;
    }

    /// <summary>
    /// Elapsed real time since startup stands in for device speed. Reaching this point under 5 s
    /// scores 10, from 5 to under 10 s scores 5, and 10 s or more scores 0.
    /// </summary>
    public int GetDeviceSpeedScore()
    {
        if (Time.realtimeSinceStartup >= 10.0f)
            return 0;
        else if (Time.realtimeSinceStartup >= 5.0f && Time.realtimeSinceStartup < 10.0f)
            return 5;
        else
            return 10;
    }

    public void GetScreenSize()
    {
        // Works from the tk2d UI camera extents, so the camera locator must already exist when
        // Start calls this.
        Rect bg = CameraLocator.instance._uiTk2d.ScreenExtents;

        // Ratios always use the long side over the short side. When the extents are taller than
        // wide, the real screen width and height are swapped to match.
        if (bg.width > bg.height)
        {
            _aspectRatio = bg.width / bg.height;
            _screenWidth = bg.width;
            _realScreenHeight = Screen.height;
            _realScreenWidth = Screen.width;
        }
        else
        {
            _aspectRatio = bg.height / bg.width;
            _screenWidth = bg.height;
            _realScreenHeight = Screen.width;
            _realScreenWidth = Screen.height;
        }

        // For example, 1136x640 extents give 1.775, which is widescreen with the middle at 420 and
        // a multiplier of 1. Extents of 1024x768 give 1.333, which is not widescreen: the middle
        // is 512 and the multiplier is 1.333 / 1.5, about 0.889.
        if (_aspectRatio >= ASPECT_RATIO_FOR_WIDESCREEN)
        {
            _widescreen = true;
            _slotMachineMiddle = 420;
            _aspectRatioMultiplierToWidescreen = 1.0f;
        }
        else
        {
            _widescreen = false;
            _slotMachineMiddle = 512;
            _aspectRatioMultiplierToWidescreen = _aspectRatio / ASPECT_RATIO_FOR_WIDESCREEN;
        }

        FC.Debug.Log("realScreenSize(" + Screen.width + "x" + Screen.height + ") tk2dScreenSize(" + bg.width + "x" + bg.height + ")" +
            " platform(" + tk2dSystem.CurrentPlatform +")"+
            " aspectRatio(" + _aspectRatio + ")" +
            " widescreen(" + _widescreen + ")" +
            " tk2dScreenWidth(" + _screenWidth + ")");
    }

    public static UnityEngine.Shader _blendShader;
    public static UnityEngine.Shader _premulShader;
    private static UnityEngine.Shader _premulHueShiftShader, _blendHueShiftShader;
    public static UnityEngine.Shader _PremulHueShiftShader { get { return _premulHueShiftShader; } }
    public static UnityEngine.Shader _BlendHueShiftShader { get { return _blendHueShiftShader; } }

    /// <summary>
    /// Looks up the four tk2d vertex-colour shaders by name into static fields; Unity's Shader.Find
    /// returns null for a shader that is not in the build. Init calls it before anything reads
    /// these fields.
    /// </summary>
    private static void FindShaders()
    {
        _blendShader = UnityEngine.Shader.Find("tk2d/BlendVertexColor");
        _premulShader = UnityEngine.Shader.Find("tk2d/PremulVertexColor");
        _premulHueShiftShader = UnityEngine.Shader.Find("tk2d/PremulVertexColorHueShift");
        _blendHueShiftShader = UnityEngine.Shader.Find("tk2d/BlendVertexColorHueShift");
    }

    /// <summary>
    /// Forwards the Android alert button text to whichever callback is currently assigned to
    /// _alertButtonClicked; nothing happens beyond the log when none is set.
    /// </summary>
    private void AlertButtonClickedEvent(string buttonText)
    {
        FC.Debug.Log("Alert button clicked: " + buttonText);

        if (_alertButtonClicked != null)
        {
            _alertButtonClicked(buttonText);
        }
    }

    private void AlertCancelledEvent()
    {
        FC.Debug.Log("Alert button cancelled");

        if (_alertCancelled != null)
        {
            _alertCancelled();
        }
    }

    /// <summary>
    /// _fullyLoadedTime stays 0 until FullyLoaded latches, so before then this equals Time.time.
    /// </summary>
    public static float TimeSinceFullyLoaded
    {
        get
        {
            return Time.time - _fullyLoadedTime;
        }
    }

    public static bool _fullyLoaded;
    public static float _fullyLoadedTime;
    public static float _gameStartLoadingTime;

    /// <summary>
    /// Yields one frame at a time until FullyLoaded passes. That first passing read also runs the
    /// one-time startup work, and only afterwards are the configured custom objects instantiated.
    /// </summary>
    public System.Collections.IEnumerator CheckFullyLoaded()
    {
        while (!FullyLoaded)
        {
            yield return 1;
        }

        if (GameSettings.instance._customGameObjects != null)
        {
            foreach (var go in GameSettings.instance._customGameObjects)
            {
                Instantiate(go);
            }
        }

        FC.Debug.Log(string.Format("FULLY LOADED: time({0:N2}) realTime({1:N2}) frame({2:N0})",
            Time.time, Time.realtimeSinceStartup, Time.frameCount));
    }

    /// <summary>
    /// This getter has side effects. Each check must pass in order, and the first call where all
    /// pass latches _fullyLoaded, records the time and runs the startup work below exactly once.
    /// Every later call returns true at the top.
    /// </summary>
    public static bool FullyLoaded
    {
        get
        {
            if (_fullyLoaded)
            {
                return true;
            }
            if (instance == null)
            {
                return false;
            }
            if (UILobby.instance == null || !UILobby.instance._loaded)
            {
                return false;
            }
            if (UiManager.instance == null || !UiManager.instance._loaded)
            {
                return false;
            }
            if (LobbyTopBar.instance == null)
            {
                return false;
            }
            if (!GameLoadingManager._loaded)
            {
                return false;
            }
            if (ConsoleLog.instance == null)
            {
                return false;
            }
            if ((DataPersister.instance == null) || !DataPersister.instance._loadedData || DataPersister.instance._data == null)
            {
                return false;
            }
            if (Bonus.instance == null)
            {
                return false;
            }
            if (AudioPlayer.instance == null)
            {
                return false;
            }
            if (IAPManager.instance == null)
            {
                return false;
            }
            if (SpewManager.instance == null)
            {
                return false;
            }
            if (FreeGiftManager.instance == null)
            {
                return false;
            }
            if (CreditBalance.instanceTotalCredits == null)
            {
                return false;
            }
            if (instance._xp == null)
            {
                return false;
            }
            if (!_loaded)
            {
                return false;
            }

            // The flag is latched before the startup calls, so a re-entrant read of FullyLoaded
            // from inside them returns true and does not repeat the work.
            _fullyLoaded = true;
            _fullyLoadedTime = Time.time;

            if (instance._vipManagerModel != null)
            {
                instance._vipManagerModel.TryShowVipSyncPopUp();
            }

            // Registers GotTuningData, which replaces _secureRnd with a generator seeded from the
            // tuning data.
            TuningDataManager.instance.AddOnGotTuningDataCallback(GotTuningData);
            BrainForPausing.instance.AfterLoaded();
            IAPManager.instance.AfterLoaded();
            // get the background theme bundles we need
            BackgroundThemeDownloader.Start();

            Cymetec.CymetecPlatform.Instance.StartupComplete();

            TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.debug) { 
                sub1 = TrackingEventSub1.startup_time,
                val = _gameStartLoadingTime, val2 = _fullyLoadedTime, cnt = 1,
                AdjustDeviceId = AdjustExtension.AdvertisingId, AndroidId = AdjustExtension.AndroidId
            }, true);

            FlexibleUICamera.ForceUpdateAll();

            // Persists the loaded state right after startup completes.
            DataPersister.instance.SaveData();

            return true;
        }
    }

    /// <summary>
    /// Both get and set throw while _lockSecureRndUsage is true, which lets a caller fence off this
    /// generator during a period when it must not be used. _debugSecureRnd logs every access.
    /// </summary>
    public UnityRandom _secureRnd
    {
        get
        {
            if (_debugSecureRnd)
            {
                FC.Debug.Log("_secureRnd: someone gets me");
            }
            if (_lockSecureRndUsage)
            {
                throw new Exception("_secureRnd is locked, but someone tries to get it!");
            }
            return m_secureRnd;
        }
        set
        {
            if (_debugSecureRnd)
            {
                FC.Debug.Log("_secureRnd: someone sets me");
            }
            if (_lockSecureRndUsage)
            {
                throw new Exception("_secureRnd is locked, but someone tries to set it!");
            }
            m_secureRnd = value;
        }
    }
    private UnityRandom m_secureRnd;
    public bool _debugSecureRnd;
    public bool _lockSecureRndUsage;

    public SlotMachineModel _slotMachineModel;
    public event Action<SlotMachineModel> OnCreatedSlotMachineModel;
    /// <summary>
    /// Raises OnCreatedSlotMachineModel for the new model; when no handler is subscribed, the call
    /// does nothing.
    /// </summary>
    public void CreatedSlotMachineModel(SlotMachineModel obj)
    {
        if (OnCreatedSlotMachineModel != null)
        {
            OnCreatedSlotMachineModel(obj);
        }
    }

    public SlotMachineSpinResolverModel _slotMachineSpinResolverModel;

    /// <summary>
    /// Uses the setter, so it throws if tuning data arrives while _secureRnd is locked.
    /// </summary>
    private static void GotTuningData(TuningData tuningData) {
        Brain.instance._secureRnd = new UnityRandom(tuningData.rng);
    }

    /// <summary>
    /// Waits one frame and then adds the CUDLR server component to this object.
    /// </summary>
    private System.Collections.IEnumerator SetupCudlrInternal()
    {
        yield return 1;
        gameObject.AddComponent<CUDLR.Server>();
    }

    /// <summary>
    /// When CUDLR is not already running, waits the delay and then makes up to 10 attempts, each
    /// followed by one second of waiting. After every failed attempt it picks a new random port
    /// from 55000 to 55999. On success the buffered console logs are replayed into CUDLR. The
    /// address line is logged either way.
    /// </summary>
    public System.Collections.IEnumerator SetupCudlr(float delay)
    {
        if (!CUDLR.Server.Enabled)
        {
            yield return new WaitForSeconds(delay);

            if (!_fakeBrain && Application.isPlaying)
            {
                for (int attempt = 0; attempt < 10 && !CUDLR.Server.Enabled; attempt++)
                {
                    StartCoroutine(SetupCudlrInternal());
                    yield return new WaitForSeconds(1f);

                    if (CUDLR.Server.Enabled)
                    {
                        break;
                    }

                    FC.Debug.LogWarning(string.Format("Error: CUDLR couldn't start on port {0}, so trying a new random port.", CUDLR.Server.Port));
                    // Unity's integer Random.Range excludes the upper bound, so 56000 is never
                    // chosen.
                    CUDLR.Server.Port = UnityEngine.Random.Range(55000, 56000);
                }

                if (CUDLR.Server.Enabled)
                {
                    foreach (string log in ConsoleLog.instance._logs)
                    {
                        CUDLR.Console.Log(log);
                    }
                    FC.Debug.Log("CUDLR: Started!");
                }
                else
                {
                    FC.Debug.LogWarning("Error: CUDLR couldn't start!");
                }
            }
        }

        FC.Debug.Log(string.Format("CUDLR IP: {0}:{1}", Network.player.ipAddress, CUDLR.Server.Port));
        yield return 1;
    }

    public static float _screenWidth, _aspectRatioMultiplierToWidescreen;
    public static float _realScreenHeight, _realScreenWidth;
	public static Vector2 _normalizePixelFactor;
    public int _scaleFactor;
    public float _normalizeFactor;
    public static float _slotMachineMiddle;
    public UnityRandom _rnd;
    public Transform _offscreenCoinSpewLoc;
    public BrainPrefab _brainPrefab;

    public static bool _loaded;
    public static bool _widescreen;
    public static float _aspectRatio;
    bool _awake;
    public bool _fakeBrain;

    public static Brain instance;
    public PersistedData _pd;
    public ExpManagerModel _xp;
    public TuningData _tuningData;
    public CreditBalanceModel _credits;
    public BonusModel _bonusModel;
    public VipManagerModel _vipManagerModel;
    public LevelUpModel _levelUpModel;
    public TournamentDataManager _tdm;
    public System.Action<string> _alertButtonClicked;
    public System.Action _alertCancelled;
    public ReelSpinManager _rsm;
    public DynamicTuningManager _dtm;
    public GameSettings _gameSettings;
    public GameConsts _gameConsts;
    public KeyManager _keyManager;
    public SlotMachine _slotMachine;
    
    public bool IsPayer() {
        if (_pd == null || _pd.purchasedSkus == null) {
            return false;
        }
        return _pd.purchasedSkus.Count > 0;
    }

    public GenericKeyValueCollection GetGenericKeyValueCollection() {
        if (_pd == null) {
            return null;
        }
        if (_pd.genericKeyValueCollection == null) {
            _pd.genericKeyValueCollection = new GenericKeyValueCollection();
        }
        return _pd.genericKeyValueCollection;
    }

    public static Vector3 GetMiddleScreenPosition()
    {
        return new Vector3(512.0f, 384.0f, 0.0f);
    }

	private void LateUpdate() {
	}

    public static bool _slowDevice = false;

    public System.Action _escapeKeyOverrideCb;

    private void Update()
    {
        if (!_loaded)
        {
            return;
        }

        // Escape is routed by priority: it is ignored during a UI state transition, then goes to
        // the override callback if one is set, and otherwise goes back in the UI.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (UiManager.instance != null && UiManager.instance._inStateTransition)
            {
                FC.Debug.Log("Brain.Update: UiManager._inStateTransition");
            }
            else if (_escapeKeyOverrideCb != null)
            {
                FC.Debug.Log("Brain.Update: _escapeKeyOverrideCb");
                _escapeKeyOverrideCb();
            }
            else if (UiManager.instance != null)
            {
                FC.Debug.Log("Brain.Update: UiManager.GoBack");
                UiManager.instance.GoBack();
            }
            else
            {
                FC.Debug.Log("Brain.Update: UiManager is null");
            }
        }

        // space bar spin hotkey
        if (Input.GetKeyUp(KeyCode.Space))
        {
            // Space spins only while the UI is in the slot machine state and the machine's object
            // is active in the hierarchy.
            if(UiManager.instance != null &&
                UiManager.instance._state == UiState.SlotMachine &&
                SlotMachine.instance != null &&
                SlotMachine.instance.gameObject != null &&
                SlotMachine.instance.gameObject.activeInHierarchy)
            {
                UiManager.instance.SpinReels();
            }
        }

        // time for saving
        if (Time.realtimeSinceStartup >= _nextSaveTime)
        {
            _nextSaveTime = Time.realtimeSinceStartup + MIN_SAVE_SECONDS;
            DataPersister.instance.SaveData();
        }
    }

    private const float MIN_SAVE_SECONDS = 120.0f;
    private float _nextSaveTime = 0.0f;
    private const float FAST_SAVE_DELAY = 0.25f;

    /// <summary>
    /// Three-slot memory sample buffers; ReceivedMemoryWarning reports the difference between their
    /// second entries.
    /// </summary>
    private float[] _startMemory = new float[3];
    private float[] _currentMemory = new float[3];

    public void CollectMemoryStats(bool startup=false) {
        FC.Debug.Log(string.Format("Memory startup stats: {0}", GetMemoryDebugMessage()));
    }

    public string GetMemoryDebugMessage() {

        // The warning count falls back to 0 when DataPersister is not up yet.
        string x = string.Format("warnings={0:N0}, secondsSinceGameStart={1:N0}, systemMemorySize={2:N0}",
            DataPersister.instance != null ? DataPersister.instance._log.memoryWarnings : 0,
            Time.realtimeSinceStartup,
            SystemInfo.systemMemorySize);

        return x;
    }

    float _nextMemoryWarning;

    private bool _memoryReset = false;
    
    float _resetMemoryWarningTime;

    /// <summary>
    /// Clears the memory-warning count once 30 seconds pass with no new warning. Later warnings
    /// push _resetMemoryWarningTime forward, so the loop sleeps again. For example, warnings at
    /// t=10 and t=25 set the time to 40 and then 55; the coroutine wakes at 40, waits 15 more and
    /// resets at 55.
    /// </summary>
    System.Collections.IEnumerator ResetMemoryWarning() {

        _memoryReset = true;
        while (_resetMemoryWarningTime > 0.0f && _resetMemoryWarningTime > Time.time) {
            yield return new WaitForSeconds(_resetMemoryWarningTime - Time.time);   
        }

        if (Time.time >= _resetMemoryWarningTime) {
            FC.Debug.Log("ResetMemoryWarning: reset.");
            DataPersister.instance._log.memoryWarnings = 0;
        }

        _memoryReset = false;
    }

    /// <summary>
    /// Every warning after loading counts and unloads UI assets, but logging, tracking and clearing
    /// the console happen at most once per 30 seconds.
    /// </summary>
    public void ReceivedMemoryWarning(string message) {

        if (!FullyLoaded) {
            //nothing we can do if we have a memory warning while still loading
            return;
        }

        DataPersister.instance._log.memoryWarnings++;

        _resetMemoryWarningTime = Time.time + 30;

        // _memoryReset keeps a single reset coroutine running; later warnings only extend its
        // deadline.
        if (!_memoryReset) {
            StartCoroutine(ResetMemoryWarning());
        }

        UiManager.instance.UnloadAssets(0f);

        if (Time.time < _nextMemoryWarning) {
            FC.Debug.Log("ReceivedMemoryWarning: need to wait");
            return;
        }
        _nextMemoryWarning = Time.time + 30;

         CollectMemoryStats();

        string a = null;
        string b = GetMemoryDebugMessage();
        a = string.Format("ReceivedMemoryWarning !!!!!!!!!!!!!!!: {0}", b);

        FC.Debug.LogError(a);

        TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.debug) {
            sub1 = TrackingEventSub1.memory_warning,
            cnt = DataPersister.instance._log.memoryWarnings,
            txt_val = b,
            val = _currentMemory[1] - _startMemory[1] }, true);

        // The console log buffer is emptied after the report has been sent.
        ConsoleLog.instance.Clear();
    }

    /// <summary>
    /// Runs when the Android review prompt opens the market: counts one more rating in the
    /// persisted log and sends a rate event.
    /// </summary>
    private void AskForReviewYes()
    {
        DataPersister.instance._log.ratedApp += 1;
        TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.channel) {
            sub1 = TrackingEventSub1.rate,
            sub6 = TrackingEventSub6.yes.ToString(),
            cnt = 1 }, true);
    }

    public void ShowDownloadingAndErrorDialog(
        DownloadingAndErrorDialog.DialogState dialogState,
        string internalError,
        System.Action onOneButtonCb = null,
        string oneButtonText = null,
        string genericError = null,
        string customTitle = null,
        bool stillShowTopBar = false,
        bool closeFromBlack = false)
    {
        FC.Debug.Log("ShowDownloadingAndErrorDialog: " + dialogState + ", " + internalError);

        // Dialogs are dropped, not queued, while a full-screen window is open and either a coin
        // spew is showing or the slot machine is spinning or ending a spin.
        if (UiManager.instance != null && UiManager.instance._currentFullScreenWindow != null)
        {
            if (SpewManager.instance != null && SpewManager.instance.Shown())
            {
                return;
            }
            else if (SlotMachine.instance != null && SlotMachine.instance.IsSpinningOrEndOfSpin)
            {
                return;
            }
        }

        DownloadingAndErrorDialog.ShowDialog(dialogState,
            internalError,
            onOneButtonCb,
            oneButtonText,
            genericError,
            customTitle,
            stillShowTopBar,
            closeFromBlack);
    }

    public void ShowGenericErrorMessage(string txt, System.Action cb = null, string buttonText = "Retry")
    {
        // The same text is passed as both the internal and the generic error, so the player sees
        // exactly what is logged.
        ShowDownloadingAndErrorDialog(DownloadingAndErrorDialog.DialogState.GenericError, txt, cb, buttonText, txt);
    }

    public void ShowGenericInfoMessage(string txt, System.Action cb = null, string buttonText = "OK", string customTitle = "Slots Vacation", bool stillShowTopBar = false)
    {
        // Info messages always pass closeFromBlack as true.
        ShowDownloadingAndErrorDialog(DownloadingAndErrorDialog.DialogState.Info, txt, cb, buttonText, txt, customTitle, stillShowTopBar, true);
    }

    public void CancelIapFailWaiter() {
        if (_iapFailWaiter != null) {
            StopCoroutine(_iapFailWaiter);
        }
    }
    /// <summary>
    /// Cancelling first leaves at most one pending fail waiter; after 2 seconds it hands the error
    /// to IAPManager.AfterFailWait.
    /// </summary>
    public void RunIapFailWaiter(string error) {
        CancelIapFailWaiter();
        _iapFailWaiter = StartCoroutine(IapFailWaiter(error));
    }
    private Coroutine _iapFailWaiter;
    private System.Collections.IEnumerator IapFailWaiter(string error) {
        yield return new WaitForSeconds(2f);
        IAPManager.instance.AfterFailWait(error);
    }

    public void CancelIapQueryInventoryWaiter() {
        if (_iapQueryInvWaiter != null) {
            StopCoroutine(_iapQueryInvWaiter);
        }
    }

    /// <summary>
    /// Starts a 30 second timeout that reports a failed inventory query unless
    /// CancelIapQueryInventoryWaiter is called before it fires. Starting again restarts the clock.
    /// </summary>
    public void RunIapQueryInventoryWaiter() {
        CancelIapQueryInventoryWaiter();
        _iapQueryInvWaiter = StartCoroutine(IapQueryInventoryWaiter());
    }

    private Coroutine _iapQueryInvWaiter;

    private System.Collections.IEnumerator IapQueryInventoryWaiter() {
        yield return new WaitForSeconds(30);
        IAPManager.instance.QueryInventoryFailedEvent("Query Inventory timeout.");
    }

    public void CancelIapStoreWaiter() {
        if (_iapStoreWaiter != null) {
            StopCoroutine(_iapStoreWaiter);
        }
    }

    /// <summary>
    /// Starts a 30 second store timeout that reports a failed purchase with code 0 unless
    /// CancelIapStoreWaiter is called first.
    /// </summary>
    public void RunIapStoreWaiter() {
        CancelIapStoreWaiter();
        _iapStoreWaiter = StartCoroutine(IapStoreWaiter());
    }

    private Coroutine _iapStoreWaiter;

    private System.Collections.IEnumerator IapStoreWaiter() {
        yield return new WaitForSeconds(30);
        IAPManager.instance.PurchaseFailedEvent("Store timeout.", 0);
    }

    /// <summary>
    /// Uses the string overloads, because Unity's StopCoroutine by name only stops coroutines
    /// started by name. This keeps one instance running.
    /// </summary>
    public void RunSetPromoWaitForBilling(PromoResponse promo) {
        StopCoroutine("SetPromoWaitForBilling");
        StartCoroutine("SetPromoWaitForBilling", promo);
    }

    private System.Collections.IEnumerator SetPromoWaitForBilling(PromoResponse promo) {
        yield return 0;
    }

    /// <summary>
    /// Runs the action after the delay; a null action is skipped.
    /// </summary>
    public System.Collections.IEnumerator CallWithDelay(System.Action function, float delay) {
        yield return new WaitForSeconds(delay);
        if (function != null) {
            function();
        }
    }

    /// <summary>
    /// Moves the periodic save in Update to just after the next server save is allowed. For
    /// example, 10 seconds left schedules the save 10.25 seconds from now; 0.1 seconds left
    /// schedules it 0.25 seconds from now.
    /// </summary>
    internal void SaveSoon() {
        float secondsUntilNextServerSave = DataPersister.instance.SecondsUntilNextServerSave();
        if (secondsUntilNextServerSave <= FAST_SAVE_DELAY) {
            //we're just going to reset the save timer anyway, so saving doesn't matter much
            _nextSaveTime = Time.realtimeSinceStartup + FAST_SAVE_DELAY;
        }
        else {
            //delay save
            _nextSaveTime = Time.realtimeSinceStartup + secondsUntilNextServerSave + FAST_SAVE_DELAY;
        }
    }
}

using System.Collections;
using UnityEngine;

/// <summary>
/// Which screen is showing (lobby or slot machine), the windows and dialogs over it, and unloading
/// unused assets.
/// </summary>
public class UiManager : MonoBehaviour
{
    public static UiManager instance;

    public UiState _state = UiState.Lobby;
    public bool _inStateTransition;
    public bool _loaded;
    /// <summary>
    /// True while a different save is being downloaded; saves and pop-ups wait for it.
    /// </summary>
    public bool _getNewestSave;
    public bool _enteringLobbyAnimationsPlaying;
    public GameObject _currentFullScreenWindow;
    public System.Action _pendingExpManagerStars;
    public SlotMachine _slotMachinePrefab;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        // the game opens in the lobby
        if (UILobby.instance != null)
        {
            UILobby.instance.Show();
        }
        _loaded = true;
    }

    public static bool IsInLobby()
    {
        return instance != null && instance._state == UiState.Lobby;
    }

    public static string GetFirstTheme()
    {
        SlotMachineLobbyConfig[] themes = GameSettings.instance._themes;
        return themes != null && themes.Length > 0 ? themes[0]._id : null;
    }

    public UiState GetCurrentGameState()
    {
        return _state;
    }

    public string GetCurrentGameStateTheme()
    {
        return _state == UiState.SlotMachine ? HelperMethods.CurrentSlotMachineName : string.Empty;
    }

    public bool IsThemeValidForGame(string theme)
    {
        foreach (SlotMachineLobbyConfig config in GameSettings.instance._themes)
        {
            if (config._id == theme)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// One step back: from the slot machine to the lobby. In the lobby there is nothing to go
    /// back to.
    /// </summary>
    public void GoBack()
    {
        if (_state != UiState.SlotMachine)
        {
            FC.Debug.Log("UiManager.GoBack: already in " + _state);
            return;
        }

        _inStateTransition = true;
        if (SlotMachine.instance != null)
        {
            SlotMachine.instance.gameObject.SetActive(false);
            // the theme's bundle (its lobby tile loaded it) is let go: unloaded once nothing uses it
            DownloadRequest themeBundle;
            if (DownloadManager.instance._downloads.TryGetValue(DownloadManager.GetThemePackageFilename(SlotMachine.instance._id), out themeBundle))
            {
                themeBundle.DoneWithAssetBundle(DownloadRequestSource.Lobby);
            }
        }
        _state = UiState.Lobby;
        if (UILobby.instance != null)
        {
            UILobby.instance.Show();
            // the tiles on screen slide in one after another
            UILobby.instance.GetVisibleTilesForSlideIn();
            UILobby.instance.StartCoroutine(UILobby.instance.SlideInVisibleTiles());
        }
        _inStateTransition = false;
        FC.Debug.Log("UiManager.GoBack: SlotMachine -> Lobby");
        StartCoroutine(LobbyPopUpsAfterEntering());
    }

    // back in the lobby, its pop-ups (promos) may show once the tiles have slid in
    private IEnumerator LobbyPopUpsAfterEntering()
    {
        while (_enteringLobbyAnimationsPlaying)
        {
            yield return null;
        }
        PromoManager.instance.TryShowingLobbyPopUps(true);
    }

    /// <summary>
    /// Plays a theme (the lobby's tile, or `send UiManager PlayTheme &lt;themeId&gt;`): the slot machine,
    /// made from its prefab the first time, loads the theme's machine and the slot machine state
    /// is entered. A locked or unknown theme is not played.
    /// </summary>
    public void PlayTheme(string themeId)
    {
        if (_state != UiState.Lobby || _inStateTransition)
        {
            FC.Debug.Log("UiManager.PlayTheme: not in the lobby (" + _state + ")");
            return;
        }
        if (!IsThemeValidForGame(themeId) || !(DataPersister.instance._data.IsMachineUnlocked(themeId) || PromoManager.instance.IsThemeUnlocked(themeId)))
        {
            FC.Debug.Log("UiManager.PlayTheme: " + themeId + " is unknown or locked");
            return;
        }

        _inStateTransition = true;
        SlotMachine slotMachine = SlotMachine.instance;
        if (slotMachine == null)
        {
            slotMachine = Instantiate(_slotMachinePrefab);
            slotMachine.gameObject.name = "SlotMachine";
        }
        slotMachine.gameObject.SetActive(true);
        if (slotMachine.Load(themeId))
        {
            if (UILobby.instance != null)
            {
                UILobby.instance.Hide();
            }
            _state = UiState.SlotMachine;
            DataPersister.instance._log.lastSlotMachine = themeId;
            FC.Debug.Log("UiManager.PlayTheme: Lobby -> SlotMachine (" + themeId + ")");
        }
        else
        {
            slotMachine.gameObject.SetActive(false);
        }
        _inStateTransition = false;
    }

    public void SpinReels()
    {
        FC.Debug.Log("UiManager.SpinReels");
        if (_state == UiState.SlotMachine)
        {
            SlotMachine.instance.Spin();
        }
    }

    /// <summary>
    /// After delay seconds, unloads assets nothing uses (and collects garbage if asked).
    /// </summary>
    public Coroutine UnloadAssets(float delay, bool collectGarbage = false)
    {
        return StartCoroutine(UnloadAssetsRoutine(delay, collectGarbage));
    }

    private IEnumerator UnloadAssetsRoutine(float delay, bool collectGarbage)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }
        yield return Resources.UnloadUnusedAssets();
        if (collectGarbage)
        {
            System.GC.Collect();
        }
    }

    public string GetCloudSyncSaveInfoString(string title)
    {
        PersistedData data = DataPersister.instance != null ? DataPersister.instance._data : null;
        return string.Format("{0}: {1}", title, data != null ? data.GetSaveInfo() : "no save");
    }

    public void ShowGenericDialog(string title, string message, System.Action onButtonCb, string buttonText, string secondButtonText)
    {
        FC.Debug.Log(string.Format("UiManager.ShowGenericDialog: {0} [{1}] [{2}]", title, buttonText, secondButtonText));
        DownloadingAndErrorDialog.ShowDialog(DownloadingAndErrorDialog.DialogState.Info, message, onButtonCb, buttonText, message, title, false, false);
    }

    /// <summary>
    /// The black cover over the screen; nothing draws it here.
    /// </summary>
    public void SetBlackStatus(bool show, bool fade, float fadeTime, float delay)
    {
    }

    /// <summary>
    /// Opens the promo's window over the screen, unless another window is open.
    /// </summary>
    public bool ShowPromoPopup(Promo promo, System.Action noPurchaseCloseCb, string source, Transform tile)
    {
        if (promo == null || _currentFullScreenWindow != null)
        {
            FC.Debug.Log("UiManager.ShowPromoPopup: not shown (" + source + "): " + (promo == null ? "no promo" : "a window is open"));
            return false;
        }
        _currentFullScreenWindow = promo.gameObject;
        promo.ShowWindow(noPurchaseCloseCb);
        FC.Debug.Log("UiManager.ShowPromoPopup: " + promo._id + " (" + source + ")");
        return true;
    }

    public void ShowDailyBonusWindow()
    {
        FC.Debug.Log("UiManager.ShowDailyBonusWindow");
    }

    public void ShowGiftBoxWindow()
    {
        FC.Debug.Log("UiManager.ShowGiftBoxWindow");
    }
}

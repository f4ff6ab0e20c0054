using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using FC.Extensions;
using Cymetec.Platform.MessagePack;
using Debug = FC.Debug;

namespace Cymetec {

  // This AnalyticsService implementation is only suitable for editor work and for username/password platforms like Windows and
  // Mac. If you implement for PC, it has to be platform specific because it will have platform IDs that need different config.
  public class AnalyticsService : MonoBehaviour  {
    private const float throttlePeriod = 90f;
    private const float postErrorWaitPeriod = 0.25f;
    internal const int MaxEventsInBatch = 30;
    private const string baseEventsUri = ".event.collector.example/event";
    private const string baseRegistrarUri = ".register.collector.example/register";
    private const string titanAuthHeaderKey = "x-cymetec-titan-auth";
    private const string titanStrictModeKey = "X-Titan-Strict-Mode";

    protected const string prefKeyPrefix = "Cymetec.Analytics.";
    private const string deviceTokenPrefKey = "Cymetec.Analytics.DeviceToken";
    private const string clientGeneratedIdPrefKey = "Cymetec.Analytics.ClientGeneratedId";
    private const string installTrackedPrefKey = "Cymetec.Analytics.InstallTracked";

    public int flushPeriodSeconds;
    public static Action<string> OnDeviceTokenReceived;

    public AnalyticsService() {
      flushPeriodSeconds = 120;
      
      flushLock = new object();
      titanHeaders = new Dictionary<string, string> { { "Accept", "application/x-msgpack" }, { "Content-Type", "application/x-msgpack" } };

      pendingBatch = new EventBatch();
      analyticsSession = Guid.NewGuid().ToString("N");
      batchSequence = 1;
      fpsSamples = new List<float>(40 * 60);
    }

    public static string ApiKey { get; set; }
    public static AnalyticsBuildType BuildType { get; set; }
    public static bool IsStrictMode { get; set; }
    public static bool ReportMetrics { get; set; }
    
    protected virtual void Awake() {
      if (string.IsNullOrEmpty(ApiKey)) {
        Debug.LogError("You have not specified an API key for analytics - the analytics system will not work until you do!");
        return;
      }

      titanHeaders[titanAuthHeaderKey] = ApiKey;
      if (IsStrictMode) {
        titanHeaders[titanStrictModeKey] = "true";
      }

      lock (flushLock) {
        pendingBatch.Events = new List<Event>();
      }
    }

    private readonly object flushLock;
    private Dictionary<string, string> titanHeaders;
    private static AnalyticsService instance;
    private string deviceToken;
    private EventBatch pendingBatch;
    private int numBatchesPosted;
    private int numEventsFlushed;
    private bool isPosting, isFlushing;
    protected IEventBatchRepository batchRepository;
    private string clientGeneratedId;
    private static List<Type> supportedEventParamTypes = new List<Type>() {
      typeof(bool),
      typeof(int),
      typeof(uint),
      typeof(short),
      typeof(ushort),
      typeof(long),
      typeof(ulong),
      typeof(string),
      typeof(float),
      typeof(double),
    };
    private string analyticsSession;
    private int batchSequence;

    public bool IsFlushing {
      get { return isFlushing; }
    }

    public bool IsPosting {
      get { return isPosting; }
    }

    protected virtual void CreateBatchRepository() {
      batchRepository = new DesktopEventBatchRepository();
    }

    public IEventBatchRepository BatchRepository {
      get { return batchRepository; }
    }

    public bool IsVerbose {
      get;
      set;
    }

    public bool ForceOffline {
      get;
      set;
    }

    public static AnalyticsService Instance {
      get { return instance; }
    }

    public void Uninstall() {
      // Remove all PlayerPrefs used by analytics system.
      PlayerPrefs.DeleteKey(deviceTokenPrefKey);
      PlayerPrefs.DeleteKey(clientGeneratedIdPrefKey);
      PlayerPrefs.DeleteKey(installTrackedPrefKey);

      PlayerPrefs.DeleteKey(prefKeyPrefix + "sys.os_version");
      PlayerPrefs.DeleteKey(prefKeyPrefix + "sys.app_version");
      PlayerPrefs.DeleteKey(prefKeyPrefix + "sys.sdk_version");
      PlayerPrefs.DeleteKey(prefKeyPrefix + "sys.locale");
      PlayerPrefs.DeleteKey(prefKeyPrefix + "sys.gpu_name");

      // Remove all PlayerPrefs for previously saved OS Ids.
      PlayerPrefs.DeleteKey("Cymetec.Editor.AdId");
      PlayerPrefs.DeleteKey("Cymetec.Editor.DeviceId");
      PlayerPrefs.DeleteKey("Cymetec.Editor.VendorId");
      PlayerPrefs.DeleteKey("Cymetec.Editor.DeviceId");
      PlayerPrefs.DeleteKey("Cymetec.Editor.AndroidId");
    }

    public string DeviceToken {
      get { return deviceToken; }
    }

    private IEnumerator Start() {
      pendingBatch.BuildType = (int)BuildType;
      pendingBatch.Session = analyticsSession;

      CreateBatchRepository();

      yield return StartCoroutine(GetDeviceToken());

      if (IsVerbose) {
        Debug.Log("Got device token [" + DeviceToken + "]");
      }

      TrackStandardProperties();
      StartCoroutine(HandleConnectivityChanges());
      FlushPersistedBatches();

      if (ReportMetrics) {
        StartCoroutine(ReportClientMetrics());
      }

      while (true) {
        yield return new WaitForSeconds(flushPeriodSeconds);
        Flush();
      }
    }

    private IEnumerator ReportClientMetrics() {
      while (true) {
        float elapsed = 0;
        float minFps = float.MaxValue;
        float maxFps = 0;
        float avgFps = 0;

        fpsSamples.Clear();
        while (elapsed < 20.0f) {
          elapsed += Time.deltaTime;
          float fps = 1 / Time.deltaTime;
          fpsSamples.Add(fps);
          if (fps < minFps) {
            minFps = fps;
          }
          if (fps > maxFps) {
            maxFps = fps;
          }
          avgFps += fps;
          yield return null;
        }
        avgFps /= fpsSamples.Count;

        // Calculate standard deviation
        float sqrDiffSum = 0;
        for (int i = 0; i < fpsSamples.Count; ++i) {
          float sqrDiff = fpsSamples[i] - avgFps;
          sqrDiff *= sqrDiff;
          sqrDiffSum += sqrDiff;
        }

        float standardDeviation = Mathf.Sqrt(sqrDiffSum / fpsSamples.Count);

        var sceneName = Application.loadedLevelName;
        TrackEvent(AnalyticsEventType.Game, "client_metrics", AnalyticsEventPriority.Medium, 
          "min_fps", minFps, 
          "max_fps", maxFps, 
          "avg_fps", avgFps, 
          "standard_deviation", standardDeviation, 
          "scene", sceneName, 
          "time_in_scene", Time.timeSinceLevelLoad);

        Debug.Log(string.Format("FPS: Avg {0:n0}, Min {1:n0}, Max {2:n0}, StdDev {3:n1}, CV {4:n1}%", avgFps, minFps, maxFps, standardDeviation, standardDeviation/avgFps*100));        
      }
    }

    protected virtual void TrackStandardProperties() {
      string osVersion = NativeInfo.GetOSVersion();
      if (osVersion != PlayerPrefs.GetString(prefKeyPrefix + "sys.os_version")) {
        SetDeviceProperty("sys.os_version", osVersion);
        PlayerPrefs.SetString(prefKeyPrefix + "sys.os_version", osVersion);
      }

      string appVersion = NativeInfo.GetAppVersion();
      if (appVersion != PlayerPrefs.GetString(prefKeyPrefix + "sys.app_version")) {
        SetDeviceProperty("sys.app_version", appVersion);
        PlayerPrefs.SetString(prefKeyPrefix + "sys.app_version", appVersion);
      }

      string sdkVersion = SDKVersion.Version;
      if (sdkVersion != PlayerPrefs.GetString(prefKeyPrefix + "sys.sdk_version")) {
        SetDeviceProperty("sys.sdk_version", sdkVersion);
        PlayerPrefs.SetString(prefKeyPrefix + "sys.sdk_version", sdkVersion);
      }

      string locale = NativeInfo.GetLocale();
      if (locale != PlayerPrefs.GetString(prefKeyPrefix + "sys.locale")) {
        SetDeviceProperty("sys.locale", locale);
        PlayerPrefs.SetString(prefKeyPrefix + "sys.locale", locale);
      }

      string gpuName = SystemInfo.graphicsDeviceVendor + " " + SystemInfo.graphicsDeviceName;
      if (gpuName != PlayerPrefs.GetString(prefKeyPrefix + "sys.gpu_name")) {
        SetDeviceProperty("sys.gpu_name", gpuName);
        PlayerPrefs.SetString(prefKeyPrefix + "sys.gpu_name", gpuName);
      }

      SetDeviceProperty("sys.system_memory", SystemInfo.systemMemorySize);
      SetDeviceProperty("sys.graphics_memory", SystemInfo.graphicsMemorySize);
    }

    private string ClientGeneratedId {
      get {
        if (clientGeneratedId == null) {
          if (PlayerPrefs.HasKey(clientGeneratedIdPrefKey)) {
            clientGeneratedId = PlayerPrefs.GetString(clientGeneratedIdPrefKey);
          }
          else {
            clientGeneratedId = Guid.NewGuid().ToString("N");
            PlayerPrefs.SetString(clientGeneratedIdPrefKey, clientGeneratedId);
          }
        }
        return clientGeneratedId;
      }
    }

    protected virtual IEnumerator PopulateRegistrationProperties(Dictionary<string, object> registrationProperties) {
      yield break;
    }

    private Dictionary<string, object> BuildDefaultRegistrationProperties() {
      var registrationProperties = new Dictionary<string, object>();

      registrationProperties["sys.platform"] = NativeInfo.OtherPlatform;
      registrationProperties["sys.store"] = NativeInfo.OtherPlatform;
      registrationProperties["sys.client_generated_id"] = ClientGeneratedId;
      registrationProperties["sys.sdk_version"] = SDKVersion.Version;
      registrationProperties["sys.bundle"] = NativeInfo.GetPackageName();
      registrationProperties["sys.app_version"] = NativeInfo.GetAppVersion();
      registrationProperties["sys.os_version"] = NativeInfo.GetOSVersion();
      registrationProperties["sys.model"] = SystemInfo.deviceModel;
      registrationProperties["sys.locale"] = NativeInfo.GetLocale();
      registrationProperties["sys.build"] = BuildType;

      return registrationProperties;
    }

    private IEnumerator GetDeviceToken() {
      if (PlayerPrefs.HasKey(deviceTokenPrefKey)) {
        deviceToken = PlayerPrefs.GetString(deviceTokenPrefKey);
        if (OnDeviceTokenReceived != null) {
          OnDeviceTokenReceived(deviceToken);
        }
        yield break;
      }

      var registrationProperties = BuildDefaultRegistrationProperties();

      // Allow subclasses to replace default properties with their own def
      yield return StartCoroutine(PopulateRegistrationProperties(registrationProperties));

      if (IsVerbose) {
        var sb = "Registering with:\n";
        foreach (var prop in registrationProperties) {
          sb += prop.Key + "=" + prop.Value + "\n";
        }
        Debug.Log(sb);
      }

      var requestPayload = MsgPackSerializer.SerializeObject(registrationProperties);
      bool shouldRetry = true;
      while (deviceToken == null && shouldRetry) {
        if (Application.internetReachability == NetworkReachability.NotReachable) {
          yield return new WaitForSeconds(5);
          continue;
        }

        var request = new WWW("https://" + ApiKey + baseRegistrarUri, requestPayload, titanHeaders);

        yield return request;

        if (!string.IsNullOrEmpty(request.error)) {
          if (request.error.Contains("401 Unauthorized")) {
            Debug.LogError("Invalid API key - please configure your game with your Cymetec Analytics API key");
            shouldRetry = false;
          } else if (request.error.Contains("400 Bad Request")) {
            Debug.LogError("Got BAD_REQUEST from server for device token :" + request.error);
            shouldRetry = false;
          } else {
            Debug.LogWarning("Error requesting device token: [" + request.error + "]");
            try {
              Response response = MsgPackSerializer.Deserialize<Response>(request.bytes);
              Debug.LogWarning("Response from server: " + response.ErrorMessage);
            }
            catch (Exception) {
              Debug.Log("Response from server wasn't parseable as msgpack: [" + request.text + "]");
            }
          }
        } else {
          var response = MsgPackSerializer.Deserialize<RegisterResponse>(request.bytes);
          deviceToken = response.DeviceToken;
          PlayerPrefs.SetString(deviceTokenPrefKey, deviceToken);
          if (OnDeviceTokenReceived != null) {
            OnDeviceTokenReceived(deviceToken);
          }
        }
        if (deviceToken == null) {
          yield return new WaitForSeconds(1);
        }
      }
    }

    private void OnApplicationPause(bool isPaused) {
      HandleApplicationPaused(isPaused);
    }

    public void HandleApplicationPaused(bool isPaused) {
      if (deviceToken != null) {
        if (isPaused) {
          Flush();
        } else {
          FlushPersistedBatches();
        }
      }
    }

    public void TrackLat(string lat) {
      SetDeviceProperty("sys.lat", lat);
    }

    public void RemoveLat() {
      ClearDeviceProperty("sys.lat");
    }

    public void TrackLng(string lng) {
      SetDeviceProperty("sys.lng", lng);
    }

    public void RemoveLng() {
      ClearDeviceProperty("sys.lng");
    }

    public void TrackAge(int age) {
      SetDeviceProperty("sys.age", age.ToString());
    }

    public void RemoveAge() {
      ClearDeviceProperty("sys.age");
    }

    public void TrackGender(string gender) {
      SetDeviceProperty("sys.gender", gender);
    }

    public void RemoveGender() {
      ClearDeviceProperty("sys.gender");
    }

    public void TrackUserID(string userId) {
      SetDeviceProperty("sys.user_id", userId);
    }

    public void RemoveUserID() {
      ClearDeviceProperty("sys.user_id");
    }

    public void TrackFacebookID(string facebookId) {
      SetDeviceProperty("sys.facebook_id", facebookId);
    }

    public void RemoveFacebookID() {
      ClearDeviceProperty("sys.facebook_id");
    }

    public void TrackStore(string store) {
      SetDeviceProperty("sys.store", store);
    }

    public void RemoveStore() {
      ClearDeviceProperty("sys.store");
    }

    public void TrackPushToken(string token) {
      SetDeviceProperty("sys.push_token", token);
    }

    public void RemovePushToken() {
      ClearDeviceProperty("sys.push_token");
    }

    public void SetDeviceProperty(string propName, string propValue) {
      TrackEvent(AnalyticsEventType.DeviceProperty, propName, AnalyticsEventPriority.High, propName, propValue);
    }

    public void SetDeviceProperty(string propName, int propValue) {
      TrackEvent(AnalyticsEventType.DeviceProperty, propName, AnalyticsEventPriority.High, propName, propValue);
    }

    public void ClearDeviceProperty(string propName) {
      TrackEvent(AnalyticsEventType.UnregisterDeviceProperty, propName, AnalyticsEventPriority.High);
    }

    public void ClearDeviceProperties() {
      TrackEvent(AnalyticsEventType.ClearDeviceProperties, string.Empty, AnalyticsEventPriority.High);
    }

    public void AssignABTest(string test, string variant) {
      TrackEvent(AnalyticsEventType.ABTest, "sys.ab_test", AnalyticsEventPriority.High, "test_name", test, "variant", variant);
    }

    public void TrackInstall(params object[] parameters) {
      // Try to be clear when an install is actually recorded. Installs are recorded the first time 
      // an analytics service ever starts.
      int tracked = PlayerPrefs.GetInt(installTrackedPrefKey, 0);
      if (tracked == 0) {
        TrackSystemEvent("sys.install", parameters);
        PlayerPrefs.SetInt(installTrackedPrefKey, 1);
      }
    }

    private bool ValidateEventParameter(object p) {
      bool valid = true;
      if (p != null) {
        var paramType = p.GetType();
        if (supportedEventParamTypes.IndexOf(paramType) < 0) {
          valid = false;
        }
      }
      return valid;
    }

    private void ValidateTrackingParameters(object[] parameters) {
      if (BuildType == AnalyticsBuildType.Production) {
        string error = null;
        if (parameters == null) {
          error = "Parameters argument to tracking methods cannot be null - simply omit it if you have no parameters, but don't use null";
        } else if (parameters.Length % 2 != 0) {
          error = "Parameters argument to tracking methods must specify pairs of values, where the first member of each pair is a string key for a property name and the second member of each pair is a primitive.";
        } else {
          for (int i = 0; i < parameters.Length; i += 2) {
            if (parameters[i] == null) {
              error = "The " + i + "th parameter in this analytics tracking call is null. Parameters argument to tracking methods must specify pairs of values, where the first member of each pair is a string key for a property name and the second member of each pair is a primitive. The string key cannot be null.";
              break;
            } else if (!(parameters[i] is string)) {
              error = "The " + i + "th parameter in this analytics tracking call is not a string. Parameters argument to tracking methods must specify pairs of values, where the first member of each pair is a string key for a property name and the second member of each pair is a primitive.";
              break;
            }
            if (!ValidateEventParameter(parameters[i + 1])) {
              error = "The " + i + "th parameter in this analytics tracking call is not of a supported Type. Parameters argument to tracking methods must specify pairs of values, where the first member of each pair is a string key for a property name and the second member of each pair is a primitive.";
              break;
            }
          }
        }
        if (error != null) {
          Debug.LogWarning(error);
          throw new ArgumentException(error, "parameters");
        }
      }
    }

    private bool isWarmStart;
    // Optional parameters are pairs in the form of strings as keys.
    public void TrackAppOpen(string level, params object[] parameters) {
      SPBenchmarker.Instance.MarkMilestone("AnalyticsService.TrackAppOpen [1]");
      if (BuildType == AnalyticsBuildType.Production) {
        ValidateTrackingParameters(parameters);
      }
      TrackSystemEvent("sys.app_open", ConcatParameters(parameters, "level", level, "is_warm_start", isWarmStart));
      isWarmStart = true;
    }

    // Optional parameters are pairs in the form of strings as keys.
    public void TrackAppOpen(int level, params object[] parameters) {
      SPBenchmarker.Instance.MarkMilestone("AnalyticsService.TrackAppOpen [2]");
      if (BuildType == AnalyticsBuildType.Production) {
        ValidateTrackingParameters(parameters);
      }
      TrackSystemEvent("sys.app_open", ConcatParameters(parameters, "level", level, "is_warm_start", isWarmStart));
      isWarmStart = true;
    }

    // Optional parameters are pairs in the form of strings as keys.
    public void TrackFirstTimeExperienceFlow(int step, bool complete, bool skipped, int duration, params object[] parameters) {
      if (BuildType == AnalyticsBuildType.Production) {
        ValidateTrackingParameters(parameters);
      }
      TrackSystemEvent("sys.fte_flow", ConcatParameters(
        parameters,
        "step", step,
        "fte_complete", complete,
        "skip", skipped,
        "duration", duration
      ));
    }

    // Optional parameters are pairs in the form of strings as keys.
    public void TrackPayment(bool success, string error, int amountLocal, int amountUs, 
        string localCurrencyName, string special, string specialId, string storeSku, 
        string gameSku, string paymentId, string context, params object[] parameters) {
      if (BuildType == AnalyticsBuildType.Production) {
        ValidateTrackingParameters(parameters);
      }
      TrackSystemEvent("sys.payment", ConcatParameters(
        parameters,
        "context", context, 
        "payment_id", paymentId,
        "success", success,
        "error", error,
        "amount_local", amountLocal,
        "amount_us", amountUs,
        "local_currency_type", localCurrencyName,
        "special", special,
        "special_id", specialId,
        "store_sku", storeSku,
        "game_sku", gameSku
      ));
    }

    // Optional parameters are pairs in the form of strings as keys.
    public void TrackLevelUp(string previousLevel, string level, params object[] parameters) {
      if (BuildType == AnalyticsBuildType.Production) {
        ValidateTrackingParameters(parameters);
      }
      TrackSystemEvent("sys.level_up", ConcatParameters(parameters, "previous_level", previousLevel, "level", level));
    }

    // Optional parameters are pairs in the form of strings as keys.
    public void TrackRegistration(string email, string type, string error, bool isNew, params object[] parameters) {
      if (BuildType == AnalyticsBuildType.Production) {
        ValidateTrackingParameters(parameters);
        if (string.IsNullOrEmpty(email)) {
          Debug.LogError("Error tracking registration. No email specified: " + email);
          return;
        }
        if (string.IsNullOrEmpty(type)) {
          Debug.LogError("Error tracking registration. No type specified: " + email);
          return;
        }
      }
      TrackSystemEvent("sys.registration", ConcatParameters(
        parameters, 
        "email", email,
        "registration_type", type,
        "error", error == null ? "0" : error,
        "is_new", isNew
      ));
    }

    // Optional parameters are pairs in the form of strings as keys.
    public void TrackViral(string type, params object[] parameters) {
      if (BuildType == AnalyticsBuildType.Production) {
        ValidateTrackingParameters(parameters);
      }
      if (BuildType == AnalyticsBuildType.Production) {
        if (string.IsNullOrEmpty(type)) {
          Debug.LogError("Error tracking viral. No type specified.");
          return;
        }
      }
      TrackSystemEvent("sys.viral", ConcatParameters(parameters, "viral_type", type));
    }

    // Optional parameters are pairs in the form of strings as keys.
    public void TrackPromo(string action, string type, string promoId, params object[] parameters) {
      if (BuildType == AnalyticsBuildType.Production) {
        ValidateTrackingParameters(parameters);
      }
      TrackSystemEvent("sys.promo", ConcatParameters(parameters, "promo_id", promoId, "action", action, "type", type));
    }

    public void TrackAchievement(string achievementId, string name, string achievementSystem, params object[] parameters) {
      if (BuildType == AnalyticsBuildType.Production) {
        ValidateTrackingParameters(parameters);
      }
      if (BuildType == AnalyticsBuildType.Production) {
        if (string.IsNullOrEmpty(achievementId)) {
          Debug.LogError("Error tracking achievement. No achievementId specified.");
          return;
        }
      }
      TrackSystemEvent("sys.achievement", ConcatParameters(parameters, "achievement_id", achievementId, "achievement_name", name, "achievement_system", achievementSystem));
    }

    public void TrackConnect(string connection, string firstName, string lastName, Gender gender, int birthYear, int birthMonth, int birthDay, string id, string email, params object[] parameters) {
      string genderStr = "U";
      if (BuildType == AnalyticsBuildType.Production) {
        ValidateTrackingParameters(parameters);
      }
      if (BuildType == AnalyticsBuildType.Production) {
        if (string.IsNullOrEmpty(connection)) {
          Debug.LogError("Error tracking connect. No connection specified.");
          return;
        }
      }
      string birthday;
      if (birthMonth < 10) {
        birthday = birthYear.ToString() + "-0" + birthMonth.ToString() + '-' + birthDay.ToString();
      } else {
        birthday = birthYear.ToString() + "-" + birthMonth.ToString() + '-' + birthDay.ToString();
      }
      if (gender == Gender.Unknown) {
        genderStr = "U";
      } else if (gender == Gender.Male) {
        genderStr = "M";
      } else if (gender == Gender.Female) {
        genderStr = "F";
      } else {
        genderStr = "O";
      }
      TrackSystemEvent("sys.connect", ConcatParameters(parameters, "connection", connection, "first_name", firstName, "last_name", lastName, "birthday", birthday, "gender", genderStr, "id", id, "email", email));
    }

    public void TrackAd(AdEvent adEvent, bool isBackfill, string adFailureReason, string adNetwork, AdType adType, params object[] parameters) {
      if (BuildType == AnalyticsBuildType.Production) {
        ValidateTrackingParameters(parameters);
      }
      if (BuildType == AnalyticsBuildType.Production) {
        if (adNetwork == null) {
          Debug.LogError("Error tracking ad. Ad network cannot be null.");
          return;
        }
      }
      TrackSystemEvent("sys.ad", ConcatParameters(parameters, 
        "ad_event", adEvent.ToString().ToLowerInvariant(),
        "ad_failure_reason", adFailureReason,
        "is_backfill", isBackfill,
        "ad_failure_reason", adFailureReason,
        "ad_network", adNetwork,
        "ad_type", adType.ToString().ToLowerInvariant()
      ));
    }

    public void TrackAdController(AdEvent adEvent, string adFailureReason, string adNetwork, AdType adType, params object[] parameters) {
      if (BuildType == AnalyticsBuildType.Production) {
        ValidateTrackingParameters(parameters);
      }
      if (adNetwork == null) {
        Debug.LogError("Error tracking ad controller. Ad network cannot be null.");
        return;
      }

      TrackSystemEvent("sys.ad_controller", ConcatParameters(parameters, 
        "ad_event", adEvent.ToString().ToLowerInvariant(),
        "ad_failure_reason", adFailureReason,
        "ad_network", adNetwork,
        "ad_type", adType.ToString().ToLowerInvariant()
      ));
    }

    public void TrackGameTransaction(string transactionType, string context, string ledgerId, string memo, 
        string[] itemIds, string[] itemCategoryIds, int[] itemBalances, int[] itemBalanceChanges, params object[] parameters) {
      if (BuildType == AnalyticsBuildType.Production) {
        ValidateTrackingParameters(parameters);
      }

      if (BuildType == AnalyticsBuildType.Production) {
        if (itemIds == null || itemCategoryIds == null || itemBalances == null || itemBalanceChanges == null) {
          Debug.LogError("TrackGameTransaction requires itemIds, itemCategoryIds, itemBalances, and itemBalanceChanges to be non-null");
          return;
        }
        
        if (itemIds.Length != itemCategoryIds.Length || itemIds.Length != itemBalances.Length || itemIds.Length != itemBalanceChanges.Length) {
          Debug.LogError("TrackGameTransaction requires itemIds, itemCategoryIds, itemBalances, and itemBalanceChanges to be the same length with one entry for each item that is changed in the transaction");
          return;
        }
      }

      var transactionId = Guid.NewGuid().ToString("N");
      for (int i = 0; i < itemIds.Length; i++) {
        TrackSystemEvent("sys.game_transaction", ConcatParameters(parameters,
          "transaction_type", transactionType,
          "memo", memo,
          "titan_transaction_id", transactionId,
          "context", context,
          "ledger_id", ledgerId,
          "quantity", itemBalanceChanges[i],
          "item_category_id", itemCategoryIds[i],
          "item_id", itemIds[i],
          "balance", itemBalances[i]
        ));
      }
    }

    public void TrackHeartbeat(params object[] parameters) {
      if (BuildType == AnalyticsBuildType.Production) {
        ValidateTrackingParameters(parameters);
      }
      TrackSystemEvent("sys.heartbeat", parameters);
    }

    public void TrackOsDialogueInteraction(string dialogueType, string dialogueEvent, string context, 
        params object[] parameters) {
      if (dialogueType != null) {
        dialogueType = dialogueType.ToLowerInvariant();
      }
      if (dialogueEvent != null) {
        dialogueEvent = dialogueEvent.ToLowerInvariant();
      }
      if (context != null) {
        context = context.ToLowerInvariant();
      }
      TrackSystemEvent("sys.os_dialogue", ConcatParameters(parameters, "dialogue_type", dialogueType, 
        "dialogue_event", dialogueEvent, "dialogue_context", context));
    }

    public void TrackEvent(AnalyticsEventType eventType, string name, AnalyticsEventPriority priority, params object[] parameters) {
      if (BuildType == AnalyticsBuildType.Production) {
        ValidateTrackingParameters(parameters);
      }

      if (name != null) {
        name = name.ToLowerInvariant();
      }
      
      var evt = new Event();
      evt.EventType = (int)eventType;
      evt.Name = name;
      evt.Parameters = new Dictionary<string, object>();
      for (int i = 0; i < parameters.Length - 1; i += 2) {
        evt.Parameters[((string)parameters[i]).ToLowerInvariant()] = parameters[i + 1];
      }
      evt.Priority = (int)priority;
      if (evt.Parameters.ContainsKey("time_override")) {
        var utcTime = DateTime.FromFileTimeUtc((long)evt.Parameters["time_override"]);
        evt.Time = (long)(utcTime - new DateTime(1970, 1, 1)).TotalMilliseconds;
      } else {
        evt.Time = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
      }

      lock (flushLock) {
        pendingBatch.Events.Add(evt);
      }

      if (IsVerbose) {
        Debug.Log("Tracking " + name + " batch has " + pendingBatch.Events.Count);
      }

      if (pendingBatch.Events.Count >= MaxEventsInBatch) {
        Flush();
      }
    }

    private void TrackSystemEvent(string name, params object[] parameters) {
      if (BuildType == AnalyticsBuildType.Production) {
        ValidateTrackingParameters(parameters);
      }
      TrackEvent(AnalyticsEventType.Game, name, AnalyticsEventPriority.High, parameters);
    }

    private string PersistPendingBatch(EventBatch batch) {
      var id = batchRepository.Persist(batch);
      if (IsVerbose) {        
        CymetecPlatform.Instance.BackgroundWork.Log("Persisted " + batch.Events.Count + " events with id " + id);
      }

      return id;
    }

    private void DeletePersistedBatch(string id) {      
      batchRepository.Delete(id);
      if (IsVerbose) {
        Debug.Log("Deleted buffer id [" + id + "]");
      }
    }

    private void FlushPersistedBatches() {
      isFlushing = true;
      CymetecPlatform.Instance.BackgroundWork.ScheduleBackgroundWork(() => {
        foreach (string storedId in batchRepository.PersistedBatches) {
          var id = storedId;
          if (IsVerbose) {
            CymetecPlatform.Instance.BackgroundWork.Log("Flushing existing batch id [" + id + "]");
          }

          var existingBatch = batchRepository.Get(id);
          if (existingBatch == null) {
            CymetecPlatform.Instance.BackgroundWork.LogWarning("Batch id [" + id + "] was corrupt - removing");
            batchRepository.Delete(id);
            continue;
          }

          CymetecPlatform.Instance.BackgroundWork.ExecuteInMainThread(() => StartCoroutine(PostEventBuffer(existingBatch, id)));
        }
      }, () => isFlushing = false);
    }
    
    public void Flush() {
      if (pendingBatch.Events.Count > 0 && deviceToken != null) {
        pendingBatch.DeviceToken = deviceToken;
        pendingBatch.Sequence = batchSequence++;
        pendingBatch.Session = analyticsSession;
        EventBatch batchToSend;
        lock(flushLock) {
          batchToSend = pendingBatch.Clone();
          pendingBatch.Events.Clear();
        }

        CymetecPlatform.Instance.BackgroundWork.ScheduleBackgroundWork(() => {
          batchToSend.RemoveDuplicates();
          if (IsVerbose) {
            var s = "Flushing " + batchToSend.Events.Count + " events...\n";
            foreach (var e in batchToSend.Events) {
              s += "\tName [" + e.Name + "] DupeIndex [" + e.DupeIndex + "]\n";
            }
            s += "\tDevice Token: " + deviceToken;
            CymetecPlatform.Instance.BackgroundWork.Log(s);
          }

          numEventsFlushed += batchToSend.Events.Count;

          var id = PersistPendingBatch(batchToSend);
          var payload = batchToSend.Serialize();
          CymetecPlatform.Instance.BackgroundWork.ExecuteInMainThread(() => StartCoroutine(PostEventBuffer(payload, id)));
        }, null);
      }
    }

    public int NumBatchesPosted {
      get { return numBatchesPosted; }
    }

    public int NumEventsFlushed {
      get { return numEventsFlushed; }
    }

    public int NumPendingEvents {
      get { return pendingBatch.Events.Count; }
    }

    private IEnumerator PostEventBuffer(byte[] payload, string bufferId) {
      isPosting = true;

      bool isValid = true;

      if (payload == null) {
        Debug.LogError("Attempt to post a null event batch - will be ignored");
        isValid = false;
      }

      if (payload != null && payload.Length > 100 * 1024) {
        Debug.LogWarning(string.Format("Attempt to post an event batch of size {0:n0}, which is too large to send - dropping", payload.Length));
        isValid = false;
      }

      if (!isValid) {
        if (bufferId != null) {
          DeletePersistedBatch(bufferId);
        }
        isPosting = false;
        yield break;
      }

      if (!ForceOffline && Application.internetReachability != NetworkReachability.NotReachable) {        
        var numTries = 0;
        var shouldRetry = true;

        while (shouldRetry) {
          if (++numTries == 5) {
            Debug.LogWarning("Failed multiple attempts to POST events - giving up");
            if (bufferId != null) {
              DeletePersistedBatch(bufferId);
            }
            isPosting = false;
            yield break; 
          }

          if (numTries > 1) {
            yield return new WaitForSeconds(postErrorWaitPeriod);
          }          

          if (IsVerbose) {
            Debug.Log("POSTing batch...");
          }

          var request = new WWW("https://" + ApiKey + baseEventsUri, payload, titanHeaders);
          yield return request;

          if (!string.IsNullOrEmpty(request.error)) {
            if (request.error.Contains("401 Unauthorized")) {
              shouldRetry = false;
              Debug.LogError("Got Unauthorized from server, will not retry POST");
            }
            else if (request.error.Contains("400 Bad Request")) {
              Debug.LogError("Got Bad Request from server, will not retry POST");
              shouldRetry = false;
            }
            else if (request.error.Contains("413")) {
              Debug.LogError("Got Entity Too Large from server. A batch was too large. Will not retry POST");
              shouldRetry = false;
            }
            else if (request.error.Contains("504")) {
              Debug.LogError("Got Gateway Timeout from server. Assuming batch is too large and will not retry POST");
              shouldRetry = false;
            }
            else {
              Debug.LogError("Unexpected error while POSTing analytics events: " + request.error);
            }
            if (!shouldRetry && bufferId != null) {
              DeletePersistedBatch(bufferId);
            }
          } else {
            if (IsVerbose) {
              var statusCode = GetResponseStatusCode(request);
              Debug.Log("POST complete with status " + statusCode);
            }

            if (bufferId != null) {
              DeletePersistedBatch(bufferId);
              if (IsVerbose) {
                Debug.Log("Deleted persistent batch " + bufferId);
              }
            }
            ++numBatchesPosted;
            shouldRetry = false;
          }
        }
      } else if (IsVerbose) {
        Debug.Log("Not POSTing events on schedule: ForceOffline = " + ForceOffline);
      }
      isPosting = false;
    }

    private List<float> fpsSamples;

    private int GetResponseStatusCode(WWW response) {
      if (response.responseHeaders == null || !response.responseHeaders.ContainsKey("NULL")) {
        if (string.IsNullOrEmpty(response.error)) {
          return 200;
        } else {
          Debug.LogWarning("WWW response has no status code with error [" + response.error + "]");
          return 500;
        }
      }
      var statusString = response.responseHeaders["NULL"].Split(new char[] { ' ' })[1];
      return Convert.ToInt32(statusString);
    }

    public static void Instantiate(GameObject host) {
#if UNITY_EDITOR
      var type = typeof(AnalyticsServiceEditor);
#elif UNITY_WEBPLAYER
      var type = typeof(AnalyticsServiceWebPlayer);
#elif UNITY_IOS
      var type = typeof(AnalyticsServiceiOS);
#elif UNITY_ANDROID
      var type = typeof(AnalyticsServiceAndroid);
#elif UNITY_STANDALONE_OSX
      var type = typeof(AnalyticsServiceMac);
#else
      var type = typeof(AnalyticsServiceWindows);
#endif
      host.AddComponent(type);
      instance = host.GetComponent<AnalyticsService>();
    }

    private IEnumerator HandleConnectivityChanges() {
      // Do an immediate comparison
      var previousReachability = Application.internetReachability;
      ReportNetworkState(previousReachability);

      while (true) {
        var currentReachability = Application.internetReachability;
        if (currentReachability != previousReachability) {
          if (previousReachability == NetworkReachability.NotReachable && 
            currentReachability != NetworkReachability.NotReachable &&
            deviceToken != null) {
            Flush();
          }
          ReportNetworkState(currentReachability);
          previousReachability = currentReachability;
        }
        yield return new WaitForSeconds(10);
      }
    }

    private void ReportNetworkState(NetworkReachability currentReachability) {
      var networkConnection = "none";
      if (currentReachability == NetworkReachability.ReachableViaCarrierDataNetwork) {
        networkConnection = "cell";
      } else if (currentReachability == NetworkReachability.ReachableViaLocalAreaNetwork) {
        networkConnection = "wifi";
      }
      SetDeviceProperty("sys.network_state", networkConnection);
    }

    internal static object[] ConcatParameters(object[] extras, params object[] additional) {
      if (extras == null) {
        return additional;
      } 

      var parameters = new object[extras.Length + additional.Length];
      extras.CopyTo(parameters, 0);
      additional.CopyTo(parameters, extras.Length);
      return parameters;
    }
  }
}

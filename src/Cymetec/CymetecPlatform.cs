namespace Cymetec
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// The maker's platform object: the game's entry to analytics. Its Track calls hand on to
    /// AnalyticsService.Instance; before that service has started they are dropped with a warning.
    /// It owns the background worker the analytics service uses.
    /// </summary>
    public class CymetecPlatform : MonoBehaviour
    {
        private const string levelPrefKey = "Cymetec.PlayerLevel";
        private float lastFteFlowTime;

        public static CymetecPlatform Instance { get; private set; }

        public BackgroundWork BackgroundWork { get; private set; }

        /// <summary>
        /// Null until the advertising id is known; "none" or "" when the device has none.
        /// </summary>
        public string GooglePlayAdId { get; set; }

        /// <summary>
        /// The player's level as last kept for the platform (PlayerPrefs, so an app open reports the
        /// last run's level; sent with app opens and to support).
        /// </summary>
        public string PersistedPlayerLevel
        {
            get { return PlayerPrefs.HasKey(levelPrefKey) ? PlayerPrefs.GetString(levelPrefKey) : null; }
            set { PlayerPrefs.SetString(levelPrefKey, value); }
        }

        /// <summary>
        /// Customer support (Helpshift), set by the start.
        /// </summary>
        public HelpManager HelpManager { get; set; }

        /// <summary>
        /// The help screen (FAQs, then contact), for the UI to open.
        /// </summary>
        public void ShowHelp()
        {
            HelpManager.ShowHelp();
        }

        /// <summary>
        /// Starts the background worker and the analytics service with the settings asset's key and modes.
        /// </summary>
        void Awake()
        {
            Instance = this;
            BackgroundWork = gameObject.AddComponent<BackgroundWork>();
            lastFteFlowTime = Time.realtimeSinceStartup;

            CymetecPlatformConfig config = CymetecPlatformConfig.LoadFromResources();
            AnalyticsService.ApiKey = config.AnalyticsApiKey;
            AnalyticsService.BuildType = config.ProductionMode ? AnalyticsBuildType.Production : AnalyticsBuildType.Development;
            AnalyticsService.ReportMetrics = config.AnalyticsReportMetrics;
            AnalyticsService.OnDeviceTokenReceived += token => FC.Debug.Log("CymetecPlatform: device token " + token);
            AnalyticsService.Instantiate(gameObject);
            AnalyticsService.Instance.IsVerbose = config.AnalyticsVerbose;
        }

        public void TrackAppOpen()
        {
            if (Started("TrackAppOpen")) AnalyticsService.Instance.TrackAppOpen(PersistedPlayerLevel);
        }

        public void StartupComplete()
        {
            SPBenchmarker.Instance.MarkMilestone("CymetecPlatform.StartupComplete");
        }

        public void TrackAd(AdEvent adEvent, bool isBackfill, string adFailureReason, string adNetwork, AdType adType)
        {
            if (Started("TrackAd")) AnalyticsService.Instance.TrackAd(adEvent, isBackfill, adFailureReason, adNetwork, adType);
        }

        /// <summary>
        /// A first-time-experience step, with the whole seconds since the previous step (or since
        /// the platform started).
        /// </summary>
        public void TrackFteFlow(int step)
        {
            int duration = Mathf.FloorToInt(Time.realtimeSinceStartup - lastFteFlowTime);
            lastFteFlowTime = Time.realtimeSinceStartup;
            if (Started("TrackFteFlow")) AnalyticsService.Instance.TrackFirstTimeExperienceFlow(step, false, false, duration);
        }

        /// <summary>
        /// levelType names the kind of level (e.g. "xp_level"); it goes as the parameter level_type.
        /// </summary>
        public void TrackLevelUp(string previousLevel, string levelType, string level)
        {
            if (Started("TrackLevelUp")) AnalyticsService.Instance.TrackLevelUp(previousLevel, level, "level_type", levelType);
        }

        /// <summary>
        /// A game event named eventName with each entry of data as a parameter.
        /// </summary>
        public void TrackCustomEvent(string eventName, Dictionary<string, object> data)
        {
            if (!Started("TrackCustomEvent"))
            {
                return;
            }
            object[] parameters = new object[data.Count * 2];
            int i = 0;
            foreach (KeyValuePair<string, object> entry in data)
            {
                parameters[i++] = entry.Key;
                parameters[i++] = entry.Value;
            }
            AnalyticsService.Instance.TrackEvent(AnalyticsEventType.Game, eventName, AnalyticsEventPriority.Medium, parameters);
        }

        public void TrackPayment(bool success, string error, int amountLocal, int amountUs,
            string localCurrencyName, string special, string specialId, string storeSku,
            string gameSku, string paymentId, string context)
        {
            if (Started("TrackPayment")) AnalyticsService.Instance.TrackPayment(success, error, amountLocal, amountUs,
                localCurrencyName, special, specialId, storeSku, gameSku, paymentId, context);
        }

        public void TrackGameTransaction(string transactionType, string context, string ledgerId, string memo,
            string[] itemIds, string[] itemCategoryIds, int[] itemBalances, int[] itemBalanceChanges)
        {
            if (Started("TrackGameTransaction")) AnalyticsService.Instance.TrackGameTransaction(transactionType, context,
                ledgerId, memo, itemIds, itemCategoryIds, itemBalances, itemBalanceChanges);
        }

        private static bool Started(string call)
        {
            if (AnalyticsService.Instance == null)
            {
                FC.Debug.LogWarning("CymetecPlatform." + call + ": analytics has not started - dropped");
            }
            return AnalyticsService.Instance != null;
        }
    }
}

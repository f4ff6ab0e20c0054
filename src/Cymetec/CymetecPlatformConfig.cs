namespace Cymetec
{
    using UnityEngine;

    /// <summary>
    /// The platform's settings asset (Resources/CymetecPlatformConfig): build mode and the keys of
    /// the support and push services.
    /// </summary>
    public class CymetecPlatformConfig : ScriptableObject
    {
        private const string resourceName = "CymetecPlatformConfig";

        public bool ProductionMode;
        public string HelpshiftApiKey;
        public string HelpshiftDomain;
        public string HelpshiftAppId;
        /// <summary>
        /// Used instead of HelpshiftAppId when set.
        /// </summary>
        public string HelpshiftAndroidAppId;
        public string LeanplumGcmSenderId;
        /// <summary>
        /// The analytics collector's API key (also the first part of its host names).
        /// </summary>
        public string AnalyticsApiKey;
        public bool AnalyticsVerbose;
        public bool AnalyticsReportMetrics;

        /// <summary>
        /// Without the asset, a config with every setting empty (not production) is returned.
        /// </summary>
        public static CymetecPlatformConfig LoadFromResources()
        {
            CymetecPlatformConfig config = Resources.Load<CymetecPlatformConfig>(resourceName);
            if (config == null)
            {
                FC.Debug.LogWarning("CymetecPlatformConfig: no " + resourceName + " in Resources - using empty settings");
                config = ScriptableObject.CreateInstance<CymetecPlatformConfig>();
            }
            return config;
        }
    }
}

using System;
using System.Collections.Generic;
using Helpshift;
using UnityEngine;
using Helpshift.Campaigns;

namespace Cymetec
{
    public class HelpManager
    {
        // Raw string constants for the spend bucket tags.
        private readonly static string C0 = "c0";
        private readonly static string C1 = "c1";
        private readonly static string C2 = "c2";
        private readonly static string C3 = "c3";
        private readonly static string C4 = "c4";
        private readonly static string C5 = "c5";
        private readonly static string C6 = "c6";

        // In cents, as the lifetime spend is stored: $2,000, $500, $200, $50, $5.
        const int SPEND_BUCKET_5_THRESHOLD = 200000;
        const int SPEND_BUCKET_4_THRESHOLD = 50000;
        const int SPEND_BUCKET_3_THRESHOLD = 20000;
        const int SPEND_BUCKET_2_THRESHOLD = 5000;
        const int SPEND_BUCKET_1_THRESHOLD = 500;
        const int SPEND_BUCKET_0_THRESHOLD = 0;

        private bool isInitialized;

        private CymetecPlatformConfig sdkConfig;
        private CymetecPlatform host;

        private string email;
        private string name;
        private Dictionary<string, object> pendingHelpData;

        private HashSet<string> extraHelpTags = new HashSet<string>();
        private Dictionary<string, string> extraHelpMetadata = new Dictionary<string, string>();
        private Dictionary<string, object> helpshiftMetadata = new Dictionary<string, object>();

        public HelpManager(CymetecPlatform host, CymetecPlatformConfig sdkConfig)
        {
            this.host = host;
            this.sdkConfig = sdkConfig;
        }

        public void Initialize()
        {
            SPLogger.Log("HelpManager init" + Time.frameCount);
            if(!isInitialized)
            {
                String appId = String.IsNullOrEmpty(sdkConfig.HelpshiftAndroidAppId) ? sdkConfig.HelpshiftAppId : sdkConfig.HelpshiftAndroidAppId;
                HelpshiftSdk.getInstance().install(
                    sdkConfig.HelpshiftApiKey, sdkConfig.HelpshiftDomain, appId, new Dictionary<string, object>
                {
                    {"unityGameObject", host.gameObject.name},
                    {"enableDialogUIForTablets", "yes"},
                    {"enableInAppNotification", "yes"},
                    {"disableErrorLogging", "yes"},
                    {"notificationIcon", "notifications_icon"},
                    {"notificationSound", "cymetec_notification"}
                }
                    );
                if(AnalyticsService.Instance.DeviceToken != null) {
                    HelpshiftSdk.getInstance().setUserIdentifier(AnalyticsService.Instance.DeviceToken);
                }
                HelpshiftSdk.getInstance().registerSessionDelegates();
                HelpshiftSdk.getInstance().registerForPush(sdkConfig.LeanplumGcmSenderId);
                isInitialized = true;
            }
            if(name != null || email != null)
            {
                HelpshiftSdk.getInstance().setNameAndEmail(name, email);
            }
        }

        public Dictionary<string, object> PendingHelpData
        {
            set
            {
                if (value.ContainsKey("AppState") && value["AppState"].ToString() == "Inactive")
                {
                    this.ShowHelp();
                }
                else if (value.ContainsKey("SPLaunchedFromNotification"))
                {
                    this.pendingHelpData = value;
                }
            }
        }

        public void InvokeHelpFromNotification()
        {
            if(this.pendingHelpData != null)
            {
                SPLogger.Log("HelpManager.InvokeHelpFromNotification - Handling pending help item");
                this.pendingHelpData = null;
                this.ShowHelp();
            }
        }

        public void SetDeviceToken(string token)
        {
            if (isInitialized)
            {
                HelpshiftSdk.getInstance().setUserIdentifier(token);
            }
        }

        public void SetUserInfo(string name, string email)
        {
            this.email = email;
            this.name = name;
        }

        public void UpdateHelpNotificationCount()
        {
            HelpshiftSdk.getInstance().getNotificationCount(true);
        }

        public void ShowHelp()
        {
            this.UpdateHelpshiftMetadata();
            HelpshiftSdk.getInstance().showFAQs(new Dictionary<string, object>
                {
                    {"enableContactUs", "after_viewing_faqs"},
                    {"gotoConversationAfterContactUs", "yes"},
                                        {"showConversationResolutionQuestion", "yes"}
                }
            );
        }

        public void ShowFAQ(string faqId)
        {
            this.UpdateHelpshiftMetadata();
            HelpshiftSdk.getInstance().showSingleFAQ(faqId, new Dictionary<string, object>
                {
                    {"gotoConversationAfterContactUs", "yes"},
                                        {"showConversationResolutionQuestion", "yes"}
                }
            );
        }

        public void ShowFAQSection(string sectionFaqId)
        {
            this.UpdateHelpshiftMetadata();
            HelpshiftSdk.getInstance().showFAQSection(sectionFaqId);
        }

        public void UpdateHelpshiftMetadata()
        {
            List<string> helpTags = new List<string>();
            helpTags.Add(NativeInfo.GetPackageName(false).ToLowerInvariant());
            int lifetimeSpendSum = 0;
            foreach (string tag in this.extraHelpTags)
            {
                if(tag != null)
                {
                    helpTags.Add(tag.ToLowerInvariant());
                }
            }

            this.helpshiftMetadata = new Dictionary<string, object>();
            string level = this.host.PersistedPlayerLevel;
            if (!String.IsNullOrEmpty(level))
            {
                this.helpshiftMetadata.Add("level", level);
                HelpshiftCampaigns.getInstance().AddProperty("level", level);
            }
            if (PlayerPrefs.HasKey("CymetecProfile.P")) {
                lifetimeSpendSum = PlayerPrefs.GetInt("CymetecProfile.P");
                float lifetimeSpend = lifetimeSpendSum/100.0f;
                string lifetimeSpendString = String.Format(System.Globalization.CultureInfo.GetCultureInfo("en-US"), "{0:C}", lifetimeSpend);
                this.helpshiftMetadata.Add("lifetime_spend", lifetimeSpendString);
                HelpshiftCampaigns.getInstance().AddProperty("lifetime_spend", lifetimeSpendString);

                helpTags.Add("payer");
                HelpshiftCampaigns.getInstance().AddProperty("payer", true);
            } else {
                helpTags.Add("nonpayer");
                HelpshiftCampaigns.getInstance().AddProperty("payer", false);
                this.helpshiftMetadata.Add("lifetime_spend", "$0.00");
            }
            if(AnalyticsService.Instance.DeviceToken != null) {
                this.helpshiftMetadata.Add("device_token", AnalyticsService.Instance.DeviceToken);
            }
            this.helpshiftMetadata.Add("device_model", NativeInfo.GetDeviceModel(true));
            this.helpshiftMetadata.Add("app_version", NativeInfo.GetAppVersion(true));
            this.helpshiftMetadata.Add("app_build_number", NativeInfo.GetAppBuildNumber(true));
            helpTags.Add(NativeInfo.GetAppVersion(true));
            helpTags.Add(NativeInfo.GetAppBuildNumber(true));

            foreach (KeyValuePair<string, string> kvp in this.extraHelpMetadata)
            {
                this.helpshiftMetadata[kvp.Key] = kvp.Value;
            }

            #if UNITY_IOS
            helpTags.Add("ios");
            #endif

            #if UNITY_ANDROID
            helpTags.Add("android");
            HelpshiftCampaigns.getInstance().AddProperty("platform", "android");
            #endif

            #if UNITY_WINPHONE
            helpTags.Add("windows_phone");
            HelpshiftCampaigns.getInstance().AddProperty("platform", "windows_phone");
            #endif

            if( lifetimeSpendSum >= SPEND_BUCKET_5_THRESHOLD ) {
                helpTags.Add(C6);
                HelpshiftCampaigns.getInstance().AddProperty("spend_bucket", "C6");
            } else if( lifetimeSpendSum >= SPEND_BUCKET_4_THRESHOLD
                       && lifetimeSpendSum < SPEND_BUCKET_5_THRESHOLD ) {
                helpTags.Add(C5);
                HelpshiftCampaigns.getInstance().AddProperty("spend_bucket", "C5");
            } else if( lifetimeSpendSum >= SPEND_BUCKET_3_THRESHOLD
                       && lifetimeSpendSum < SPEND_BUCKET_4_THRESHOLD ) {
                helpTags.Add(C4);
                HelpshiftCampaigns.getInstance().AddProperty("spend_bucket", "C4");
            } else if( lifetimeSpendSum >= SPEND_BUCKET_2_THRESHOLD
                       && lifetimeSpendSum < SPEND_BUCKET_3_THRESHOLD ) {
                helpTags.Add(C3);
                HelpshiftCampaigns.getInstance().AddProperty("spend_bucket", "C3");
            } else if( lifetimeSpendSum >= SPEND_BUCKET_1_THRESHOLD
                       && lifetimeSpendSum < SPEND_BUCKET_2_THRESHOLD ) {
                helpTags.Add(C2);
                HelpshiftCampaigns.getInstance().AddProperty("spend_bucket", "C2");
            } else if( lifetimeSpendSum > SPEND_BUCKET_0_THRESHOLD
                       && lifetimeSpendSum < SPEND_BUCKET_1_THRESHOLD ) {
                helpTags.Add(C1);
                HelpshiftCampaigns.getInstance().AddProperty("spend_bucket", "C1");
            } else if( lifetimeSpendSum == SPEND_BUCKET_0_THRESHOLD ) {
                helpTags.Add(C0);
                HelpshiftCampaigns.getInstance().AddProperty("spend_bucket", "C0");
            }

            this.helpshiftMetadata.Add("hs-tags", helpTags.ToArray());
            HelpshiftSdk.getInstance().updateMetaData(this.helpshiftMetadata);
        }

        public void AddCustomHelpTag(string tag)
        {
            if (!this.extraHelpTags.Contains(tag))
            {
                this.extraHelpTags.Add(tag);
            }
        }

        public void RemoveCustomHelpTag(string tag)
        {
            this.extraHelpTags.Remove(tag);
        }

        public void AddCustomHelpMetadata(string key, string val)
        {
            this.extraHelpMetadata[key] = val;
        }

        public void RemoveCustomHelpMetadata(string key)
        {
            this.extraHelpMetadata.Remove(key);
        }

    }
}

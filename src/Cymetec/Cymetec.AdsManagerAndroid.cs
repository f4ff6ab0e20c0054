/*
 * Forwards ad requests to a static Java class through AndroidJavaClass. Init has to run first: it
 * creates the Java class and calls its init. Until then, the load, show and SetUserId calls are
 * silently skipped. In the other direction, TrackAd turns a five-field comma-separated message
 * from the SDK into an event, a watched flag, a value, a network name and an ad type. It then
 * passes these to CymetecPlatform.Instance.TrackAd.
 */
namespace Cymetec
{
    using System;
    using System.Collections.Generic;
    using FC;
    using UnityEngine;

    public class AdsManagerAndroid : IAdsManager
    {
        /// <summary>
        /// Null until Init runs; every Java call goes through static methods on this class.
        /// </summary>
        private AndroidJavaClass adsJavaClass;
        /// <summary>
        /// Set once, after the Java init call; while it is false, load, show and SetUserId requests
        /// are dropped without a log entry.
        /// </summary>
        private bool isAdsSdkLoaded = false;

        /// <summary>
        /// The host object is not used.
        /// </summary>
        public AdsManagerAndroid(GameObject host)
        {
        }

        public void TrackAdController(string msg)
        {

        }

        /// <summary>
        /// Does its work only once: later calls see the flag and return, so AdsManager can safely
        /// call Init before every request.
        /// </summary>
        public void Init()
        {
            if (!isAdsSdkLoaded)
            {
                CymetecPlatformConfig config = CymetecPlatformConfig.LoadFromResources();
                adsJavaClass = new AndroidJavaClass("com.cymetec.unity.ads.UnityAdsManager");
                // The Java init receives the inverse of ProductionMode, e.g. ProductionMode false
                // passes true.
                adsJavaClass.CallStatic("init", !config.ProductionMode);
                
                isAdsSdkLoaded = true;
            }
        }

        public bool IsIncentivizedAvailable
        {
            // Calls Java without checking isAdsSdkLoaded, so adsJavaClass must already have been
            // created by Init.
            get{ return adsJavaClass.CallStatic<bool>("isIncentivizedAvailable"); }
        }

        public void LoadInterstitial()
        {
            if (isAdsSdkLoaded)
            {
                adsJavaClass.CallStatic("loadInterstitial");
            }
        }

        public void ShowInterstitial()
        {
            if (isAdsSdkLoaded)
            {
                adsJavaClass.CallStatic("showInterstitial");
            }
        }

        public void LoadIncentivized()
        {
            if (isAdsSdkLoaded)
            {
                adsJavaClass.CallStatic("loadIncentivized");
            }
        }

        public void ShowIncentivized()
        {
            if (isAdsSdkLoaded)
            {
                adsJavaClass.CallStatic("showIncentivized");
            }
        }

        public void LoadOfferWall()
        {
            if (isAdsSdkLoaded)
            {
                adsJavaClass.CallStatic("loadOfferWall");
            }
        }

        public void ShowOfferWall()
        {
            if (isAdsSdkLoaded)
            {
                adsJavaClass.CallStatic("showOfferWall");
            }
        }

        public void SetUserId(string userId)
        {
            if (isAdsSdkLoaded)
            {
                adsJavaClass.CallStatic("putAdsUserId", userId);
            }
        }

        public void TrackAd(string msg)
        {
            if (String.IsNullOrEmpty(msg))
            {
                FC.Debug.LogWarning("Empty input for tracking from Android Ads SDK.");
                return;
            }

            // Empty fields are removed before the count is checked. So "A,,B,C,D" yields four
            // parts and is rejected, and a value that itself holds a comma yields six.
            string[] parts = msg.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            if(parts.Length != 5)
            {
                FC.Debug.LogWarning("Malformed input for tracking from Android Ads SDK. Received [" + msg + "]");
                return;
            }

            // For "AD_DISPLAYED,True,0.5,NetX,INTERSTITIAL" this yields AD_DISPLAYED, true, "0.5",
            // "netx" and INTERSTITIAL; the value is passed on as a string, unparsed.
            AdEvent adEvent = ToAdEvent(parts[0]);
            bool isWatched = string.Equals(parts[1], "true", StringComparison.OrdinalIgnoreCase);
            string value = parts[2];
            string networkTypeLowerCase = parts[3].ToLower();
            AdType adType = ToAdType(parts[4]);

            CymetecPlatform.Instance.TrackAd(
				adEvent, 
				isWatched, 
				value, 
				networkTypeLowerCase, 
				adType
			);
        }

        private AdEvent ToAdEvent(String val)
        {
            // Matching is exact and case-sensitive; any unrecognised name, such as "ad_displayed",
            // falls back to AD_CLICKED.
            AdEvent adEvent = AdEvent.AD_CLICKED;

            if (val == "AD_NETWORK_CONFIGURED")
            {
                adEvent = AdEvent.AD_NETWORK_CONFIGURED;
            }
            else if (val == "AD_NETWORK_CONFIGURE_FAILED")
            {
                adEvent = AdEvent.AD_NETWORK_CONFIGURE_FAILED;
            }
            else if (val == "AD_LOAD_REQUESTED")
            {
                adEvent = AdEvent.AD_LOAD_REQUESTED;
            }
            else if (val == "AD_LOAD_SUCCEEDED")
            {
                adEvent = AdEvent.AD_LOAD_SUCCEEDED;
            }
            else if (val == "AD_LOAD_FAILED")
            {
                adEvent = AdEvent.AD_LOAD_FAILED;
            }
            else if (val == "AD_DISPLAY_REQUESTED")
            {
                adEvent = AdEvent.AD_DISPLAY_REQUESTED;
            }
            else if (val == "AD_DISPLAY_FAILED")
            {
                adEvent = AdEvent.AD_DISPLAY_FAILED;
            }
            else if (val == "AD_DISPLAYED")
            {
                adEvent = AdEvent.AD_DISPLAYED;
            }
            else if(val == "AD_CLICKED")
            {
                adEvent = AdEvent.AD_CLICKED;
            }
            else if (val == "AD_DISMISSED")
            {
                adEvent = AdEvent.AD_DISMISSED;
            }
            else if (val == "AD_IMPRESSION")
            {
                adEvent = AdEvent.AD_IMPRESSION;
            }

            return adEvent;
        }

        private AdType ToAdType(String val)
        {
            // Unrecognised names, lowercase ones included, map to NONE.
            AdType adType = AdType.NONE;

            if (val == "BANNER")
            {
                adType = AdType.BANNER;
            }
            else if(val == "INTERSTITIAL")
            {
                adType = AdType.INTERSTITIAL;
            }
            else if (val == "INCENTIVIZED")
            {
                adType = AdType.INCENTIVIZED;
            }
            else if (val == "OFFERWALL")
            {
                adType = AdType.OFFERWALL;
            }

            return adType;
        }

        public void SetInterstitialKeywords(Dictionary<string, string> keywords)
        {
            // Each pair goes out as its own putAdsKeyword call with no isAdsSdkLoaded check, so
            // Init must have created adsJavaClass first.
            foreach (var entry in keywords)
            {
                adsJavaClass.CallStatic("putAdsKeyword", entry.Key, entry.Value);
            }
        }
    }
}

/*
 * AdsManager falls back to this class on platforms other than Android and iOS. Each request is
 * written to the log and otherwise ignored. No ad callbacks are raised from here, and incentivized
 * ads always report as unavailable.
 */
namespace Cymetec
{
    using System.Collections.Generic;
    using FC;

    public class AdsManagerStub : IAdsManager
    {
        public AdsManagerStub()
        {
        }

        public void Init()
        {
            Debug.Log("Ads: Ignoring Ads Init on unsupported platform");
        }

        public void LoadInterstitial()
        {
            Debug.Log("Ads: Ignoring LoadInterstitial on unsupported platform");
        }

        public void ShowInterstitial()
        {
            Debug.Log("Ads: Ignoring ShowInterstitial on unsupported platform");
        }

        public void LoadIncentivized()
        {
            Debug.Log("Ads: Ignoring LoadIncentivized on unsupported platform");
        }

        public void ShowIncentivized()
        {
            Debug.Log("Ads: Ignoring ShowIncentivized on unsupported platform");
        }

        public void LoadOfferWall()
        {
            Debug.Log("Ads: Ignoring LoadOfferWall on unsupported platform");
        }

        public void ShowOfferWall()
        {
            Debug.Log("Ads: Ignoring ShowOfferWall on unsupported platform");
        }

        public void SetUserId(string userId)
        {
            Debug.Log("Ads: Ignoring SetUserId on unsupported platform");
        }

        /// <summary>
        /// Tracking messages are dropped without any log entry, as is the controller message below.
        /// </summary>
        public void TrackAd(string msg)
        {
        }

        public void TrackAdController(string msg)
        {

        }

        public void SetInterstitialKeywords(Dictionary<string, string> keywords)
        {
            // Dictionary's ToString prints the type name rather than the pairs, and a null
            // keywords throws here.
            Debug.Log("Ads: Ignoring SetInterstitialKeywords on unsupported platform (" + keywords.ToString() + ")");
        }

        public bool IsIncentivizedAvailable
        {
            // Always false, so an availability check never passes on this platform.
            get{ return false; }
        }
    }
}

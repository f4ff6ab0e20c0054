/*
 * AdsManager selects this placeholder in iPhone builds. Every member has an empty body, so
 * requests do nothing, nothing is logged and no callbacks follow. Incentivized ads always report
 * as unavailable.
 */
namespace Cymetec
{
    using System.Collections.Generic;
    using FC;
    using UnityEngine;

    public class AdsManageriOS : IAdsManager
    {
        /// <summary>
        /// The host object is ignored.
        /// </summary>
        public AdsManageriOS(GameObject host)
        {
        }

        public void Init()
        {
        }

        public void LoadInterstitial()
        {
        }

        public void ShowInterstitial()
        {
        }

        public void LoadIncentivized()
        {
        }

        public void ShowIncentivized()
        {
        }

        public void LoadOfferWall()
        {
        }

        public void ShowOfferWall()
        {
        }

        public void SetUserId(string userId)
        {
        }

        public void SetInterstitialKeywords(Dictionary<string, string> keywords)
        {
        }


        public void TrackAd(string msg)
        {
        }

        public void TrackAdController(string msg)
        {

        }

        public bool IsIncentivizedAvailable
        {
            // Fixed false, whatever Init or load calls came before.
            get{ return false; }
        }
    }
}

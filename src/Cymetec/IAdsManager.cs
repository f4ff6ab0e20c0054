namespace Cymetec
{
    using System.Collections.Generic;

    /// <summary>
    /// The calls every ads back end answers (AdsManager and its Android, iOS and stub back ends).
    /// </summary>
    public interface IAdsManager
    {
        void Init();
        void SetUserId(string userId);
        void LoadInterstitial();
        void ShowInterstitial();
        void LoadIncentivized();
        void ShowIncentivized();
        void LoadOfferWall();
        void ShowOfferWall();
        void TrackAd(string msg);
        void TrackAdController(string msg);
        void SetInterstitialKeywords(Dictionary<string, string> keywords);
        bool IsIncentivizedAvailable { get; }
    }
}

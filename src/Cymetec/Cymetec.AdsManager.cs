namespace Cymetec
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using FC;

    public class AdsManager : MonoBehaviour, IAdsManager
    {
        public event Action OnInterstitialLoaded;
        public event Action<string> OnInterstitialLoadFailed;
        public event Action OnInterstitialShown;
        public event Action<string> OnInterstitialShowFailed;
        public event Action OnInterstitialFinished;
        public event Action OnIncentivizedLoaded;
        public event Action<string> OnIncentivizedLoadFailed;
        public event Action OnIncentivizedShown;
        public event Action OnIncentivizedFinished;
        public event Action<string> OnIncentivizedShowFailed;
        public event Action<string, int> OnIncentivizedReward;
        public event Action OnRemoveAdsTapped;
        public event Action OnOfferWallShown;
        public event Action OnOfferWallFinished;
        public event Action<string> OnOfferWallShowFailed;
        public event Action OnOfferWallLoaded;
        public event Action<string> OnOfferWallLoadFailed;
        public event Action OnOfferWallInitSuccess;
        public event Action OnOfferWallInitFailure;

        private const string adsUserIdPrefsKey = "Cymetec.AdsUserId";

        private IAdsManager adsManager;

        private bool isInterstitialShowing = false;
        private bool isOfferWallShowing = false;
        private bool isIncentivizedShowing = false;

        public void Init()
        {
            if (adsManager == null)
            {
                #if UNITY_ANDROID
                    adsManager = new AdsManagerAndroid(gameObject);
                #elif UNITY_IPHONE
                    adsManager = new AdsManageriOS(gameObject);
                #else
                    adsManager = new AdsManagerStub();
                #endif

                adsManager.Init();

                // Set Ads User Id if available on ram-cached PlayerPrefs.
                if (PlayerPrefs.HasKey(adsUserIdPrefsKey))
                {
                    SetUserId(PlayerPrefs.GetString(adsUserIdPrefsKey));
                }
            }
        }

        public void ClearListeners()
        {
            OnInterstitialLoaded = null;
            OnInterstitialLoadFailed = null;
            OnInterstitialShown = null;
            OnInterstitialShowFailed = null;
            OnInterstitialFinished = null;

            OnIncentivizedLoaded = null;
            OnIncentivizedLoadFailed = null;
            OnIncentivizedShown = null;
            OnIncentivizedFinished = null;
            OnIncentivizedShowFailed = null;
            OnIncentivizedReward = null;

            OnOfferWallLoaded = null;
            OnOfferWallLoadFailed = null;
            OnOfferWallShown = null;
            OnOfferWallShowFailed = null;
            OnOfferWallFinished = null;
            OnOfferWallInitSuccess = null;
            OnOfferWallInitFailure = null;
        }

        public void SetUserId(string userId)
        {
            Init();
            PlayerPrefs.SetString(adsUserIdPrefsKey, userId);
            adsManager.SetUserId (userId);
        }

        public bool IsInterstitialShowing
        {
            get { return isInterstitialShowing; }
        }

        public bool IsIncentivizedShowing
        {
            get { return isIncentivizedShowing; }
        }

        public bool IsOfferWallShowing
        {
            get { return isOfferWallShowing; }
        }

        public void LoadInterstitial()
        {
            Init();
            adsManager.LoadInterstitial();
        }

        public void ShowInterstitial()
        {
            Init();
            adsManager.ShowInterstitial();
        }

        public void LoadIncentivized()
        {
            Init();
            adsManager.LoadIncentivized();
        }

        public void ShowIncentivized()
        {
            Init();
            adsManager.ShowIncentivized();
        }

        public void LoadOfferWall()
        {
            Init();
            adsManager.LoadOfferWall();
        }

        public void ShowOfferWall()
        {
            Init();
            adsManager.ShowOfferWall();
        }

        // Callback handlers
        public void HandleInterstitialWillShow(string msg)
        {
            isInterstitialShowing = true;
        }

        public void HandleInterstitialShown(string msg)
        {
            isInterstitialShowing = true;
            if (OnInterstitialShown != null)
            {
                OnInterstitialShown();
            }
        }
        
        public void HandleRemoveAdsTapped(string msg)
        {
            if (OnRemoveAdsTapped != null)
            {
                OnRemoveAdsTapped();
            }
        }

        public void HandleIncentivizedReward(string msg)
        {
            if (OnIncentivizedReward != null && msg == "1")
            {
                OnIncentivizedReward("default", 1);
            }
        }

        public void HandleInterstitialReady(string msg)
        {
            if (OnInterstitialLoaded != null)
            {
                OnInterstitialLoaded();
            }
        }

        public void HandleInterstitialLoadFailed(string msg)
        {
            if (OnInterstitialLoadFailed != null)
            {
                OnInterstitialLoadFailed(msg);
            }
        }

        public void HandleInterstitialFinished(string msg)
        {
            isInterstitialShowing = false;
            if (OnInterstitialFinished != null)
            {
                OnInterstitialFinished();
            }
        }

        public void HandleInterstitialShowFailed(string msg)
        {
            if (OnInterstitialShowFailed != null)
            {
                OnInterstitialShowFailed(msg);
            }
        }

        public void HandleIncentivizedReady(string msg)
        {
            if (OnIncentivizedLoaded != null)
            {
                OnIncentivizedLoaded();
            }
        }

        public void HandleIncentivizedLoadFailed(string msg)
        {
            if (OnIncentivizedLoadFailed != null)
            {
                OnIncentivizedLoadFailed(msg);
            }
        }

        public void HandleIncentivizedShown(string msg)
        {
            isIncentivizedShowing = true;
            if (OnIncentivizedShown != null)
            {
                OnIncentivizedShown();
            }
        }

        public void HandleIncentivizedFinished(string msg)
        {
            isIncentivizedShowing = false;
            if (OnIncentivizedFinished != null)
            {
                OnIncentivizedFinished();
            }
        }

        public void HandleIncentivizedShowFailed(string msg)
        {
            if (OnIncentivizedShowFailed != null)
            {
                OnIncentivizedShowFailed(msg);
            }
        }

        public void HandleOfferWallInitSuccess(string msg)
        {
            if (OnOfferWallInitSuccess != null)
            {
                OnOfferWallInitSuccess();
            }
        }

        public void HandleOfferWallInitFailure(string msg)
        {
            if (OnOfferWallInitFailure != null)
            {
                OnOfferWallInitFailure();
            }
        }

        public void HandleOfferWallReady(string msg)
        {
            if (OnOfferWallLoaded != null)
            {
                OnOfferWallLoaded();
            }
        }

        public void HandleOfferWallLoadFailed(string msg)
        {
            if (OnOfferWallLoadFailed != null)
            {
                OnOfferWallLoadFailed(msg);
            }
        }

        public void HandleOfferWallShown(string msg)
        {
            isOfferWallShowing = true;
            if (OnOfferWallShown != null)
            {
                OnOfferWallShown();
            }
        }

        public void HandleOfferWallShowFailed(string msg)
        {
            if (OnOfferWallShowFailed != null)
            {
                OnOfferWallShowFailed(msg);
            }
        }

        public void HandleOfferWallFinished(string msg)
        {
            isOfferWallShowing = false;
            if (OnOfferWallFinished != null)
            {
                OnOfferWallFinished();
            }
        }

        public void TrackAd(string msg)
        {
            Init();
            adsManager.TrackAd (msg);
        }

        public void TrackAdController(string msg)
        {
            Init();
            adsManager.TrackAdController (msg);
        }

        public void SetInterstitialKeywords(Dictionary<string, string> keywords)
        {
            Init();
            adsManager.SetInterstitialKeywords(keywords);
        }

        public bool IsIncentivizedAvailable
        {
            get{ Init(); return adsManager.IsIncentivizedAvailable; }
        }
    }
}

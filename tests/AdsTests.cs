/*
 * Drives the game's ads manager, its Android back end and the support SDK's metadata through a
 * fresh engine and a started game, checking the results through what the doubles record: listener
 * events, kept prefs, log lines, recorded Java calls and events at the local server's collector.
 * Native ad callbacks arrive as messages sent to the AdsManager object by name, as the plug-in
 * would send them.
 */
using System;
using System.Collections.Generic;
using Cymetec;
using Helpshift;
using Helpshift.Campaigns;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class AdsTests
{

    [Fact]
    public void NativeCallbacksSetTheShowingStateAndPayTheRewardAndTheUserIdOutlivesTheRun()
    {
        // Fresh hands back this run's data folder; it is kept so the second start can reuse it.
        string dir = Engine.Fresh();
        Engine.StartGame();
        AdsManager ads = GameObject.Find("AdsManager").GetComponent<AdsManager>();
        var rewards = new List<string>();
        ads.OnIncentivizedReward += (currency, amount) => rewards.Add(currency + " " + amount);

        // as the native plug-in sends them (UnitySendMessage)
        EngineHost.SendMessage("AdsManager", "HandleIncentivizedShown", "");
        Assert.True(ads.IsIncentivizedShowing);
        // Two reward messages are sent but only the one with "1" shows up as a reward, paid as
        // "default 1".
        EngineHost.SendMessage("AdsManager", "HandleIncentivizedReward", "0");
        EngineHost.SendMessage("AdsManager", "HandleIncentivizedReward", "1");
        EngineHost.SendMessage("AdsManager", "HandleIncentivizedFinished", "");
        Assert.False(ads.IsIncentivizedShowing);
        Assert.Equal(new[] { "default 1" }, rewards);
        EngineHost.SendMessage("AdsManager", "HandleInterstitialShown", "");
        Assert.True(ads.IsInterstitialShowing);
        EngineHost.SendMessage("AdsManager", "HandleInterstitialFinished", "");
        Assert.False(ads.IsInterstitialShowing);

        // the id is kept and handed to the back end again at the next start
        ads.SetUserId("player-42");
        Engine.Fresh();
        // Pointing persistentDataPath back at the first run's folder is what lets the second start
        // read the id set in the first run.
        Application.persistentDataPath = dir;
        using var log = new LogLines(LogType.Log);
        Engine.StartGame();
        Assert.Equal("player-42", PlayerPrefs.GetString("Cymetec.AdsUserId"));
        // On this platform the id still reaches the back end, which logs that it ignores it.
        Assert.Contains("Ads: Ignoring SetUserId on unsupported platform", log.Lines);
    }

    [Fact]
    public void HelpMetadataCarriesTheSavesLevelAndSpendAndEachThresholdStartsItsBucket()
    {
        Engine.Fresh();
        Engine.StartGame();
        // Help is only asked for once the server time has arrived.
        Engine.Until(() => ServerTimeManager.instance._hasServerTime);
        CymetecPlatform platform = CymetecPlatform.Instance;
        HelpshiftSdk helpshift = HelpshiftSdk.getInstance();

        platform.ShowHelp();
        Assert.Equal(("1", "$0.00"), ((string)helpshift.MetaData["level"], (string)helpshift.MetaData["lifetime_spend"]));
        Assert.Equal(new[] { "nonpayer", "c0" }, TagsAfterVersion(helpshift));
        Assert.Equal("showFAQs enableContactUs,gotoConversationAfterContactUs,showConversationResolutionQuestion", helpshift.Calls[helpshift.Calls.Count - 1]);

        // a purchase, once verified, adds to the save's spend, which support then reads
        IAPManager.instance.AddPurchasedSkuUnverified("coins4_99");
        IAPManager.instance.AddPurchasedSkuVerified("coins4_99", 4.99, "order.1");
        platform.ShowHelp();
        Assert.Equal("$4.99", helpshift.MetaData["lifetime_spend"]);
        Assert.Equal(new[] { "payer", "c1" }, TagsAfterVersion(helpshift));
        Assert.Equal((true, "C1"), ((bool)HelpshiftCampaignsAndroid.Properties["payer"], (string)HelpshiftCampaignsAndroid.Properties["spend_bucket"]));

        // The spend in cents is written straight to the save and the metadata rebuilt; each pair
        // is a bucket's lowest cent count, except 499, which is still c1, one cent under c2's 500.
        foreach (var (cents, bucket) in new[] { (499, "c1"), (500, "c2"), (5000, "c3"), (20000, "c4"), (50000, "c5"), (200000, "c6") })
        {
            PlayerPrefs.SetInt("CymetecProfile.P", cents);
            platform.HelpManager.UpdateHelpshiftMetadata();
            Assert.Equal(bucket, TagsAfterVersion(helpshift)[1]);
            Assert.Equal(bucket.ToUpperInvariant(), HelpshiftCampaignsAndroid.Properties["spend_bucket"]);
        }
    }

    // the tags: package name, payer or nonpayer, app version, build number, spend bucket
    static string[] TagsAfterVersion(HelpshiftSdk helpshift)
    {
        var tags = (string[])helpshift.MetaData["hs-tags"];
        // All five tags must be there; only the payer tag and the spend bucket at the end are
        // returned.
        Assert.Equal(5, tags.Length);
        return new[] { tags[1], tags[4] };
    }

    [Fact]
    public void AndroidBackEndCallsJavaOnlyAfterInitAndForwardsWellFormedAdTracking()
    {
        Engine.Fresh();
        Engine.StartGame();
        Engine.Until(() => AnalyticsService.Instance.DeviceToken != null);
        // Calls made during start-up are cleared so only this test's Java calls are compared.
        lock (AndroidJavaObject.Calls) AndroidJavaObject.Calls.Clear();

        var android = new AdsManagerAndroid(GameObject.Find("AdsManager"));
        // Sent before Init, this call is dropped, and the second Init is not repeated: the list
        // holds one init and one showIncentivized.
        android.ShowIncentivized();
        android.Init();
        android.Init();
        android.ShowIncentivized();
        android.SetUserId("player-42");
        android.SetInterstitialKeywords(new Dictionary<string, string> { { "level", "7" } });
        const string java = "com.cymetec.unity.ads.UnityAdsManager.";
        Assert.Equal(new[] { java + "init(True)", java + "showIncentivized()", java + "putAdsUserId(player-42)", java + "putAdsKeyword(level, 7)" }, AndroidJavaObject.Calls);

        using (var warnings = new LogLines(LogType.Warning))
        {
            android.TrackAd("AD_DISPLAYED,TRUE,0.5,AdMob,INTERSTITIAL");
            android.TrackAd("AD_SKIPPED,yes,none,Net,VIDEO");
            // An empty second field is the only one of the three to be warned about and not
            // tracked.
            android.TrackAd("AD_DISPLAYED,,0.5,AdMob,INTERSTITIAL");
            Assert.Equal(new[] { "Malformed input for tracking from Android Ads SDK. Received [AD_DISPLAYED,,0.5,AdMob,INTERSTITIAL]" }, warnings.Lines);
        }

        AnalyticsService.Instance.Flush();
        // Events reach the collector in the background, so frames run until both are there.
        Engine.Until(() => Engine.Server.CollectorEvents.FindAll(e => (string)e["Name"] == "sys.ad").Count >= 2);
        List<JToken> ads = Engine.Server.CollectorEvents.FindAll(e => (string)e["Name"] == "sys.ad").ConvertAll(e => e["Parameters"]);
        Assert.Equal(("ad_displayed", true, "0.5", "admob", "interstitial"), Ad(ads[0]));
        // unknown names: a click of no type; any word but "true" is not watched
        Assert.Equal(("ad_clicked", false, "none", "net", "none"), Ad(ads[1]));
    }

    static (string, bool, string, string, string) Ad(JToken p)
    {
        return ((string)p["ad_event"], (bool)p["is_backfill"], (string)p["ad_failure_reason"], (string)p["ad_network"], (string)p["ad_type"]);
    }
}

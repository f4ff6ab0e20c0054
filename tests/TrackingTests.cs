using System;
using System.Collections.Generic;
using Cymetec;
using UnityEngine;
using Xunit;

public class TrackingTests
{
    // what the game has queued for the game server's event log
    static List<TrackingEvent> Sent { get { return RemoteSaves.instance._pendingEvents; } }


    static int Stored { get { return new List<string>(AnalyticsService.Instance.BatchRepository.PersistedBatches).Count; } }

    [Fact]
    public void FirstSpinCompletesItsMilestoneOnceAndAReloadResumesAtTheNext()
    {
        Engine.Fresh();
        Engine.StartGame();
        UiManager.instance.PlayTheme("Tropical");
        SlotMachineModel model = Brain.instance._slotMachineModel;
        Sent.Clear();

        model.Spin();
        model.Spin();
        Assert.Single(Sent, e => e.cat == TrackingEventCategory.ftue && e.sub6 == "Spin1" && e.sub3 == "Tropical");
        Assert.Contains((int)TrackingObjective.Spin1, DataPersister.instance._data.completedObjectives);
        Assert.False(Tracking.CompleteObjective(TrackingObjective.Spin1));

        // the save loaded again: the spins group starts at its first open milestone
        Tracking.instance.Setup();
        for (int i = 0; i < 8; i++) model.Spin();
        Assert.Single(Sent, e => e.sub6 == "Spin1");
        Assert.Single(Sent, e => e.sub6 == "Spin10");

        // quitting sends the events that wait for their upload
        EngineHost.Quit();
        WWW.WaitForRunning(3000);
        Assert.Contains(Engine.Server.Events, e => (string)e["sub6"] == "Spin10");
    }

    [Fact]
    public void SpinSummaryGoesEvery20SpinsOnABetChangeAndOnAForcedResult()
    {
        Engine.Fresh();
        Engine.StartGame();
        var tracking = new SpinTracking();
        Sent.Clear();

        for (int i = 0; i < 20; i++) tracking.AddSpinResult(100, new SpinResultSummary { _totalPayout = i == 0 ? 600 : 0 });
        Assert.Equal(new[] { TrackingEventType.change_bet, TrackingEventType.win_freq, TrackingEventType.spin }, Sent.ConvertAll(e => e.evt));
        Assert.Equal(5ul, Sent[1].win_multiple);
        TrackingEvent summary = Sent[2];
        Assert.Equal((20ul, 1ul, 2000ul, 600ul), (summary.spins, summary.wins, summary.coin_sink, summary.coin_source));

        // the same bet after a summary is no bet change; a new bet first sends the spins at the old one
        Sent.Clear();
        tracking.AddSpinResult(100, new SpinResultSummary());
        Assert.Empty(Sent);
        tracking.AddSpinResult(200, new SpinResultSummary());
        Assert.Equal(new[] { TrackingEventType.spin, TrackingEventType.change_bet }, Sent.ConvertAll(e => e.evt));
        Assert.Equal((100ul, 1ul), (Sent[0].bet, Sent[0].spins));
        Assert.Equal((200ul, 100.0), (Sent[1].bet, Sent[1].val));

        // a forced result: the open batch goes first, then the forced spin alone, marked
        Sent.Clear();
        tracking.AddSpinResult(200, new SpinResultSummary { _forcedResult = "bigwin" });
        Assert.Equal(2, Sent.Count);
        Assert.Equal((1ul, (string)null), (Sent[0].spins, Sent[0].is_forced));
        Assert.Equal((1ul, "bigwin"), (Sent[1].spins, Sent[1].is_forced));
    }

    [Fact]
    public void BatchKeptOnDiskWhileTheCollectorIsStoppedIsPostedAtTheNextStartWithTheSameToken()
    {
        string dir = Engine.Fresh();
        Engine.StartGame();
        Engine.Until(() => AnalyticsService.Instance.DeviceToken != null);
        string token = AnalyticsService.Instance.DeviceToken;
        Assert.Equal(token, PlayerPrefs.GetString("Cymetec.Analytics.DeviceToken"));

        Engine.Server.CollectorStopped = true;
        EngineHost.Pause(true);   // to the background: the events are flushed
        Engine.Until(() => Stored == 1 && AnalyticsService.Instance.IsPosting);
        Engine.Frames(30);
        Assert.Equal(1, Stored);
        Assert.Empty(Engine.Server.CollectorEvents);

        // the same device started again
        Engine.Fresh();
        Application.persistentDataPath = dir;
        Engine.StartGame();
        Engine.Until(() => Stored == 0);
        Assert.Equal(token, AnalyticsService.Instance.DeviceToken);
        Assert.Empty(Engine.Server.Devices);
        Assert.Contains(Engine.Server.CollectorEvents, e => (string)e["Name"] == "sys.app_open" && (string)e["DeviceToken"] == token);
    }
}

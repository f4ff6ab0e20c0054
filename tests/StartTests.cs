using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

public class StartTests
{
    static int CountLines(string start, Action run)
    {
        int count = 0;
        Action<LogType, string> counter = (type, text) => { if (text.StartsWith(start)) count++; };
        UnityEngine.Debug.LogWritten += counter;
        try { run(); }
        finally { UnityEngine.Debug.LogWritten -= counter; }
        return count;
    }


    static void Until(Func<bool> done) { Engine.Until(done, 0.1f); }

    [Fact]
    public void StartReachesFullyLoadedOnceSendsTheStartupEventAndSaves()
    {
        string dir = Engine.Fresh();
        float loadedAt = 0f;
        int lines = CountLines("FULLY LOADED", () =>
        {
            Engine.StartGame();
            loadedAt = Brain._fullyLoadedTime;
            // a new player: the server's reply brings the guid, and Brain's 120 s save keeps it
            Until(() => Engine.Server.Events.Exists(e => (string)e["sub1"] == "startup_time") && DataPersister.instance._data.guid != "");
            Engine.Frames(1, 121f);
        });
        Assert.Equal(1, lines);
        Assert.Equal(loadedAt, Brain._fullyLoadedTime);
        int actions = DataPersister.instance._data.numActions;
        Assert.True(actions > 0);

        // the next start loads that save, and FullyLoaded's own save writes the next slot
        Engine.Fresh();
        Application.persistentDataPath = dir;
        Engine.StartGame();
        Assert.True(Brain._fullyLoaded);
        Assert.Equal(actions + 1, DataPersister.instance._data.numActions);
        Assert.True(File.Exists(Path.Combine(dir, "Save_" + actions % DataPersister.FILE_HISTORY_SIZE + ".exe")));
    }

    [Fact]
    public void MemoryWarningsAreCountedEachTimeReportedOnceIn30SecondsAndResetWhenQuiet()
    {
        Engine.Fresh();
        Engine.StartGame();
        int reports = CountLines("ReceivedMemoryWarning !!!", () =>
        {
            EngineHost.SendMessage("Brain", "ReceivedMemoryWarning", "low");
            Engine.Frames(1);
            EngineHost.SendMessage("Brain", "ReceivedMemoryWarning", "low");
        });
        Assert.Equal(1, reports);
        Assert.Equal(2, DataPersister.instance._log.memoryWarnings);

        Engine.Frames(2, 31f);
        Assert.Equal(0, DataPersister.instance._log.memoryWarnings);
        Assert.Equal(1, CountLines("ReceivedMemoryWarning !!!", () => EngineHost.SendMessage("Brain", "ReceivedMemoryWarning", "low")));
    }

    [Fact]
    public void EscapeIsIgnoredInTransitionTakenByTheOverrideElseGoesBackToTheLobby()
    {
        Engine.Fresh();
        Engine.StartGame();
        int overrides = 0;
        Brain.instance._escapeKeyOverrideCb = () => overrides++;

        UiManager.instance._inStateTransition = true;
        EngineHost.PressKey(KeyCode.Escape);
        Engine.Frames(2);
        Assert.Equal(0, overrides);

        UiManager.instance._inStateTransition = false;
        EngineHost.PressKey(KeyCode.Escape);
        Engine.Frames(2);
        Assert.Equal(1, overrides);

        Brain.instance._escapeKeyOverrideCb = null;
        UiManager.instance._state = UiState.SlotMachine;
        EngineHost.PressKey(KeyCode.Escape);
        Engine.Frames(2);
        Assert.Equal(UiState.Lobby, UiManager.instance._state);
    }
}

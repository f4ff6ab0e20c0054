/*
 * Checks the game's start and Brain's reactions: one fully-loaded moment whose time doesn't move,
 * a first save that holds the guid from the server's reply, memory warnings counted each time but
 * logged at most once in 30 seconds, and Escape ignored in a transition, taken by the override
 * callback, or else returning the slot machine to the lobby.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartReachesFullyLoadedOnceAndSavesTheNewPlayerOnceNamed()
    {
        string dir = Engine.Fresh();
        using var log = new LogLines();
        Engine.StartGame();
        float loadedAt = Brain._fullyLoadedTime;
        // a new player: the server's reply names it (guid), and the save that follows keeps that
        PersistedData data = DataPersister.instance._data;
        // The wait ends only once the guid is set and some save slot's text contains it.
        Engine.Until(() => data.guid != "" && Array.Exists(Directory.GetFiles(dir, "Save_?.exe"), f => File.ReadAllText(f).Contains(data.guid)), 0.1f);
        // After that wait, FULLY LOADED must have been logged exactly once and the loaded time
        // must not have changed.
        Assert.Equal(1, log.Count("FULLY LOADED"));
        Assert.Equal(loadedAt, Brain._fullyLoadedTime);
    }

    [Fact]
    public void MemoryWarningsAreCountedEachTimeReportedOnceIn30SecondsAndResetWhenQuiet()
    {
        Engine.Fresh();
        Engine.StartGame();
        using var log = new LogLines();
        EngineHost.SendMessage("Brain", "ReceivedMemoryWarning", "low");
        Engine.Frames(1);
        EngineHost.SendMessage("Brain", "ReceivedMemoryWarning", "low");
        // Two warnings one frame apart both count, but only the first is logged.
        Assert.Equal(1, log.Count("ReceivedMemoryWarning !!!"));
        Assert.Equal(2, DataPersister.instance._log.memoryWarnings);

        // Two frames of 31 seconds pass the quiet time, so the count drops to 0 and the next
        // warning is logged again.
        Engine.Frames(2, 31f);
        Assert.Equal(0, DataPersister.instance._log.memoryWarnings);
        EngineHost.SendMessage("Brain", "ReceivedMemoryWarning", "low");
        Assert.Equal(2, log.Count("ReceivedMemoryWarning !!!"));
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

        // With no override set, Escape in the slot machine goes back to the lobby.
        Brain.instance._escapeKeyOverrideCb = null;
        UiManager.instance._state = UiState.SlotMachine;
        EngineHost.PressKey(KeyCode.Escape);
        Engine.Frames(2);
        Assert.Equal(UiState.Lobby, UiManager.instance._state);
    }
}

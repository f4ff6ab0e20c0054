/*
 * Drives the started game through spins and direct calls to check experience, levels, dynamic
 * tuning and music together. Most tests start from a fresh engine, wait for the state they need to
 * load, then act and step frames before asserting on models, on-screen text or the test server's
 * saves. The helpers below share one polling step so every wait advances the game the same way.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Experience and levels, dynamic tuning and music, as the started game joins them.
/// </summary>
public class XpTests
{

    /// <summary>
    /// Spins through the UI, as a player would, and returns only once the machine reports it is no
    /// longer spinning.
    /// </summary>
    static void SpinAndWait()
    {
        UiManager.instance.SpinReels();
        Until(() => !SlotMachine.instance._isSpinning);
    }

    /// <summary>
    /// Experience assertions need the level thresholds, which are loaded after the game starts, so
    /// this waits until the table has entries.
    /// </summary>
    static void StartWithLevelTable()
    {
        Engine.Fresh();
        Engine.StartGame();
        Until(() => Brain.instance._xp._expLevels.Count > 0);
    }

    /// <summary>
    /// Every wait in these tests goes through here with 0.1f, the same value the tests pass to
    /// Engine.Frames.
    /// </summary>
    static void Until(Func<bool> done) { Engine.Until(done, 0.1f); }

    [Fact]
    public void SpinsAddTheBetAsExperienceAndTheLevelUpIsSaved()
    {
        StartWithLevelTable();
        var levels = new List<int>();
        Brain.instance._xp._onLevelIncreased += levels.Add;
        ExpManager bar = ExpManager.instance;
        UiManager.instance.PlayTheme("Tropical");
        for (int paid = 0; paid < 10; )
        {
            if (!SlotMachine.instance._model._isFreeSpinning) paid++;   // free spins give none
            UiManager.instance.SpinReels();
            // Checked straight after SpinReels, so experience is credited when the spin starts; at
            // a bet of 100 the tenth paid spin reads 1,000/1,000.
            Assert.Equal((paid * 100).ToString("N0") + "/1,000", bar._expText.text);
            Until(() => !SlotMachine.instance._isSpinning);
        }
        Engine.Frames(30, 0.1f);

        // Reaching the 1,000 threshold raises level 2 exactly once, and the bar restarts against
        // the next threshold of 2,500.
        Assert.Equal(new[] { 2 }, levels);
        Assert.Equal(2, (int)Brain.instance._pd.xpLevel);
        Assert.Equal("Level 2", bar._levelText.text);
        Assert.Equal("0/2,500", bar._expText.text);
        // The save for this player's guid is read under a lock on the server; the first 12
        // characters are skipped before the rest is parsed as JSON.
        Until(() => { lock (Engine.Server) return Engine.Server.Saves.Count > 0 && (int)JObject.Parse(Engine.Server.Saves[Brain.instance._pd.guid].Substring(12))["xpLevel"] == 2; });
    }

    [Fact]
    public void LevelsRiseAtTheirThresholdsCarryTheRestAndStopAtTheHighest()
    {
        StartWithLevelTable();
        ExpManagerModel model = Brain.instance._xp;
        ExpManager bar = ExpManager.instance;
        bar._expTextMode = ExpManager.ExpTextMode.Percent;
        // Thresholds by level: levels 0 and 1 need nothing, level 2 needs 1000, and level 3 is the
        // highest.
        model._expLevels = new List<double> { 0, 0, 1000, 2500 };
        model.RestoreFromDataPersister(Brain.instance._pd);

        model.AddExperienceForBet(999);
        Engine.Frames(30, 0.1f);
        Assert.Equal(1, model._expLevel);

        // 999 + 1201 = 2200; level 2 takes 1000 and carries 1200, and 1200 / 2500 shows as 48%.
        model.AddExperienceForBet(1201);
        Engine.Frames(30, 0.1f);
        Assert.Equal(2, model._expLevel);
        Assert.Equal(1200, model._expAmount);
        Assert.Equal("48%", bar._expText.text);

        model.AddExperienceForBet(1300);
        Engine.Frames(30, 0.1f);
        Assert.Equal(3, model._expLevel);
        Assert.True(model.AtMaxLevel(false));
        Assert.Equal("MAX LEVEL", bar._expText.text);

        // Experience beyond the top level and a direct IncrementLevel both leave the model and the
        // saved player data at level 3.
        model.AddExperienceForBet(5000);
        Engine.Frames(30, 0.1f);
        model.IncrementLevel();
        Assert.Equal(3, model._expLevel);
        Assert.Equal(3, (int)Brain.instance._pd.xpLevel);
    }

    [Fact]
    public void TuningNeedsRespinsABetInRangeAndItsChance()
    {
        Engine.Fresh();
        GameObject go = new GameObject("Brain");
        go.AddComponent<AudioListener>();
        // IsValid draws its chance from the Brain's _secureRnd, so a fixed seed makes the 1000
        // draws below repeat exactly.
        go.AddComponent<Brain>()._secureRnd = new UnityRandom(7);
        var tuning = new DynamicTuning { _numRespins = 0, _percentChanceToTrigger = 1f, _minBet = 100, _maxBet = 500 };
        Assert.False(tuning.IsValid(200));
        tuning._numRespins = 2;
        Assert.True(tuning.IsValid(200));
        Assert.False(tuning.IsValid(99));
        Assert.False(tuning.IsValid(501));
        // With both limits at zero even a bet of 1e9 passes.
        tuning._minBet = tuning._maxBet = 0;   // no limits
        Assert.True(tuning.IsValid(1e9));

        tuning._percentChanceToTrigger = 0.25f;
        int passed = 0;
        for (int i = 0; i < 1000; i++) if (tuning.IsValid(200)) passed++;
        Assert.InRange(passed, 200, 300);
    }

    [Fact]
    public void ServerTuningForcesTheNextSpinsBoard()
    {
        Engine.Fresh();
        Engine.StartServer().Data["dynamicTuning"] = JArray.Parse(
            "[{ \"_segmentName\": \"s\", \"_percentChanceToTrigger\": 1, \"_positiveInfluence\": false, \"_numRespins\": 30 }]");
        Engine.StartGame();
        // The first spin can apply the tuning only once the server's entry has loaded and the
        // random source exists.
        Until(() => DynamicTuningManager._tuning.Length == 1 && Brain.instance._secureRnd != null);
        UiManager.instance.PlayTheme("Tropical");
        SlotMachineModel model = Brain.instance._slotMachineModel;

        SpinAndWait();
        // One spin with a chance of 1 arms all 30 respins from the server entry.
        Assert.Equal(30, model._symbolCollectionManagerModel._forcedRespins);
        for (int spin = 0; spin < 5; spin++)
        {
            SpinAndWait();   // the worst of 31 boards
            Assert.Empty(model._lastResults);
        }
        DynamicTuningManager._tuning[0]._positiveInfluence = true;
        SpinAndWait();
        SpinAndWait();   // the best of 31 boards
        Assert.NotEmpty(model._lastResults);
    }

    [Fact]
    public void MusicFollowsTheMachineAndFadesByPriority()
    {
        Engine.Fresh();
        Engine.StartGame();
        AudioSource music = AudioPlayer.instance.GetComponent<AudioSource>();
        Assert.Equal("Lobby", music.clip.name);
        UiManager.instance.PlayTheme("Tropical");
        Assert.Equal("Tropical", music.clip.name);
        // Before paylines are scored, the top row of the first three reels becomes scatters, which
        // starts free spins and their music.
        SlotMachine.instance._model.OnBeforeDetermineBestResultOnPayline += raw =>
        {
            for (int reel = 0; reel < 3; reel++) raw._board[reel, 0] = SymbolValue.Hi_Scatter;
        };
        SpinAndWait();
        Assert.Equal("TropicalFreeSpins", music.clip.name);
        UiManager.instance.GoBack();
        Assert.Equal("Lobby", music.clip.name);

        MusicController controller = MusicController.instance;
        var fades = new List<float>();
        controller.OnFadeMusic += (time, up, delay) => fades.Add(up);
        controller.FadeMusic(1f, false, 0f, 50);   // within the play's priority 100
        Engine.Frames(20, 0.1f);
        Assert.Equal(0f, music.volume);
        controller.FadeMusic(1f, true, 0f, 60);    // above the last fade's 50: ignored
        Engine.Frames(20, 0.1f);
        Assert.Equal(0f, music.volume);
        controller.FadeMusic(1f, true, 0f, 10);
        Engine.Frames(20, 0.1f);
        Assert.Equal(1f, music.volume);
        controller.FadeMusic(1f, false, 0f, 50);   // ignored again
        // Only accepted fades reach OnFadeMusic: the priority-50 fade down and the priority-10
        // fade up.
        Assert.Equal(new[] { 0f, 1f }, fades);

        controller.FadeMusic(1f, false, 0f, 0);
        Engine.Frames(20, 0.1f);
        controller.PlayBonusMusic(FCMusicClip.Load("Bonus"));   // forced: fades back up
        Engine.Frames(5, 0.1f);
        Assert.Equal("Bonus", music.clip.name);
        Assert.Equal(1f, music.volume);
    }

    [Fact]
    public void ResumeMusicReplaysTheStoppedClipAndKeepsTheSavedOne()
    {
        Engine.Fresh();
        Engine.StartGame();
        AudioSource music = AudioPlayer.instance.GetComponent<AudioSource>();
        MusicController controller = MusicController.instance;
        // Playing bonus music keeps the current lobby clip to return to later.
        controller.PlayBonusMusic(FCMusicClip.Load("Bonus"));   // the lobby's is saved
        controller.FadeMusic(1f, false, 0f, 0);
        Engine.Frames(20, 0.1f);
        Assert.Equal(0f, music.volume);
        // ResumeMusic restarts the faded Bonus clip at full volume instead of the saved lobby
        // clip.
        controller.ResumeMusic();
        Engine.Frames(5, 0.1f);
        Assert.Equal("Bonus", music.clip.name);
        Assert.Equal(1f, music.volume);
        controller.PlaySavedMusic();
        Assert.Equal("Lobby", music.clip.name);
    }
}

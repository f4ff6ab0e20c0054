/*
 * Checks spins at two levels: in the running game, where Space spins the Tropical or Underwater
 * machine and coins, counts, events and free-spin music follow, and directly on a SlotMachineModel
 * fed fixed stop indexes. Machine builds that model from one nine-symbol strip on all five reels,
 * two paylines or 243 ways, a tiny payout table and a bet of 100. Because the strip is known, each
 * stop array maps to a board whose wins can be traced by hand, and the expected payouts below come
 * from those traces. The last test feeds SlotMachineSpinStats a thousand boards and results and
 * reads the csv files it writes.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class SpinTests
{
    // Every reel: s0 Lo_1 Hi_1 Lo_2 | s2 Lo_2 Hi_Scatter Lo_3 | s4 Lo_3 Hi_Wild Lo_4 | s6 Lo_4 Lo_5 Hi_1 | s8 Hi_1 Lo_1 Hi_1 ...
    static readonly SymbolValue[] Strip = { SymbolValue.Lo_1, SymbolValue.Hi_1, SymbolValue.Lo_2, SymbolValue.Hi_Scatter, SymbolValue.Lo_3,
        SymbolValue.Hi_Wild, SymbolValue.Lo_4, SymbolValue.Lo_5, SymbolValue.Hi_1 };

    /// <summary>
    /// payouts[k] is the pay for k+1 matching symbols, so Hi_1's 20 is for three in a row and two
    /// in a row pay 0.
    /// </summary>
    static PayoutTable.Entry Pays(SymbolValue symbol, params float[] payouts)
    {
        return new PayoutTable.Entry { _symbol = symbol, _payouts = payouts };
    }

    // Two paylines (middle row, top row), or 243 ways; bet 100.
    static SlotMachineModel Machine(bool ways = false, SlotMachineModel model = null)
    {
        // A stop s shows Strip[s], Strip[s+1] and Strip[s+2] in rows 0 to 2, wrapping past index
        // 8, so stop 8 shows Hi_1, Lo_1, Hi_1; payline 0 is row 1 and payline 1 is row 0.
        var data = new SlotMachineModel.MachineData { _use1024Paylines = ways, _freeSpinsAwarded = 10, _betAmounts = { 100 } };
        for (int i = 0; i < 5; i++) data._reels.Add(Strip);
        data._payLines.Add(new[] { 1, 1, 1, 1, 1 });
        data._payLines.Add(new[] { 0, 0, 0, 0, 0 });
        data._payouts.Add(Pays(SymbolValue.Hi_1, 0, 0, 20, 50, 100));
        data._payouts.Add(Pays(SymbolValue.Hi_Scatter, 0, 0, 2, 10, 50));
        foreach (SymbolValue lo in new[] { SymbolValue.Lo_1, SymbolValue.Lo_2, SymbolValue.Lo_3, SymbolValue.Lo_4, SymbolValue.Lo_5 })
            data._payouts.Add(Pays(lo, 0, 0, 5, 10, 20));
        // Passing the game's own model reloads it with this data, so the game's machine spins on
        // the test strip.
        model = model ?? new SlotMachineModel(null);
        model.Load(data, new GameObject("Theme").AddComponent<SlotMachineThemeConfig>());
        // Every payout below is multiplied by this bet of 100.
        model._lastBetAmount = 100;
        return model;
    }

    [Fact]
    public void SpaceSpinsTheMachineButNotTheLobbyTakingTheBetAndPayingTheWin()
    {
        Engine.Fresh();
        Engine.StartGame();
        PersistedData pd = Brain.instance._pd;
        double start = pd.numCoins;
        // In the lobby Space must not spin: after 300 frames numSpins is still 0.
        EngineHost.PressKey(KeyCode.Space);
        Engine.Frames(300);
        Assert.Equal(0, pd.numSpins);

        UiManager.instance.PlayTheme("Tropical");
        Assert.Equal(UiState.SlotMachine, UiManager.instance._state);
        SlotMachine machine = SlotMachine.instance;
        var events = new List<string>();
        machine.OnSpinStart += () => events.Add("start");
        machine.OnReelStop += reel => events.Add("reel" + reel);
        machine.OnReelsStopped += () => events.Add("stopped");

        // its first stops: line 18 (rows 2 2 0 2 2) Lo_3 Lo_3 Lo_3 Hi_1 Hi_Scatter, the only win:
        // Tropical's table pays 3 Lo_3 10 a line, 10 / 20 lines of the bet 100 = 50
        Brain.instance._secureRnd = new UnityRandom(9);
        EngineHost.PressKey(KeyCode.Space);
        Engine.Frames(2);
        Assert.True(machine.IsSpinningOrEndOfSpin);
        // Two frames in, the reels still turn, yet coins already show the bet taken and the win
        // paid: start - 100 + 50.
        Assert.Equal(start - 100 + 50, (double)pd.numCoins);
        Engine.Frames(300);
        Assert.False(machine.IsSpinningOrEndOfSpin);
        // The events come in this order: start, each reel's stop from 0 to 4, then stopped once.
        Assert.Equal(new[] { "start", "reel0", "reel1", "reel2", "reel3", "reel4", "stopped" }, events);
        Assert.Equal(1, pd.numSpins);

        // With 50 coins against a bet of 100, Space does nothing: numSpins and coins stay as they
        // were.
        pd.numCoins = 50;   // short of the bet
        EngineHost.PressKey(KeyCode.Space);
        Engine.Frames(2);
        Assert.Equal(1, pd.numSpins);
        Assert.Equal(50, (double)pd.numCoins);
    }

    [Fact]
    public void BoardsPayWhatThePayoutTableSays()
    {
        Engine.Fresh();
        SlotMachineModel model = Machine();

        // middle line Hi_1 Hi_Wild Hi_1 Lo_5: three Hi_1 pay 20 a line, 20 / 2 lines of the bet
        var summary = new SpinResultSummary();
        // Stops 0 4 0 6 2 put Hi_1 Hi_Wild Hi_1 Lo_5 Hi_Scatter on the middle row; the wild stands
        // in for Hi_1, giving three in a row worth 20 / 2 lines = 10, times the bet 100 = 1000.
        // The top row Lo_1 Lo_3 Lo_1 Lo_4 Lo_2 pays nothing, and one scatter counts for nothing.
        PaylineResult line = Assert.Single(model.ResolveSpin(new[] { 0, 4, 0, 6, 2 }, summary));
        Assert.Equal(PaylineResultMatchType.InARow, line._match);
        Assert.Equal(0, line._paylineId);
        Assert.Equal(10, line._payOut);
        Assert.Equal(1, line.NumActiveSubstitutions(SymbolValue.Hi_1));
        Assert.Equal(1000, summary._totalPayout);

        // three scatters anywhere pay 2 times the whole bet and award the free spins
        summary = new SpinResultSummary();
        // Stops 2 3 1 6 6 show a scatter on reel 0 row 1, reel 1 row 0 and reel 2 row 2, matching
        // the positions asserted below; neither payline wins.
        PaylineResult scatter = Assert.Single(model.ResolveSpin(new[] { 2, 3, 1, 6, 6 }, summary));
        Assert.Equal(PaylineResultMatchType.Scatter, scatter._match);
        Assert.Equal(new[] { 0, 1, 2 }, scatter._reelPositions);
        Assert.Equal(new[] { 1, 0, 2 }, scatter._symbolPositions);
        Assert.Equal(200, summary._totalPayout);
        Assert.Equal(10, summary._freeSpins);

        summary = new SpinResultSummary();
        // Stops 6 0 6 0 6 alternate Lo_5 and Hi_1 on the middle row and Lo_4 and Lo_1 on the top,
        // so nothing pays; afterwards the resolver is no longer processing and the final board
        // keeps reel 0 row 1 as Lo_5.
        Assert.Empty(model.ResolveSpin(new[] { 6, 0, 6, 0, 6 }, summary));
        Assert.Equal(0, summary._totalPayout);
        Assert.False(model._spinResolver._isProcessingResults);
        Assert.Equal(SymbolValue.Lo_5, model._symbolCollectionManagerModel._finalBoard[0, 1]._symbolValue);
    }

    [Fact]
    public void PayoutsAreNormalisedByLinesMinBetOrWays()
    {
        Engine.Fresh();
        SlotMachineModel model = Machine();
        // The payouts below come from PaylineResult alone, built with the resolver flagged as
        // processing.
        model._spinResolver._isProcessingResults = true;
        SlotMachineThemeConfig theme = model._themeConfig;
        Assert.Equal(10, new PaylineResult(model, PaylineResultMatchType.InARow, SymbolValue.Hi_1, 3, false)._payOut);   // 20 / 2 lines
        // Two Hi_1 pay 0, so the result turns into None and hides its payline.
        PaylineResult none = new PaylineResult(model, PaylineResultMatchType.InARow, SymbolValue.Hi_1, 2, false);
        Assert.Equal(PaylineResultMatchType.None, none._match);
        Assert.False(none._showPayline);

        // With a min bet of 4 the divisor is 4 instead of the 2 lines: 20 / 4 = 5.
        theme._useMinBet = true;
        theme._minBet = 4;
        Assert.Equal(5, new PaylineResult(model, PaylineResultMatchType.InARow, SymbolValue.Hi_1, 3, false)._payOut);

        theme._use1024Paylines = true;   // ways win over min bet
        // Ways need both the theme flag and the resolver's count of 1024; the last constructor
        // argument, 3, then multiplies the pay.
        model._spinResolver._numPayLines = 1024;
        Assert.Equal(1.5, new PaylineResult(model, PaylineResultMatchType.InARow, SymbolValue.Hi_1, 3, false, "", 0, 3)._payOut);   // 20 * 3 / 40

        // 243 ways through the resolver: Hi_1 twice on reel 0, a wild on reel 1, once on reel 2
        model = Machine(true);
        // Five reels of three rows make 3^5 = 243 ways, the count the resolver holds even though
        // the flag is named for 1024.
        Assert.Equal(243, model._spinResolver._numPayLines);
        // Stops 8 4 0 2 2 show Hi_1 Lo_1 Hi_1 on reel 0, Lo_3 Hi_Wild Lo_4 on reel 1 and Lo_1 Hi_1
        // Lo_2 on reel 2: three reels long and 2 × 1 × 1 = 2 ways, paid 20 × 2 / 30.
        List<PaylineResult> results = model.ResolveSpin(new[] { 8, 4, 0, 2, 2 }, new SpinResultSummary());
        PaylineResult hi = results.Find(r => r._symbol == SymbolValue.Hi_1);
        Assert.Equal(3, hi._count);
        Assert.Equal(2, hi._accumulate);
        Assert.Equal(20.0 * 2 / 30, hi._payOut);
    }

    [Fact]
    public void ScatterStartsFreeSpinsThatTakeNoBet()
    {
        Engine.Fresh();
        Engine.StartGame();
        PersistedData pd = Brain.instance._pd;
        pd.numCoins = 1000;
        UiManager.instance.PlayTheme("Tropical");   // dynamic tuning reads the machine's state
        // Reloading the game's own model with the test strip makes Spin below move the player's
        // coins.
        SlotMachineModel model = Machine(false, Brain.instance._slotMachineModel);

        // The scatter board takes the bet 100 and pays 200, so 1000 - 100 + 200 = 1100, and awards
        // 10 free spins.
        model.Spin(new[] { 2, 3, 1, 6, 6 });
        Assert.Equal(1000 - 100 + 200, (double)pd.numCoins);
        Assert.True(model._isFreeSpinning);
        Assert.Equal(10, model._freeSpins);

        // Nine losing free spins leave coins at 1100, so none took a bet; the tenth pays the 1000
        // middle-line win, ends free spinning and totals 1000 in freeSpinsWin, while numSpins
        // counts the paid spin plus ten free ones, 11.
        for (int i = 0; i < 9; i++) model.Spin(new[] { 6, 0, 6, 0, 6 });
        model.Spin(new[] { 0, 4, 0, 6, 2 });
        Assert.Equal(1100 + 1000, (double)pd.numCoins);
        Assert.Equal(1000, model._freeSpinsWin);
        Assert.False(model._isFreeSpinning);
        Assert.Equal(11, pd.numSpins);
    }

    [Fact]
    public void ThreeScattersOnUnderwaterStartItsFreeSpinsAndTheirMusic()
    {
        Engine.Fresh();
        Engine.StartGame();
        Engine.Until(() => TuningDataManager.instance._tuningDataDownloaded);
        DataPersister.instance._data.unlockedMachines.Add("Underwater");
        UiManager.instance.PlayTheme("Underwater");
        SlotMachine machine = SlotMachine.instance;
        Brain.instance._secureRnd = new UnityRandom(15);   // its first stops land three scatters
        machine.Spin();
        Engine.Frames(120, 0.1f);   // 11 s: the reels after a scatter spin on in suspense
        // After the reels stop, the model holds 10 free spins, the slider shows the award text and
        // the audio source plays the theme's free-spin clip.
        Assert.Equal(10, machine._model._freeSpins);
        Assert.Equal("You won 10 free spins!", SliderFreeSpins.instance._text.text);
        Assert.Equal("UnderwaterFreeSpins", AudioPlayer.instance.GetComponent<AudioSource>().clip.name);
    }

    [Fact]
    public void SpinStatisticsAreWrittenEveryThousandSpins()
    {
        string dir = Engine.Fresh();
        var stats = new SlotMachineSpinStats();
        var board = new SymbolSpriteData[5, 3];
        for (int reel = 0; reel < 5; reel++)
            for (int row = 0; row < 3; row++) board[reel, row] = new SymbolSpriteData { _symbolValue = SymbolValue.Lo_2 };
        // A thousand boards of fifteen Lo_2 each give 3 rows × 1000 = 3000 per reel, the value in
        // all five reel columns of the csv's second line.
        for (int i = 0; i < 1000; i++)
        {
            stats.AddStatsForBoard(board);
            stats.AddSpinResult(new List<PaylineResult>());
        }
        Assert.Equal("2,3000,3000,3000,3000,3000", File.ReadAllLines(Path.Combine(dir, "symbolsPerReel_0.csv"))[1]);
        // The thousandth spin is when the files are written, so after the loop the payouts file
        // holds 1000 lines and the per-symbol file exists.
        Assert.Equal(1000, File.ReadAllLines(Path.Combine(dir, "payoutsFreeSpinsAndBonusGames_0.csv")).Length);
        Assert.True(File.Exists(Path.Combine(dir, "perSymbolMatches_0.csv")));
    }
}

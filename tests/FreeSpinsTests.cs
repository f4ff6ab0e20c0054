/*
 * Tests of Tropical's free spins, in which a tier chosen after three scatters sets the spin count
 * and the wild multipliers. PlayTropical resets the engine, starts the game, waits for the
 * server's tuning and opens the machine. FreeSpinsOnTropical then seeds the game's random source
 * so that the first spin lands the scatters. The tests then read the SlotMachineModel: its free
 * spin count, its custom mechanics and the payline results of ResolveSpin on fixed stops.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class FreeSpinsTests
{
    // Tropical: three scatters, no wilds, no line; and line 10 (3 Lo_1 with a wild) with line 20 (4 Lo_3, no wild)
    static readonly int[] Scatters = { 27, 31, 22, 2, 4 };
    static readonly int[] WildWin = { 12, 1, 12, 8, 1 };

    // Tropical (free spins with multipliers and wilds multiplier) once the server's tuning came
    static SlotMachine PlayTropical()
    {
        Engine.Fresh();
        Engine.StartGame();
        Engine.Until(() => TuningDataManager.instance._tuningDataDownloaded);
        UiManager.instance.PlayTheme("Tropical");
        return SlotMachine.instance;
    }

    // Tropical after a spin whose stops land three scatters (the game's random source seeded 7)
    static SlotMachine FreeSpinsOnTropical()
    {
        SlotMachine machine = PlayTropical();
        Brain.instance._secureRnd = new UnityRandom(7);
        machine.Spin();
        // A hundred frames of 0.1 s, ten seconds of game time for the spin to end and the tier
        // choice to show.
        Engine.Frames(100, 0.1f);
        return machine;
    }

    [Fact]
    public void TheChosenTierSetsTheSpinsAndMultipliesWildWins()
    {
        SlotMachine machine = FreeSpinsOnTropical();
        SlotMachineModel model = machine._model;
        Assert.Equal(10, model._freeSpins);   // the theme's award, until a tier is chosen
        machine.Spin();
        // A spin while the tier choice is shown does nothing.
        Assert.False(machine.IsSpinningOrEndOfSpin);

        Assert.True(EngineHost.Click("x5x8x10"));
        Assert.Equal(15, model._freeSpins);
        Assert.Equal("15", machine._uiManagerSlotMachine._spinButtonText.text);
        Assert.Equal("You won 15 free spins!", SliderFreeSpins.instance._text.text);
        Dictionary<string, string> saved = Brain.instance.GetGenericKeyValueCollection()._values;
        // The tier chosen between spins is saved under its own key, not the starting option's key.
        Assert.False(saved.ContainsKey(PersistedDataChangeInfoCustomFreeSpinsMultiplier.STARTING_OPTION_KEY));
        Assert.True(saved.ContainsKey(PersistedDataChangeInfoCustomFreeSpinsMultiplier.BETWEEN_SPINS_OPTION_KEY));

        WildsMultiplier wilds = model.GetCustomMechanics<WildsMultiplier>();
        List<PaylineResult> results = model.ResolveSpin(WildWin, new SpinResultSummary());
        int x = wilds._wilds[0]._multiplier;
        Assert.True(wilds._triggered);
        Assert.Contains(x, new[] { 5, 8, 10 });
        Assert.Equal(5.0 / 20 * x, results.Find(r => r._paylineId == 9)._payOut);
        Assert.Equal(25.0 / 20, results.Find(r => r._paylineId == 19)._payOut);

        // a continuous tier changes the multipliers only
        model.GetCustomMechanics<FreeSpinsWithMultipliers>().SetContinuousOption(FreeSpinsWithMultipliers.Multipliers.x10x15x30);
        model.ResolveSpin(WildWin, new SpinResultSummary());
        Assert.Contains(wilds._wilds[0]._multiplier, new[] { 10, 15, 30 });
        Assert.Equal(15, model._freeSpins);
    }

    [Fact]
    public void EscapeInTheRoundKeepsItAndItsTierForTheReturn()
    {
        SlotMachine machine = FreeSpinsOnTropical();
        SlotMachineModel model = machine._model;
        EngineHost.PressKey(KeyCode.Escape);   // while the tier choice is shown
        // Two frames let the machine leave before the theme is played again.
        Engine.Frames(2);
        UiManager.instance.PlayTheme("Tropical");
        Assert.True(EngineHost.Click("x5x8x10"));

        EngineHost.PressKey(KeyCode.Escape);
        Engine.Frames(2);
        UiManager.instance.PlayTheme("Tropical");
        EngineHost.PressKey(KeyCode.Space);
        Engine.Frames(2);
        Assert.Equal(14, model._freeSpins);   // a free spin of the tier's 15
        Assert.Equal(FreeSpinsWithMultipliers.Multipliers.x5x8x10, model.GetCustomMechanics<FreeSpinsWithMultipliers>()._startingOption);
    }

    [Fact]
    public void ARetriggerGivesTheTiersSpinsAndLeavingUnloadsTheMechanics()
    {
        SlotMachine machine = PlayTropical();
        SlotMachineModel model = machine._model;
        using var log = new LogLines();
        model.Spin(Scatters);
        model.GetCustomMechanics<FreeSpinsWithMultipliers>().SetStartingOption(FreeSpinsWithMultipliers.Multipliers.x8x10x15);
        // The tier sets 13 spins in place of the theme's 10.
        Assert.Equal(13, model._freeSpins);
        model.Spin(Scatters);
        // Three more scatters during the round: 12 spins left after the spin plus 13 from the
        // tier, 25 in all.
        Assert.Equal(12 + 13, model._freeSpins);
        Assert.Contains("FreeSpnsWithMultipliers: retrigger : 13 with x8x10x15", log.Lines);

        UiManager.instance.GoBack();
        Assert.Empty(model._customMechanics);
        List<PaylineResult> results = model.ResolveSpin(WildWin, new SpinResultSummary());
        // With the mechanics unloaded, the wild line's multiplier is back to 1.
        Assert.Equal(1, results.Find(r => r._paylineId == 9)._multiplier);
    }
}

using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class WinShowTests
{
    // Rows top to bottom: line 2 (top row) pays Hi_1 x3, line 3 (bottom row) Hi_2 x3, three scatters.
    static readonly SymbolValue[][] Board =
    {
        new[] { SymbolValue.Hi_1, SymbolValue.Hi_1, SymbolValue.Hi_1, SymbolValue.Lo_2, SymbolValue.Lo_3 },
        new[] { SymbolValue.Lo_4, SymbolValue.Hi_Scatter, SymbolValue.Lo_5, SymbolValue.Hi_Scatter, SymbolValue.Hi_Scatter },
        new[] { SymbolValue.Hi_2, SymbolValue.Hi_2, SymbolValue.Hi_2, SymbolValue.Lo_3, SymbolValue.Lo_2 },
    };

    // The Tropical machine stopped on Board, as a spin leaves it.
    static List<PaylineResult> PlayBoard()
    {
        Engine.Fresh();
        Engine.StartGame();
        UiManager.instance.PlayTheme("Tropical");
        Engine.Frames(2);
        SlotMachine machine = SlotMachine.instance;
        for (int reel = 0; reel < 5; reel++)
        {
            machine._model._reels[reel]._strip = new[] { Board[0][reel], Board[1][reel], Board[2][reel] };
        }
        List<PaylineResult> results = machine._model.ResolveSpin(new int[5], new SpinResultSummary());
        foreach (SlotReelDistance reel in machine._reels)
        {
            reel.Stop();
        }
        return results;
    }

    [Fact]
    public void WinsShowAllThenEachLineInTurnLoopingWithTheDoneCallbackOnce()
    {
        List<PaylineResult> results = PlayBoard();
        Assert.Equal(new[] { 1, 2, -1 }, results.ConvertAll(r => r._paylineId));   // lines 2 and 3, the scatter
        using var log = new LogLines();
        PaylineController lines = PaylineController.instance;
        Assert.IsType<PaylineRageSpline>(lines);
        lines.AddDoneShowingResultsCallback(() => UnityEngine.Debug.Log("done"));
        lines.AddDoneShowingResultsCallback(() => UnityEngine.Debug.Log("done once"), true);
        SlotReelSymbol topLeft = SlotMachine.instance.GetSymbolForPosition(0, SlotReelModel.EXTRA_SYMBOLS_TOP);
        Vector3 topLeftAt = topLeft._t.position;

        lines.ShowPaylineResults(results);
        Engine.Frames(95);
        Assert.NotEqual(0f, topLeft._sprite.transform.localPosition.y);   // the first line's symbols hop
        Engine.Frames(60 * 8);
        List<string> shown = log.Lines.FindAll(l => l.StartsWith("InformationMessages: ") || l.StartsWith("done"))
            .ConvertAll(l => l.StartsWith("done") ? l : l.Substring(21, l.IndexOf(" pays") - 21));

        // the theme's 2 pulses each: all wins, each line alone (the first's first pulse without its
        // message), the first again, then the loop (its first pulse dropped: the first was just shown)
        Assert.Equal(new[] { "Line 2: 3 x Hi_1", "Line 3: 3 x Hi_2", "Scatter: 3 x Hi_Scatter", "Line 2: 3 x Hi_1", "Line 3: 3 x Hi_2",
            "Scatter: 3 x Hi_Scatter", "Line 2: 3 x Hi_1", "Line 3: 3 x Hi_2", "Line 3: 3 x Hi_2", "Scatter: 3 x Hi_Scatter",
            "Scatter: 3 x Hi_Scatter", "Line 2: 3 x Hi_1", "Line 2: 3 x Hi_1", "done once", "Line 2: 3 x Hi_1", "Line 3: 3 x Hi_2" }, shown.GetRange(0, 16));
        Assert.DoesNotContain("done", shown);

        lines.Hide();   // the sprites go back to their symbols' places; the symbols stay
        Assert.Equal(Vector3.zero, topLeft._sprite.transform.localPosition);
        Assert.Equal(topLeftAt, topLeft._t.position);
    }

    [Fact]
    public void WinsShowOnWithFewerAnimationPlacesThanWinningSymbols()
    {
        List<PaylineResult> results = PlayBoard();
        List<OffScreenCameras.SymbolPos> places = OffScreenCameras.instance._positions;
        places.RemoveRange(1, places.Count - 1);   // one place: Hi_1's animation takes it
        using var log = new LogLines();
        using var exceptions = new LogLines(LogType.Exception);

        PaylineController.instance.ShowPaylineResults(results);
        Engine.Frames(60 * 3);
        Assert.True(log.Has("Add symbol animation position to list."));
        Assert.True(log.Count("InformationMessages: Line 3: 3 x Hi_2") >= 2);
        Assert.Single(Object.FindObjectsOfType<SymbolAnimation>());   // Hi_2's and the scatter's are not kept
        Assert.Empty(exceptions.Lines);
    }

    [Fact]
    public void VectrosityLineParticlesLeaveTheSharedEmissionWithTheirLine()
    {
        List<PaylineResult> lines = PlayBoard().GetRange(0, 2);
        // Tropical's lines drawn by PaylineVectrosity, picked as SlotMachine.Load picks a theme's
        // _paylineRenderer (Egypt, which names it, pays ways and draws no lines)
        SlotMachine machine = SlotMachine.instance;
        foreach (PaylineController renderer in machine._paylineRenderers) renderer.gameObject.SetActive(renderer is PaylineVectrosity);
        PaylineController.instance = machine._paylineRenderers.Find(r => r is PaylineVectrosity);
        Engine.Frames(1);   // it starts hidden

        // each line's particles destroy themselves before its line ends; once the earlier lines
        // have ended, a line's particles alone emit at their full rate
        PaylineController.instance.ShowPaylineResults(lines);
        float alone = 0f;
        for (int i = 0; i < 60 * 6; i++)
        {
            Engine.Frames(1);
            PaylineFx[] fx = Object.FindObjectsOfType<PaylineFx>();
            if (fx.Length == 1) alone = Mathf.Max(alone, fx[0]._fx.emissionRate / fx[0]._emissionRate);
        }
        Assert.Equal(1f, alone);
    }

    [Fact]
    public void LinePointsRunThroughTheBoardsCellsWithAnEdgeEachSide()
    {
        List<PaylineResult> results = PlayBoard();
        Vector3 middle = SlotMachine.instance._reels[2]._t.position;   // reel 2, row 1

        var line = new PaylineSymbolPositions(results[0]);   // line 2: the top row
        Assert.Equal("r00000", line._string);
        Assert.Equal(7, line._positions.Length);
        Assert.Equal(new Vector3(middle.x - 2.5f * 140f, middle.y + 120f, 0f), line._positions[0]);
        for (int reel = 0; reel < 5; reel++)
        {
            Assert.Equal(new Vector3(middle.x + (reel - 2) * 140f, middle.y + 120f, 0f), line._positions[reel + 1]);
        }
        Assert.Equal(new Vector3(middle.x + 2.5f * 140f, middle.y + 120f, 0f), line._positions[6]);

        var scatter = new PaylineSymbolPositions(results[2]);
        Assert.Equal("s_1,1_3,1_4,1", scatter._string);
        Assert.Equal(new[] { new Vector3(middle.x - 140f, middle.y, 0f), new Vector3(middle.x + 140f, middle.y, 0f),
            new Vector3(middle.x + 280f, middle.y, 0f) }, scatter._positions);
    }

    [Fact]
    public void EachThemeDrawsItsWinsWithItsRendererAndTheNextSpinHidesThem()
    {
        Engine.Fresh();
        Engine.StartGame();
        GameSettings.instance._allThemesUnlocked = true;
        var renderers = new Dictionary<string, System.Type> { { "Tropical", typeof(PaylineRageSpline) },
            { "Underwater", typeof(PaylineMesh) }, { "Egypt", typeof(PaylineVectrosity) } };
        foreach (KeyValuePair<string, System.Type> theme in renderers)
        {
            UiManager.instance.PlayTheme(theme.Key);
            Engine.Frames(2);
            SlotMachine machine = SlotMachine.instance;
            PaylineController lines = PaylineController.instance;
            Assert.IsType(theme.Value, lines);
            Assert.DoesNotContain(machine._paylineRenderers, r => r != lines && r.gameObject.activeSelf);
            int spins = 0;
            do
            {
                machine.Spin();
                Engine.Frames(1);
                while (machine.IsSpinningOrEndOfSpin) Engine.Frames(1, 0.25f);
            }
            while (machine._model._lastResults.Count == 0 && ++spins < 40);
            Assert.NotEmpty(machine._model._lastResults);
            Assert.True(lines._go.activeSelf);
            Engine.Frames(20, 0.25f);

            machine.Spin();
            Assert.False(lines._go.activeSelf);
            while (machine.IsSpinningOrEndOfSpin) Engine.Frames(1, 0.25f);
            UiManager.instance.GoBack();
        }
    }
}

/*
 * Tests of the lobby's tiles as the game builds them on devices of different memory sizes.
 * StartLobby starts the game step by step, so that it can set the device memory and pad the
 * settings' theme list before the lobby is built. It then waits until the bundles of the locked
 * Underwater and Egypt themes are on disk. The tests then read the tiles' art, their locks and the
 * loading triggers, or click, scroll and press keys through EngineHost while frames run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LobbyTests : IDisposable
{
    readonly LogLines _log = new LogLines();

    public void Dispose()
    {
        _log.Dispose();
        // StartLobby sets the device memory on SystemInfo; resetting it to 0 gives the next test
        // this machine's memory unless it sets its own.
        SystemInfo.systemMemorySize = 0;
    }


    // Starts the game as the host does on a device with `memory` MB (0: this machine's), the
    // settings' themes made up to `themes` (as a longer settings file would list them).
    static UILobby StartLobby(int themes = 3, int memory = 0, int perColumn = 1)
    {
        Engine.Fresh();
        SystemInfo.systemMemorySize = memory;
        Engine.StartServer();
        new GameObject("GameLoadingManager").AddComponent<GameLoadingManager>();
        // One frame creates GameSettings, so the theme list and grid settings can change before
        // the lobby is built from them.
        Engine.Frames(1);
        var list = new List<SlotMachineLobbyConfig>(GameSettings.instance._themes);
        for (int i = list.Count; i < themes; i++)
        {
            SlotMachineLobbyConfig theme = new GameObject("config").AddComponent<SlotMachineLobbyConfig>();
            theme._id = "Theme" + i;
            list.Add(theme);
        }
        GameSettings.instance._themes = list.ToArray();
        GameSettings.instance._itemsPerColumn = perColumn;
        // Without this flag a promo tile would be added and the tile counts and trigger widths
        // below would not hold.
        GameSettings.instance._isSlotsVacation = true; // the themes' tiles only: no promo tile
        // Up to 600 frames for the game to finish loading with the changed settings.
        for (int i = 0; i < 600 && !Brain._fullyLoaded; i++) Engine.Frames(1);
        // the locked themes' bundles, fetched in the background from the start, are on disk first
        DownloadManager downloads = DownloadManager.instance;
        Engine.Until(() => downloads.IsThemeDownloaded("Underwater") && downloads.IsThemeDownloaded("Egypt"));
        return UILobby.instance;
    }

    static UITileNew Tile(string name) { return GameObject.Find(name).GetComponent<UITileNew>(); }

    [Fact]
    public void OneTilePerThemeInOrderWithTheSecondaryTriggerSizedByMemoryTier()
    {
        // Each case gives themes, memory in MB, tiles per column, the tier the lobby logs and the
        // trigger's width in cells; for example 600 MB is Medium, with a trigger 15 cells wide.
        foreach (var (themes, memory, perColumn, tier, cellsInTrigger) in new[] { (3, 1000, 1, "High", 6), (20, 600, 2, "Medium", 15), (20, 300, 1, "Low", 0) })
        {
            _log.Clear();
            UILobby lobby = StartLobby(themes, memory, perColumn);
            Assert.Contains(_log.Lines, l => l.StartsWith("UILobby: " + tier + " spec device in use, memory = " + memory));
            UITileNew[] tiles = lobby._tilesGrid.GetComponentsInChildren<UITileNew>();
            Assert.Equal(themes, tiles.Length);
            GridLayoutGroup grid = lobby._tilesGrid;
            // One cell plus its spacing, the distance from a tile to the next.
            Vector2 step = grid.cellSize + grid.spacing;
            for (int i = 0; i < themes; i++)
            {
                Assert.Equal(GameSettings.instance._themes[i]._id, tiles[i].name);
                // Tiles keep their sibling index in the settings' order.
                Assert.Equal(i, tiles[i]._siblingIndex);
            }
            // no promo tile in this game (vacation); a low-memory device keeps the screen's width
            float width = lobby._secondaryLoadingTrigger.GetComponent<BoxCollider2D>().size.x;
            // For example, on the High device with 6 cells the width is 6 * step.x; on the Low
            // device it is Brain._screenWidth.
            Assert.Equal(cellsInTrigger == 0 ? Brain._screenWidth : step.x * cellsInTrigger, width);
        }
    }

    [Fact]
    public void TilesGetArtEnteringTheLoadingTriggerAndLoseItLeavingAsTheLobbyScrolls()
    {
        // low memory: the screen-wide trigger; medium: the 15-tile secondary one, loaded by the queue
        foreach (int memory in new[] { 300, 600 })
        {
            UILobby lobby = StartLobby(30, memory);
            // the first build's secondary trigger waits for the lobby's promo pop-ups to be done
            for (int i = 0; i < 600 && memory >= 400 && !lobby._secondaryLoadingTrigger.gameObject.activeSelf; i++) Engine.Frames(1);
            Engine.Frames(60);
            // Whichever trigger is active decides which tiles hold art.
            Func<TileLoadingTrigger> trigger = () => lobby._loadingTrigger.gameObject.activeSelf ? lobby._loadingTrigger : lobby._secondaryLoadingTrigger;
            Action artOnlyInsideTrigger = () =>
            {
                Bounds area = trigger().GetComponent<BoxCollider2D>().bounds;
                int loaded = 0;
                foreach (UITileNew tile in lobby._tilesGrid.GetComponentsInChildren<UITileNew>())
                {
                    // Each tile holds its card exactly when its collider overlaps the trigger's
                    // area, and _tilesLoaded counts those cards.
                    Assert.Equal(tile.GetComponent<BoxCollider2D>().bounds.Intersects(area), tile._card != null);
                    loaded += tile._card != null ? 1 : 0;
                }
                Assert.Equal(loaded, lobby._tilesLoaded);
            };
            artOnlyInsideTrigger();
            Assert.NotNull(Tile("Tropical")._card);

            // A fast fling to the left moves the first tiles out of the trigger.
            lobby._scrollRect.velocity = new Vector2(-12000f, 0f);
            Engine.Frames(2);
            // While the lobby moves fast it decelerates at 0.05; once it has slowed it uses
            // 0.0001.
            Assert.Equal(0.05f, lobby._scrollRect.decelerationRate);
            Engine.Frames(300);
            Assert.Equal(0.0001f, lobby._scrollRect.decelerationRate);
            artOnlyInsideTrigger();
            Assert.Null(Tile("Tropical")._card);
            // the middle trigger names the tile at the screen's middle
            UITileNew centred = lobby._tilesGrid.GetComponentsInChildren<UITileNew>()[lobby._currentCenteredTheme];
            // 512 is the x a clicked tile is moved to in the next test; the centred tile lies
            // within 130 of it.
            Assert.InRange(centred.transform.position.x, 512f - 130f, 512f + 130f);
        }
    }

    [Fact]
    public void ClickingATileCentresItShowsTheLoadingOverlayPlaysItsMachineAndEscapeSlidesTheLobbyBackIn()
    {
        StartLobby();
        DataPersister.instance._data.unlockedMachines.Add("Underwater");
        // The save now lists Underwater as unlocked, and the tiles read that again so the click
        // can start it.
        UILobby.instance.ResetLockedStatus();
        UITileNew tile = Tile("Underwater");
        Assert.True(EngineHost.Click("Underwater"));
        Assert.Contains("*********** UILobby: SelectTheme: theme(Underwater) startPlaying(True)", _log.Lines);

        Engine.Frames(20);
        // Twenty frames bring the clicked tile to x 512.
        Assert.Equal(512f, tile.transform.position.x);
        ClassicLoadingAnimation overlay = UnityEngine.Object.FindObjectOfType<ClassicLoadingAnimation>();
        Assert.NotNull(overlay);
        Assert.Equal(UiState.SlotMachine, UiManager.instance._state);
        // Halfway through the loading overlay's bar while the state change runs and the lobby is
        // hidden.
        Assert.Equal(50f, overlay._rightProgressBar._value);
        Assert.True(UiManager.instance._inStateTransition);
        Assert.False(UILobby.instance.gameObject.activeSelf);

        Engine.Frames(100);
        Assert.Null(UnityEngine.Object.FindObjectOfType<ClassicLoadingAnimation>());
        Assert.False(UiManager.instance._inStateTransition);
        Assert.Null(tile._card);
        // Once the machine is up, every tile's art has been unloaded.
        Assert.Equal(0, UILobby.instance._tilesLoaded);

        EngineHost.PressKey(KeyCode.Escape);
        Engine.Frames(2);
        Assert.Equal(UiState.Lobby, UiManager.instance._state);
        Assert.True(UiManager.instance._enteringLobbyAnimationsPlaying);
        // The art starts below its place and slides up to zero over the lobby's entry.
        Assert.True(tile._artRoot.localPosition.y < 0f);
        Engine.Frames(120);
        Assert.NotNull(tile._card);
        Assert.Equal(Vector3.zero, tile._artRoot.localPosition);
        Assert.False(UiManager.instance._enteringLobbyAnimationsPlaying);
        // The lobby remembers the index of the theme that was played.
        Assert.Equal(1, UILobby.instance._lastThemeIndex);
    }

    [Fact]
    public void ALockedTileIsGreyAndSaysWhyItDoesNotStartUntilEveryThemeIsUnlocked()
    {
        StartLobby();
        UITileNew egypt = Tile("Egypt");
        Assert.True(egypt._locked && egypt._lockIcon.activeSelf);
        // A locked tile loads the grayed card.
        Assert.Equal("grayed", egypt._card.GetComponentInChildren<ThemeSelectorCard>().name);
        // tags from the settings' overrides: Egypt New and Jackpot, Underwater none
        Assert.Equal("tag_Jackpot", egypt._tags._secondary.sprite.name);
        Assert.False(Tile("Underwater")._tags._primary.gameObject.activeSelf);

        EngineHost.Click("Egypt");
        Engine.Frames(30);
        Assert.Equal(UiState.Lobby, UiManager.instance._state);
        Assert.Contains("UITileNew: Egypt is locked: it is not among the save's unlocked themes", _log.Lines);
        // The click on a locked tile logs its reason and never selects the theme.
        Assert.DoesNotContain(_log.Lines, l => l.Contains("SelectTheme: theme(Egypt)"));

        // every theme unlocked: the tile plays its unlock state (its mask unique id 3) and starts
        GameSettings.instance._allThemesUnlocked = true;
        UILobby.instance.ResetLockedStatus();
        Assert.False(egypt._locked || egypt._lockIcon.activeSelf);
        Assert.Equal(3, egypt._card.GetComponentInChildren<FCSymbolMask>()._uniqueId);
        EngineHost.Click("Egypt");
        Engine.Frames(30);
        Assert.Equal(UiState.SlotMachine, UiManager.instance._state);
    }
}

/*
 * Tests of the game's file downloads, each run against a freshly reset engine with its own data
 * folder. Each test calls Engine.Fresh, starts the server and often the whole game, and then runs
 * frames with Engine.Until until a condition holds. It then checks the log lines captured by _log,
 * the lobby and tile state, and the files in the data folder's cache. _log subscribes when the
 * test class is built and unsubscribes in Dispose, so it holds only the lines of the one test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class DownloadTests : IDisposable
{
    /// <summary>
    /// Paths relative to the server's version host and to the data folder's cache folder, as the
    /// download log lines and the cache checks below combine them.
    /// </summary>
    const string TropicalFile = "packages/6/tropical/tropical_standalone.unity3d";
    const string UnderwaterFile = "packages/6/underwater/underwater_standalone.unity3d";
    /// <summary>
    /// Built with the test instance, so it captures every line from the test's first Engine call
    /// onward.
    /// </summary>
    readonly LogLines _log = new LogLines();

    public void Dispose() { _log.Dispose(); }

    /// <summary>
    /// Clicks the Tropical tile, asserts the click hit it, and waits until the lobby locks for the
    /// start; the returned tile is the one whose download lock the tests inspect.
    /// </summary>
    static UITileNew ClickTropical()
    {
        Assert.True(EngineHost.Click("Tropical"));
        Engine.Until(() => UILobby.instance._locked);
        return GameObject.Find("Tropical").GetComponent<UITileNew>();
    }

    [Fact]
    public void AThemeNotOnDiskIsDownloadedBeforeItsMachineStartsAndTheNextStartTakesItFromTheCache()
    {
        // Kept so the second half can start the game again on the same folder and find the cached
        // bundle.
        string data = Engine.Fresh();
        Engine.StartGame();
        UITileNew tile = ClickTropical();
        Assert.True(tile._downloadLock.gameObject.activeSelf);
        Engine.Until(() => UiManager.instance._state == UiState.SlotMachine);
        // The lock's progress reaches 100 once the download has completed and the machine has
        // started.
        Assert.Equal(100f, tile._downloadLock.progress);
        Assert.Contains("DownloadFile: started download. " + RemoteSaves.VERSION_HOST + "/" + TropicalFile, _log.Lines);
        Assert.Contains("UITileNew: Tropical bundle loaded (3 assets)", _log.Lines);
        Assert.True(File.Exists(Path.Combine(data, "cache", TropicalFile)));

        _log.Clear();
        // Fresh resets all statics and makes a new folder; pointing persistentDataPath back at the
        // first folder makes this a restart that still has the first run's cache.
        Engine.Fresh();
        Application.persistentDataPath = data;
        Engine.StartGame();
        tile = ClickTropical();
        Assert.Contains("DownloadFile: already downloaded. source(Lobby) file(" + TropicalFile + ")", _log.Lines);
        Assert.False(tile._downloadLock.gameObject.activeSelf);
        Engine.Until(() => UiManager.instance._state == UiState.SlotMachine);
        // Only a started download of this file would fail the test; starts of other files may
        // still be logged.
        Assert.DoesNotContain(_log.Lines, l => l.StartsWith("DownloadFile: started download") && l.EndsWith(TropicalFile));
    }

    [Fact]
    public void ARequestForTheFileDownloadingJoinsItAnotherFileIsQueuedAndAFileOnDiskIsServedAtOnce()
    {
        Engine.Fresh();
        Engine.StartServer();
        // A bare DownloadManager on a server without the game, so no lobby or background downloads
        // add to its queue.
        DownloadManager downloads = new GameObject("DownloadManager").AddComponent<DownloadManager>();
        var calls = new List<string>();
        var statuses = new List<string>();
        // Each request gets callbacks tagged with its name, so the order of calls shows which
        // request was served and when.
        Func<string, DownloadRequestCallbackGroup> callbacks = name => new DownloadRequestCallbackGroup
        {
            _statusCb = percent => statuses.Add(name + " " + percent),
            _successCb = req => { calls.Add(name + " got " + req._filename); return true; }
        };

        DownloadRequest first = downloads.DownloadFile(TropicalFile, DownloadRequestSource.Dummy, callbacks("a"), DownloadFlags.AssetBundle);
        // A second request for the file being fetched returns the same request object, and its
        // callbacks join it.
        Assert.Same(first, downloads.DownloadFile(TropicalFile, DownloadRequestSource.Lobby, callbacks("b"), DownloadFlags.AssetBundle));
        DownloadRequest second = downloads.DownloadFile(UnderwaterFile, DownloadRequestSource.Promo, callbacks("c"), DownloadFlags.AssetBundle);
        Assert.Equal(new[] { "c 0" }, statuses);   // queued: its progress starts from empty
        // Tropical is the active download and is not in the queue; only the Underwater request
        // waits there.
        Assert.Equal(new[] { second }, downloads._queue.ToArray());

        Engine.Until(() => calls.Count == 3);
        Assert.Equal(new[] { "a got " + TropicalFile, "b got " + TropicalFile, "c got " + UnderwaterFile }, calls);
        // Two files, two downloads: the joined request of b started no download of its own.
        Assert.Equal(2, _log.Lines.FindAll(l => l.StartsWith("DownloadFile: started download")).Count);
        Assert.False(downloads.IsAnythingDownloading());

        downloads.DownloadFile(TropicalFile, DownloadRequestSource.Retry, callbacks("d"), DownloadFlags.AssetBundle);
        // calls[3] is checked with no frames run, so a file already in the cache is reported
        // during the DownloadFile call itself.
        Assert.Equal("d got " + TropicalFile, calls[3]);
    }

    [Fact]
    public void AFileInADeletedFolderIsDownloadedAgain()
    {
        // Where the promo's package lands in the cache after its first download.
        string promo = Path.Combine(Engine.Fresh(), "cache", DownloadManager.GetPromoPackageFilename("coin_sale"));
        Engine.StartServer();
        DownloadManager downloads = new GameObject("DownloadManager").AddComponent<DownloadManager>();
        int got = 0;
        // Counts each success; ++got is at least 1, so the callback always returns true.
        var callbacks = new DownloadRequestCallbackGroup { _successCb = req => ++got > 0 };
        downloads.DownloadPromo("coin_sale", DownloadRequestSource.Promo, callbacks);
        Engine.Until(() => got == 1);

        downloads.DeletePromoFolder();
        // After the folder is deleted the manager no longer reports the file, so the second
        // DownloadPromo must fetch it again.
        Assert.False(downloads.IsFileDownloaded(DownloadManager.GetPromoPackageFilename("coin_sale")));
        downloads.DownloadPromo("coin_sale", DownloadRequestSource.Promo, callbacks);
        Engine.Until(() => got == 2);
        Assert.True(File.Exists(promo));
    }

    [Fact]
    public void AFileMissingOnTheServerIsRetriedAfterARandomWaitThenTheErrorDialogShows()
    {
        Engine.Fresh();
        Engine.StartGame();
        // The server now answers requests for the Tropical content with 404, which the later log
        // line names.
        Engine.Server.MissingContent = "tropical";
        UITileNew tile = ClickTropical();
        Engine.Until(() => _log.Lines.Contains("DownloadFile: fail! file(" + TropicalFile + ")"));

        string retry = "DownloadFile: got next item off queue. file(" + TropicalFile + ") retries(1)";
        // Frames of one second each: after 4 s no retry has started, but one has by 16 s, so the
        // random wait falls between the two.
        Engine.Frames(4, 1f);
        Assert.DoesNotContain(retry, _log.Lines);
        Engine.Frames(12, 1f);
        Assert.Contains(retry, _log.Lines);

        // Frames of 20 s let the remaining retries run within Until's real-time limit.
        Engine.Until(() => !UILobby.instance._themeIsDownloading, 20f);
        // Six starts of the file: the first download and five retries, all answered 404.
        Assert.Equal(6, _log.Lines.FindAll(l => l.StartsWith("DownloadFile: started download") && l.EndsWith(TropicalFile)).Count);
        Assert.Contains("UITileNew: Tropical could not be downloaded: 404 Not Found", _log.Lines);
        Assert.Contains(_log.Lines, l => l.StartsWith("ShowDownloadingAndErrorDialog: GenericError, Error: Tropical Paradise could not be downloaded"));
        // After the failure the lobby unlocks, the tile's download lock hides and no machine
        // starts.
        Assert.False(UILobby.instance._locked);
        Assert.False(tile._downloadLock.gameObject.activeSelf);
        Assert.Equal(UiState.Lobby, UiManager.instance._state);
    }

    [Fact]
    public void ARequestTheQueueRefusesLeavesTheLobbyAsItWasSoTheNextClickPlays()
    {
        Engine.Fresh();
        Engine.StartServer().MissingContent = "underwater";
        Engine.StartGame();
        // the failing background download's retry runs as a theme download: no other theme is queued
        Engine.Until(() => _log.Lines.Contains("DownloadFile: got next item off queue. file(" + UnderwaterFile + ") retries(1)"), 1f);
        Assert.True(EngineHost.Click("Tropical"));
        // The refusal names the Lobby source and a retry count of 0 for this fresh request.
        Engine.Until(() => _log.Lines.Contains("DownloadFile: NOT QUEING! source(Lobby) file(" + TropicalFile + ") retries(0)"));
        // The refused request must not leave the lobby locked or the tile's download lock showing,
        // or the next click would not play.
        Assert.False(UILobby.instance._locked || GameObject.Find("Tropical").GetComponent<UITileNew>()._downloadLock.gameObject.activeSelf);

        Engine.Server.MissingContent = null;
        // With the content back, the background download's retry succeeds, and waiting for an idle
        // manager keeps the click from being refused again.
        Engine.Until(() => !DownloadManager.instance.IsAnythingDownloading(), 1f);
        ClickTropical();
        Engine.Until(() => UiManager.instance._state == UiState.SlotMachine);
        Assert.Contains("UiManager.PlayTheme: Lobby -> SlotMachine (Tropical)", _log.Lines);
    }

    [Fact]
    public void ACachedBundleThatDoesNotLoadIsDownloadedAgainAndTheMachineStartsOnceItHasLoaded()
    {
        string file = Path.Combine(Engine.Fresh(), "cache", TropicalFile);
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        // A file that is not an asset bundle sits where the cached Tropical bundle would be.
        File.WriteAllText(file, "junk");
        Engine.StartGame();
        ClickTropical();
        Engine.Until(() => _log.Lines.Contains("UITileNew: Tropical bundle loaded (3 assets)"));
        // Extra frames show that the machine is not started a second time after the bundle loads.
        Engine.Frames(120);
        // The failed load of the junk file is logged before the downloaded bundle loads.
        Assert.True(_log.Lines.IndexOf("could not load asset bundle. we should delete it and redownload.") < _log.Lines.IndexOf("UITileNew: Tropical bundle loaded (3 assets)"));
        // Exactly one PlayTheme line: the machine starts once, and only after the bundle has
        // loaded.
        string played = Assert.Single(_log.Lines, l => l.StartsWith("UiManager.PlayTheme"));
        Assert.Equal("UiManager.PlayTheme: Lobby -> SlotMachine (Tropical)", played);
        Assert.True(_log.Lines.IndexOf("UITileNew: Tropical bundle loaded (3 assets)") < _log.Lines.IndexOf(played));
    }
}

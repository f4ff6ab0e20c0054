/*
 * Drives the game against a local GameServer that each test starts and disposes at the end of its
 * using scope, and checks what passes between them. That covers the save reply that names the
 * player and brings server time and tuning, and the uploads of saves, errors, events and daily
 * actives. It also covers refused replies, a server save replacing a lost local one, offline
 * starts, social id links, gift claims, tournament ranks, and the hash checks on shared requests
 * and posts. Each test begins with StartGame, which points every request of that run at the test's
 * server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class ServerTests
{
    /// <summary>Starts the game as the host does, its servers being the stand-in at url.</summary>
    static void StartGame(string url, string dataDir = null)
    {
        // Engine.Fresh hands back a new data directory, so no earlier save is seen unless dataDir
        // is given.
        string dir = Engine.Fresh();
        if (dataDir != null)
        {
            // Only the player prefs are copied from the earlier directory, so the game sees the
            // same device but no local save; the third test relies on this to get the server's
            // save back.
            File.Copy(Path.Combine(dataDir, "playerprefs.txt"), Path.Combine(dir, "playerprefs.txt"));
            Application.persistentDataPath = dir; // same device, nothing else kept
        }
        // Both the WWW redirect and RemoteSaves take the same url, so the save, time, error and
        // event requests of this run reach the same server.
        WWW.RedirectBase = url;
        RemoteSaves.SetServerAddress(url);
        Engine.StartGame(withServer: false);
    }


    [Fact]
    public void SaveReplyGivesGuidTimeAndTuningThenSavesEventsErrorsAndDauReachTheServer()
    {
        using GameServer server = new GameServer().Start();
        StartGame(server.Url);
        // Waiting for the tuning download means the save reply has been handled, so the guid,
        // server time and seed checked below are already in place.
        Engine.Until(() => TuningDataManager.instance._tuningDataDownloaded);
        string guid = DataPersister.instance._data.guid;
        // The server keyed the guid it handed out by the device id, and the game's save holds that
        // same guid.
        Assert.Equal(guid, server.DeviceGuids[HelperMethods.DeviceId]);
        Assert.True(ServerTimeManager.instance._hasServerTime);
        // One draw from a fresh UnityRandom(424242) must match one from Brain's secure generator,
        // which shows the seed from the reply was applied.
        Assert.Equal(new UnityRandom(424242)._rand.Next(), Brain.instance._secureRnd._rand.Next());
        Engine.Frames(1);
        Assert.Null(TournamentDataManager._data); // a new player is below the tuning's tournaments level

        // The forced save and the two errors differ in how they are sent, yet the wait expects the
        // save stored and exactly 2 errors at the server.
        DataPersister.instance.SaveData(true);
        RemoteSaves.instance.UploadUserError("disk_error", "kept", false);
        RemoteSaves.instance.UploadUserError("LoadSave", "sent now");
        Engine.Until(() => server.Saves.ContainsKey(guid) && server.Errors.Count == 2);
        Assert.Contains(DateTime.UtcNow.ToString("yyyy-MM-dd ") + guid, server.DailyActives);

        // One frame of 11 seconds passes the event upload interval; the first event to arrive must
        // be startup_time carrying the player's guid.
        Engine.Frames(1, 11f);
        Engine.Until(() => server.Events.Count > 0);
        Assert.Equal("startup_time", (string)server.Events[0]["sub1"]);
        Assert.Equal(guid, (string)server.Events[0]["user"]["guid"]);

        using var log = new LogLines();
        // Pausing and resuming makes RemoteSaves ask for the server time again, which the log line
        // shows.
        EngineHost.Pause(true);
        EngineHost.Pause(false);
        Engine.Until(() => log.Has("RemoteSaves: server time"));
    }

    [Fact]
    public void AReplyWithAWrongHashIsRefusedAndTheGameGoesOn()
    {
        using GameServer server = new GameServer { BadHash = true }.Start();
        using var log = new LogLines();
        StartGame(server.Url);
        // With BadHash the server's replies fail the game's hash check; the refusal is logged and
        // the start goes on.
        Engine.Until(() => log.Has("RemoteSaves: refused the reply to save"));
        bool gotTime = false;
        // The time callback must not run when its reply is refused, so gotTime stays false.
        RemoteSaves.instance.GetServerTime(dt => gotTime = true);
        Engine.Until(() => log.Has("RemoteSaves: refused the reply to time"));
        Assert.False(gotTime);
        // With the save reply refused the player keeps an empty guid and no tuning, yet Brain
        // still reaches fully loaded.
        Assert.Equal(string.Empty, DataPersister.instance._data.guid);
        Assert.False(TuningDataManager.instance._tuningDataDownloaded);
        Assert.True(Brain._fullyLoaded);
    }

    [Fact]
    public void AServersNewerSaveReplacesTheLocalOneAndWithTheServerStoppedTheGameStartsAndSavesLocally()
    {
        string firstDir;
        using (GameServer server = new GameServer().Start())
        {
            StartGame(server.Url);
            // firstDir is reused twice: as the source of the prefs for the second start and as the
            // data directory of the offline start.
            firstDir = Application.persistentDataPath;
            Engine.Until(() => DataPersister.instance._data.guid.IsNotEmpty());
            DataPersister.instance._data.numCoins = 123456;
            DataPersister.instance.SaveData(true);
            string guid = DataPersister.instance._data.guid;
            // Once the server holds the save with 123456 coins, the second start on the same
            // device with an empty data directory must end up with that guid and those coins.
            Engine.Until(() => server.Saves.ContainsKey(guid));

            // the same device with its save gone: the server sends its save back
            StartGame(server.Url, firstDir);
            Engine.Until(() => DataPersister.instance._data.guid == guid);
            Assert.Equal(123456, (double)DataPersister.instance._data.numCoins);
        }

        using var log = new LogLines();
        // The Url of a GameServer that is never started gives an address nothing answers, so every
        // request fails to connect.
        string closed = new GameServer().Url;
        Engine.Fresh();
        // The offline start reads firstDir, where the first run's local save kept the 123456
        // coins.
        Application.persistentDataPath = firstDir;
        RemoteSaves.SetServerAddress(closed);
        Engine.StartGame(withServer: false);
        Assert.True(Brain._fullyLoaded);
        Assert.Equal(123456, (double)DataPersister.instance._data.numCoins);
        var linked = new List<RemoteSaves.RegisterSocialNetworkResponse>();
        // Linking a social id with no server reachable answers Error through the callback, and the
        // failed request is logged as a save failure.
        RemoteSaves.instance.RegisterSocialNetworkId("77", SocialNetworkType.Facebook, linked.Add);
        Engine.Until(() => log.Has("RemoteSaves: save failed: Cannot connect") && linked.Count == 1);
        Assert.Equal(RemoteSaves.RegisterSocialNetworkResponse.Error, linked[0]);
        // With the log file deleted, a plain SaveData writes it again even though the server can't
        // be reached.
        File.Delete(Path.Combine(firstDir, "Save_Log.exe"));
        DataPersister.instance.SaveData();
        Assert.True(File.Exists(Path.Combine(firstDir, "Save_Log.exe")));
    }

    [Fact]
    public void FacebookLinkGiftClaimAndTournamentRanksGoThroughTheServer()
    {
        using GameServer server = new GameServer(0, Path.Combine(AppContext.BaseDirectory, "GameServer", "tournaments-open.json")).Start();
        StartGame(server.Url);
        // The tournaments file is loaded by the server; the test waits until the server's welcome
        // gift is known to FreeGiftManager.
        Engine.Until(() => FreeGiftManager.instance._freeGifts.ContainsKey("welcome-gift"));
        string guid = DataPersister.instance._data.guid;

        using var log = new LogLines();
        // Setting the social user id makes the game register the current guid, which the server
        // then maps from "555".
        DataPersister.instance._FacebookUserId = "555";
        Engine.Until(() => log.Has("OnFbConnected: registered our current guid"));
        Assert.Equal(guid, server.SocialIds["555"]);
        // With the local guid swapped, registering the same id meets the server's mapping to
        // another guid and answers FoundExistingGuid; the real guid is put back before going on.
        DataPersister.instance._data.guid = "someone-else";
        var linked = new List<RemoteSaves.RegisterSocialNetworkResponse>();
        RemoteSaves.instance.RegisterSocialNetworkId("555", SocialNetworkType.Facebook, linked.Add);
        Engine.Until(() => linked.Count == 1);
        Assert.Equal(RemoteSaves.RegisterSocialNetworkResponse.FoundExistingGuid, linked[0]);
        DataPersister.instance._data.guid = guid;

        // The claim must reach the server, which then reports no more gifts, and the save records
        // the gift as claimed.
        FreeGiftManager.instance._freeGifts["welcome-gift"].ClaimGiftComplete(true, false);
        Engine.Until(() => log.Has("FreeGiftManager: gifts from the server: 0"));
        Assert.Contains("welcome-gift", server.ClaimedGifts[guid]);
        Assert.Contains("welcome-gift", DataPersister.instance._data.claimedGifts);

        // The rival's 900 points are set before the spin, so the ranks come back with the rival
        // first and the player second, scored as the normal points for a bet of 100.
        server.Scores["t1"] = new Dictionary<string, JObject> { ["rival"] = new JObject { ["g"] = "rival", ["s"] = 900.0, ["d"] = "" } };
        UiManager.instance.PlayTheme("Tropical");
        EngineHost.PressKey(KeyCode.Space); // a paid spin's points in the tuning's tournament
        Engine.Until(() => TournamentDataManager.instance._model._leaderboardRanks?.Length == 2);
        LeaderboardRank[] ranks = TournamentDataManager.instance._model._leaderboardRanks;
        Assert.Equal(new[] { "rival", guid }, Array.ConvertAll(ranks, r => r.g));
        Assert.Equal(TournamentDataManagerModel.GetNormalPointsForBet(100), ranks[1].s);
        Assert.StartsWith("Guest ", ranks[0].n);
        Assert.StartsWith("guest-", ranks[0].guestPicture);
    }

    [Fact]
    public void FacebookRequestsAndPostsValidateOnlyUnchanged()
    {
        using GameServer server = new GameServer().Start();
        StartGame(server.Url);
        // The request data is hashed into a pipe-separated csv; a request built from it is valid
        // only while both that text and the sender id match what was hashed.
        var data = new FacebookRequestData { _prizeType = TreasurePrizeType.CoinVariableAmount, _quantity = 500, _senderFbId = "42" };
        string csv = data.HashAndSerializeToCsv();
        Func<string, string, bool> valid = (text, from) => new FacebookRequest(new Dictionary<string, object>
        {
            { "id", "r1" }, { "created_time", "2024-01-01T00:00:00Z" }, { "data", text },
            { "from", new Dictionary<string, object> { { "name", "Ann" }, { "id", from } } },
        }).isValid;
        Assert.True(valid(csv, "42"));
        // Changing the quantity field from 500 to 900, or the sender from 42 to 43, breaks
        // validation.
        Assert.False(valid(csv.Replace("|500|", "|900|"), "42"));
        Assert.False(valid(csv, "43"));

        var post = new FacebookPost(TreasurePrizeType.CoinVariableAmount, 100, "share", DateTime.UtcNow);
        // SetHash seals the post's fields, so raising prizeAmount from 100 to 200 afterwards makes
        // ValidateMessage fail.
        post.SetHash();
        Assert.True(post.ValidateMessage());
        post.prizeAmount = 200;
        Assert.False(post.ValidateMessage());
    }
}

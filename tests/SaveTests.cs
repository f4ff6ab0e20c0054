using System.Collections.Generic;
using System.IO;
using System.Threading;
using JsonFx.Json;
using UnityEngine;
using Xunit;

/// <summary>
/// The player's data on disk, through DataPersister.Start as the game's start joins it.
/// </summary>
public class SaveTests
{
    static PersistedData Data { get { return DataPersister.instance._data; } }

    // A new process on the same persistentDataPath.
    static void Restart(string dir, bool quit = true)
    {
        if (quit) EngineHost.Quit();
        Engine.Fresh();
        Application.persistentDataPath = dir;
        Engine.StartGame();
    }

    [Fact]
    public void NewPlayerIsSavedAndLoadedAtTheNextStart()
    {
        string dir = Engine.Fresh();
        Engine.StartGame();
        Assert.Equal(GameSettings.instance.startCoins, (double)Data.numCoins);
        Assert.Equal(GameConsts.instance.START_KEYS, (float)Data.keyCount);
        Assert.Equal(1, (int)Data.xpLevel);
        Assert.Equal<string>(GameConsts.instance.INITIAL_THEMES, Data.unlockedMachines);
        // the load's forced upload opens the next server-save window
        Assert.InRange(DataPersister.instance.SecondsUntilNextServerSave(), 29f, 30f);

        Data.guid = "guid-1";   // as the server's reply names the player
        Data.numCoins = 4321;
        PersistedDataChangeInfoBonusWheel.AdvanceOneDay(Brain.instance);
        PersistedDataChangeInfoCustomFreeSpinsMultiplier.SetMultipliers(Brain.instance, FreeSpinsWithMultipliers.Multipliers.x3x5x8);
        DataPersister.instance.SaveData();
        Restart(dir);

        Assert.Equal("guid-1", Data.guid);
        Assert.Equal(4321, (double)Data.numCoins);
        Assert.Equal<string>(new[] { "bonus_wheel_advanced_day" }, Data.genericKeyValueCollection._values.Keys);   // free-spin options reset at load
    }

    [Fact]
    public void EditedSaveIsRefusedAndTheNewestGoodSlotLoads()
    {
        string dir = Engine.Fresh();
        Engine.StartGame();
        Data.guid = "guid-2";
        for (int coins = 100; coins <= 700; coins += 100)
        {
            Data.numCoins = coins;
            DataPersister.instance.SaveData();
        }
        string[] slots = Directory.GetFiles(dir, "Save_?.exe");
        Assert.Equal(5, slots.Length);
        string newest = System.Array.Find(slots, f => File.ReadAllText(f).Contains("\"numCoins\":700.0"));
        File.WriteAllText(newest, File.ReadAllText(newest).Replace("\"numCoins\":700.0", "\"numCoins\":999999.0"));
        Restart(dir);

        Assert.Equal(600, (double)Data.numCoins);   // the 6th save
    }

    [Fact]
    public void AServerSaveThatDoesNotLoadLeavesThePlayersOwn()
    {
        Engine.Fresh();
        Engine.StartGame();
        Engine.Until(() => Data.guid != "");   // the server names the player
        Data.numCoins = 4321;
        var damaged = Newtonsoft.Json.Linq.JObject.Parse(JsonWriter.Serialize(Data));
        damaged["numActions"] = 1000;
        lock (Engine.Server) Engine.Server.Saves[Data.guid] = "000000000000" + damaged.ToString(Newtonsoft.Json.Formatting.None);   // fails its checksum
        DataPersister.instance.SaveData(true);   // the reply sends the server's save back
        Engine.Until(() => DataPersister.instance._cloudSyncCount > 0);

        Assert.Equal(4321, (double)Data.numCoins);
    }

    [Fact]
    public void OldFormatSaveIsUpgraded()
    {
        string dir = Engine.Fresh();
        var old = new PersistedDataOld
        {
            guid = "old-guid", numCoins = 12345, xpLevel = 7, completedCollections = 2, collectionItemsReceived = 15,
            completedObjectives = new HashSet<int> { 5, 700, 702 },
        };
        old.SetHash();
        File.WriteAllText(Path.Combine(dir, "Save_Log.exe"), "{\"version\":40,\"fileId\":0}");
        File.WriteAllText(Path.Combine(dir, "Save_0.exe"), JsonWriter.Serialize(old));
        Engine.StartGame();

        Assert.True(DataPersister._upgradeFromOldSV);
        Assert.Equal("old-guid", Data.guid);
        Assert.Equal(12345, (double)Data.numCoins);
        Assert.Equal(7, (int)Data.xpLevel);
        Assert.Equal(5f, (float)Data.keyCount);   // 1 + 15 items - (4 + 7) for the two finished collections
        Assert.Equal<string>(new[] { "Tropical", "Underwater", "Egypt" }, Data.unlockedMachines);
        Assert.Equal<int>(new[] { 700, 702 }, Data.completedObjectives);
        Assert.Equal(65, DataPersister.instance._log.version);
        Assert.False(CrashReported());   // the upgrade's cache clean-up is no crash
    }

    [Fact]
    public void UncleanExitIsReportedAtTheNextStart()
    {
        string dir = Engine.Fresh();
        Engine.StartGame();
        Restart(dir, quit: false);
        Assert.True(CrashReported());

        Restart(dir);
        Assert.False(CrashReported());
    }

    // Whether the start's events at the server tell of a crash: polled until its startup event
    // is there, then a second more (the batches may arrive in either order).
    static bool CrashReported()
    {
        List<Newtonsoft.Json.Linq.JObject> events = Engine.Server.Events;
        for (int i = 0, after = 0; i < 500 && after < 50; i++)
        {
            Engine.Frames(1, 1f);   // events go up every 10 s
            Thread.Sleep(20);
            if (events.Exists(e => (string)e["sub1"] == "app_crash")) return true;
            if (events.Exists(e => (string)e["sub1"] == "startup_time")) after++;
        }
        return false;
    }

    [Fact]
    public void DiskErrorShowsTheErrorDialog()
    {
        string dir = Engine.Fresh();
        Engine.StartGame();
        FCDiskUtility disk = FCDiskUtility.instanceCache;   // the download cache the start made
        File.WriteAllText(Path.Combine(dir, "cache", "themes"), "a file where a folder is needed");

        Assert.False(disk.Add("themes/Tropical.bundle", new byte[] { 1 }));
        Assert.Equal(DownloadingAndErrorDialog.DialogState.GenericError, DownloadingAndErrorDialog.instance._dialogState);
        Assert.True(DownloadingAndErrorDialog.instance.gameObject.activeSelf);
    }
}

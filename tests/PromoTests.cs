/*
 * Tests of the promos that the save reply lists: their loading, the order of their pop-ups, their
 * segment rules and their effect on the lobby. Start resets the engine, can swap in the server's
 * promo list before the game starts, and waits until the PromoManager has checked, loaded and
 * downloaded the given number of promos. Info builds a PromoInfo that is inside its start and end
 * window. Its duration of 1 and retrigger time of 60 are the minutes that the seenPromoLog entries
 * below are measured against.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class PromoTests
{

    // starts the game with the server's promos (data.json's unless given) and waits for them to load
    static PromoManager Start(JArray promos = null, int loaded = 3)
    {
        Engine.Fresh();
        Engine.StartServer();
        // Swaps out the server's promo list before the save reply carries it.
        if (promos != null) Engine.Server.Data["promos"] = promos;
        Engine.StartGame();
        PromoManager manager = PromoManager.instance;
        // loaded is the promo count to wait for; an empty list needs 0.
        Engine.Until(() => manager._checkedPromos && manager._promos.Count == loaded && manager._allPromosDownloaded);
        return manager;
    }

    static PromoInfo Info(string id, string segment, int priority, string url)
    {
        // Started a day ago and ending a day ahead, so only the seen log decides whether it shows.
        return new PromoInfo { _id = id, _segmentName = segment, _priority = priority, _url = url, _startTime = DateTime.UtcNow.AddDays(-1),
            _endTime = DateTime.UtcNow.AddDays(1), _duration = 1, _retriggerTime = 60 };
    }

    [Fact]
    public void PromosFromTheSaveReplyLoadAndShowInTheLobbyInOrderEachCloseFiringTheEvent()
    {
        PromoManager manager = Start();
        Assert.Equal(new[] { "lobby_welcome", "unlock_underwater", "coin_sale" }, manager._promos.ConvertAll(p => p._id));
        // a new player's pop-ups wait until a machine has been played
        Assert.Null(UiManager.instance._currentFullScreenWindow);
        UiManager.instance.PlayTheme("Tropical");
        Engine.Frames(1);
        // Leaving the machine lets the lobby show the waiting pop-ups.
        UiManager.instance.GoBack();
        Engine.Until(() => UiManager.instance._currentFullScreenWindow != null);
        Assert.Contains(UILobby.instance._promoTile.GetComponentsInChildren<SpriteRenderer>(), r => r.name == "LobbyWelcomeTile(Clone)");

        var closed = new List<Promo>();
        manager._onPromoWindowClosed += p => closed.Add(p);
        foreach (string window in new[] { "LobbyWelcome(Clone)", "UnlockUnderwater(Clone)", "CoinSale(Clone)" })
        {
            Assert.Equal(window, UiManager.instance._currentFullScreenWindow.name);
            // One frame before each click so the window can take it.
            Engine.Frames(1);
            Assert.True(EngineHost.Click(window));
        }
        // After the last window closes, the event fires once more with null.
        Assert.Equal(new[] { "lobby_welcome", "unlock_underwater", "coin_sale", null }, closed.ConvertAll(p => p?._id));
        Assert.Null(UiManager.instance._currentFullScreenWindow);
        // the sale's prices were filled in from its combo, and its packages replace the store's
        var texts = new List<string>();
        foreach (CustomFont text in manager._promos[2].GetComponentsInChildren<CustomFont>(true)) texts.Add(text.name + " " + text._text);
        // The sale's prices and amounts as its texts show them after the combo filled them in.
        Assert.Equal(new[] { "Coins 120,000", "Vip 5", "Price 4.99", "WasPrice 4.99", "Bonus 100" }, texts);
        Assert.Equal("coinsale4_99", IAPManager.instance.GetPackageData()[0].sku);

        // the promo tile opens the sale again
        Assert.True(EngineHost.Click(UILobby.instance._promoTile.name));
        Assert.Equal("CoinSale(Clone)", UiManager.instance._currentFullScreenWindow.name);
    }

    [Fact]
    public void TheSaleOpenedBeforeAnyMachineReadsItsWasPriceInTheDevicesCultureAndAnErrorDialogShowsOverIt()
    {
        JArray promos = (JArray)JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "GameServer", "data.json")))["promos"];
        // The third promo is the sale; its first combo gets a struck-through price written with a
        // decimal point.
        promos[2]["_combos"][0]["_strikeThrough"] = "9.99";
        PromoManager manager = Start(promos);
        // a device with a decimal comma: the server's 9.99 still shows as 9.99
        CultureInfo culture = CultureInfo.CurrentCulture;
        try
        {
            // The culture is restored in finally, since the tests run one after another and the
            // next would read it.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            Assert.True(EngineHost.Click(UILobby.instance._promoTile.name));
            Engine.Frames(1);
        }
        finally { CultureInfo.CurrentCulture = culture; }
        // The server's 9.99 is read and then shown in the device's culture, with a comma.
        Assert.Contains(manager._promos[2].GetComponentsInChildren<CustomFont>(true), t => t.name == "WasPrice" && t._text == "9,99");

        // no machine played yet: the dialog still shows over the window
        Assert.Null(SlotMachine.instance);
        // The dialog needs no machine to show over the sale window.
        Brain.instance.ShowGenericErrorMessage("Error: test", null, "OK");
        Assert.True(DownloadingAndErrorDialog.instance.gameObject.activeSelf);
    }

    [Fact]
    public void AForcedPromoBeforeTheServersListIsRefusedAndOnceLoadedForcingClearsEveryDownloadedPromo()
    {
        Engine.Fresh();
        using var log = new LogLines();
        Engine.StartGame();
        PromoManager manager = PromoManager.instance;
        // Forced before the server's list has arrived, the promo is refused and the refusal is
        // logged.
        manager.ForcePromo("coin_sale", true, null);   // the server's list comes after a second
        Assert.True(log.Has("NO PROMOS LOADED IN CLIENT!"));

        Engine.Until(() => manager._promos.Count == 3 && manager._allPromosDownloaded);
        log.Clear();
        manager.ForcePromo("coin_sale", true, null);
        // Forcing a promo removes each of the three loaded ones, logging each removal.
        Assert.Equal(3, log.Lines.FindAll(l => l.StartsWith("Promo: ") && l.EndsWith(" removed")).Count);
        // the forced one loads again from its bundle on disk
        Engine.Until(() => manager._promos.Count == 1 && manager._promos[0]._id == "coin_sale");
    }

    [Fact]
    public void EachSegmentShowsItsFirstPromoByPriorityUnlessOneSeenWaitsToRetrigger()
    {
        PromoManager manager = Start(new JArray(), 0);
        // Lower priority numbers come first: a2 (1) beats a1 (2), b1 (1) beats b2 (2).
        PromoInfo[] promos = { Info("a1", "a", 2, "coin_sale"), Info("a2", "a", 1, "lobby_welcome"), Info("b1", "b", 1, "coin_sale"), Info("b2", "b", 2, "unlock_underwater") };
        Dictionary<string, DateTime> seen = PersistedDataLog.GetLog().seenPromoLog;
        // b1's instance (1 minute) is over and it waits 60 minutes to retrigger: segment b shows nothing
        seen["b1"] = DateTime.UtcNow.AddMinutes(-2);
        manager.StartCoroutine(manager.GotNewPromos(promos));
        Engine.Until(() => manager._promos.Count == 1 && manager._allPromosDownloaded);
        // Requests are keyed by id and segment; segment b has none, and b2 is not shown in place
        // of b1.
        Assert.Equal(new[] { "a2_a" }, new List<string>(manager._downloadRequests.Keys).ToArray());
        Assert.Equal("a2", manager._promos[0]._id);

        // Sixty-two minutes ago: the one-minute instance and the 60-minute wait are both over, so
        // b1 shows again.
        seen["b1"] = DateTime.UtcNow.AddMinutes(-62);
        manager.StartCoroutine(manager.GotNewPromos(promos));
        Engine.Until(() => manager._promos.Count == 2 && manager._allPromosDownloaded);
        Assert.Contains(manager._promos, p => p._id == "b1");
        // Showing b1 again writes a new seen time.
        Assert.True(seen["b1"] > DateTime.UtcNow.AddMinutes(-1));
    }

    [Fact]
    public void AThemeUnlockPromoOpensALockedThemeOnlyWhileItsInstanceIsActive()
    {
        PromoManager manager = Start();
        UITileNew tile = GameObject.Find("Underwater").GetComponent<UITileNew>();
        Assert.False(DataPersister.instance._data.IsMachineUnlocked("Underwater"));
        // While the promo is active, the tile is unlocked and the theme plays even though the save
        // does not list it.
        Assert.False(tile._locked);
        UiManager.instance.PlayTheme("Underwater");
        Assert.Equal(UiState.SlotMachine, UiManager.instance._state);
        Engine.Frames(1);
        UiManager.instance.GoBack();

        // its one-minute instance is over: refused at once, and the tile locks at the promo check
        // back in the lobby
        PersistedDataLog.GetLog().seenPromoLog["unlock_underwater"] = DateTime.UtcNow.AddMinutes(-2);
        UiManager.instance.PlayTheme("Underwater");
        Assert.Equal(UiState.Lobby, UiManager.instance._state);
        Engine.Until(() => !manager._promos.Exists(p => p._id == "unlock_underwater"));
        // Once the promo is gone the tile locks.
        Assert.True(tile._locked);
    }
}

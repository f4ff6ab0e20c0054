/*
 * Runs purchases through IAPManager after a full start: unpaid and timed-out purchases, a restore
 * with nothing owned, and paid purchases whose receipts are signed by an RSA key made inside the
 * test, its public half given to IapSignatureCheck. _successes and _fails collect the store
 * callbacks; xUnit makes a new class instance per test, so they start empty each time. Paid
 * purchases are followed through coins, save counters, the shady flag and the sys.payment event at
 * the collector, whose amount is in whole cents.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Xunit;

public class StoreTests
{
    readonly List<string> _fails = new List<string>();
    readonly List<string> _successes = new List<string>();

    // The game started as the host starts it, with the server stand-in: the store boots and, once
    // the save reply brings the tuning, its inventory is queried.
    IAPManager Started()
    {
        // Billing support is awaited before the callbacks are added, so each purchase below meets
        // a store that has booted.
        Engine.Fresh();
        Engine.StartGame();
        Engine.Until(() => IAPManager.instance._billingSupported);
        IAPManager.instance.AddCallbacks(_successes.Add, _fails.Add, null);
        return IAPManager.instance;
    }

    static PersistedData Save { get { return DataPersister.instance._data; } }

    static IAPPackageData Package(int index) { return IAPManager.instance.GetPackageDataByIndex(index); }

    /// <summary>
    /// The coins a package gives after the VIP model's adjustment; every expected coin total uses
    /// it.
    /// </summary>
    static double Coins(IAPPackageData package) { return package.FinalCoinAmount(Brain.instance._vipManagerModel); }

    static List<TrackingEvent> IapEvents(IAPPackageData package)
    {
        // One IAP tracking event with the package's sku and dollar price, passed with each
        // purchase.
        return new List<TrackingEvent> { new TrackingEvent { mmpName = "IAP", sku = package.sku, usd = package.dollarPrice } };
    }

    // the purchase data the store stand-in reports for its n-th order, signed with the test's key
    static string SignedOrder(RSA key, int order, string sku, out string json)
    {
        // The order names the player's guid as payload and puts order into both orderId and
        // purchaseToken, so each order number gives a different receipt; its UTF-8 bytes are
        // signed with SHA-1 and PKCS#1 v1.5 padding and returned in Base64, while json goes out
        // for a later re-check.
        json = "{\"orderId\":\"TEST.order." + order + "\",\"productId\":\"" + sku + "\",\"purchaseState\":0,\"developerPayload\":\""
            + Save.guid + "\",\"purchaseToken\":\"test-token-" + order + "\"}";
        return Convert.ToBase64String(key.SignData(Encoding.UTF8.GetBytes(json), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1));
    }

    [Fact]
    public void UnpaidPurchaseFailsWithNoCoinsAndTheStoreIsIdleAgain()
    {
        IAPManager iap = Started();
        double coins = Save.numCoins;

        // With no prepared success the purchase fails as not paid; the second Purchase is only
        // taken because the first left the store idle.
        iap.Purchase(Package(0), IapEvents(Package(0)));
        Engine.Frames(3);
        iap.Purchase(Package(1), IapEvents(Package(1)));   // the store is idle again
        Engine.Frames(3);

        Assert.Equal(2, _fails.Count);
        Assert.All(_fails, f => Assert.Contains("not paid", f));
        Assert.Empty(_successes);
        Assert.Equal(coins, (double)Save.numCoins);
        // A new save may have no owedSkus list at all, so null or empty both count as nothing
        // owed.
        Assert.True(Save.owedSkus == null || Save.owedSkus.Count == 0);
        Assert.Equal(0.0, Save.lifetimeUsdSpendVerified);
    }

    [Fact]
    public void RestoreWithNothingOwnedSaysNoPurchasesFound()
    {
        IAPManager iap = Started();
        iap.RestorePurchases();
        Engine.Frames(3);
        Assert.Equal("Restore Purchases Failed", DownloadingAndErrorDialog.instance._title);
        Assert.Contains("couldn't find any purchases", DownloadingAndErrorDialog.instance._internalError);
    }

    [Fact]
    public void StoreThatDoesNotAnswerIn30SecondsTimesOut()
    {
        IAPManager iap = Started();
        iap.Purchase(Package(0), IapEvents(Package(0)));
        Engine.Frames(1, 31f);   // Brain's waiter steps before the store's answer comes in that frame
        Assert.Equal("Store timeout.", _fails[0]);
    }

    [Fact]
    public void PaidPurchaseGivesGoodsOnceReachesTheCollectorAndARepeatedReceiptIsRefused()
    {
        IAPManager iap = Started();
        using RSA key = RSA.Create(2048);
        // The public half, as Base64 SubjectPublicKeyInfo, replaces the checker's key so receipts
        // signed in this test pass.
        IapSignatureCheck._publicKey = Convert.ToBase64String(key.ExportSubjectPublicKeyInfo());
        IAPPackageData package = Package(1);
        double coins = Save.numCoins;
        // The next purchase will succeed with the receipt for order 1 of this sku.
        GoogleIAB.SucceedNextPurchaseForTest(SignedOrder(key, 1, package.sku, out string json));

        iap.Purchase(package, IapEvents(package));
        Engine.Frames(5);

        Assert.Equal(new[] { package.sku }, _successes);
        Assert.Empty(_fails);
        Assert.Equal(coins + Coins(package), (double)Save.numCoins);
        Assert.Equal(1, Save.purchasedSkus[package.sku]);
        Assert.DoesNotContain(package.sku, Save.owedSkus);
        // Lifetime spend is a double, compared to 3 decimal places.
        Assert.Equal(package.dollarPrice, Save.lifetimeUsdSpendVerified, 3);
        Assert.Equal(1, Save.numPurchasesVerified);
        Assert.Contains((int)TrackingObjective.BoughtCoins, Save.completedObjectives);
        // The analytics device token is awaited before Flush, and then the collector is polled for
        // sys.payment.
        Engine.Until(() => Cymetec.AnalyticsService.Instance.DeviceToken != null);
        Cymetec.AnalyticsService.Instance.Flush();
        Engine.Until(() => Engine.Server.CollectorEvents.Exists(e => (string)e["Name"] == "sys.payment"));
        var payment = Engine.Server.CollectorEvents.Find(e => (string)e["Name"] == "sys.payment")["Parameters"];
        // amount_us is the price in whole cents, rounded, with the sku beside it.
        Assert.Equal(((int)Math.Round(package.dollarPrice * 100), package.sku), ((int)payment["amount_us"], (string)payment["game_sku"]));

        // the same signed receipt again
        var replay = new IapSignatureCheck();
        // The same json and signature, then the same order id, reach the fail callback and not the
        // success one; coins and spend stay put and the player is marked shady, though Verify
        // returns true.
        replay.Verify(json, SignedOrder(key, 1, package.sku, out json));
        var purchase = new GooglePurchase { productId = package.sku, orderId = "TEST.order.1" };
        Assert.True(replay.Verify(purchase, p => _successes.Add(p.productId), _fails.Add, IapEvents(package)));
        Assert.Single(_fails);
        Assert.Single(_successes);
        Assert.Equal(coins + Coins(package), (double)Save.numCoins);
        Assert.Equal(package.dollarPrice, Save.lifetimeUsdSpendVerified, 3);
        Assert.True(Save.shady);
    }

    [Fact]
    public void PaidPurchaseOf1999IsReportedAs1999Cents()
    {
        IAPManager iap = Started();
        using RSA key = RSA.Create(2048);
        IapSignatureCheck._publicKey = Convert.ToBase64String(key.ExportSubjectPublicKeyInfo());
        IAPPackageData package = iap.GetPackageDataBySku("coins19_99");   // 19.99 * 100 is 1998.99... in floating point
        GoogleIAB.SucceedNextPurchaseForTest(SignedOrder(key, 1, package.sku, out _));

        iap.Purchase(package, IapEvents(package));
        Engine.Frames(5);
        Engine.Until(() => Cymetec.AnalyticsService.Instance.DeviceToken != null);
        Cymetec.AnalyticsService.Instance.Flush();
        Engine.Until(() => Engine.Server.CollectorEvents.Exists(e => (string)e["Name"] == "sys.payment"));
        // Rounding 19.99 × 100 gives 1999, where truncating would give 1998.
        Assert.Equal(1999, (int)Engine.Server.CollectorEvents.Find(e => (string)e["Name"] == "sys.payment")["Parameters"]["amount_us"]);
    }

    [Fact]
    public void PaidPurchaseOfTheSalePackageWhileTheSaleIsActiveGivesTheSaleCoins()
    {
        IAPManager iap = Started();
        // The purchase waits for the coin store promo, so the sale is on when coinsale4_99 is
        // bought and Coins(sale) is read.
        Engine.Until(() => PromoManager.instance.GetCoinStorePromo() != null);
        using RSA key = RSA.Create(2048);
        IapSignatureCheck._publicKey = Convert.ToBase64String(key.ExportSubjectPublicKeyInfo());
        IAPPackageData sale = iap.GetPackageDataBySku("coinsale4_99");
        double coins = Save.numCoins;
        GoogleIAB.SucceedNextPurchaseForTest(SignedOrder(key, 1, sale.sku, out _));

        iap.Purchase(sale, IapEvents(sale));
        Engine.Frames(5);
        Assert.Equal(coins + Coins(sale), (double)Save.numCoins);
    }

    [Fact]
    public void BadSignatureGivesNothingAndThenPurchasesAreVerifiedFirst()
    {
        IAPManager iap = Started();
        using RSA key = RSA.Create(2048);
        IapSignatureCheck._publicKey = Convert.ToBase64String(key.ExportSubjectPublicKeyInfo());
        double coins = Save.numCoins;
        GoogleIAB.SucceedNextPurchaseForTest(SignedOrder(key, 1, Package(1).sku, out _));   // signed for another sku

        iap.Purchase(Package(0), IapEvents(Package(0)));
        Engine.Frames(5);
        // A receipt for another sku gives no coins and no verified purchase, and marks the player
        // shady.
        Assert.Equal(coins, (double)Save.numCoins);
        Assert.True(Save.shady);
        Assert.Equal(0, Save.numPurchasesVerified);

        // shady now: a purchase is verified before its success runs; a bad one fails
        _successes.Clear();
        // "AAAA" is no valid signature, so with the player shady the purchase fails before any
        // success runs.
        GoogleIAB.SucceedNextPurchaseForTest("AAAA");
        iap.Purchase(Package(0), IapEvents(Package(0)));
        Engine.Frames(5);
        Assert.Empty(_successes);
        Assert.Single(_fails);

        // A receipt signed for order 3 and the right sku then succeeds and adds the package's
        // coins once.
        GoogleIAB.SucceedNextPurchaseForTest(SignedOrder(key, 3, Package(0).sku, out _));
        iap.Purchase(Package(0), IapEvents(Package(0)));
        Engine.Frames(5);
        Assert.Equal(new[] { Package(0).sku }, _successes);
        Assert.Equal(coins + Coins(Package(0)), (double)Save.numCoins);
    }
}

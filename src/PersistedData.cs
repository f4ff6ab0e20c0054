/*
 * Defines the player's saved state and turns it into a single comma-joined string for hashing.
 * PersistedData keeps the coin, XP, VIP point and key values in CodeStage ObscuredTypes wrappers.
 * It seeds new players in SetupNewData and works out the start-of-play date with fallbacks. Its
 * GetHashMessage writes a fixed run of fields and then optional ones that appear only when set, so
 * the string depends on both the values and which optional fields are present. PersistedDataOld
 * has a different field layout, with collection and boost fields, plain numeric types and integer
 * machine ids, and builds its own hash message the same way.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Linq;
using ObscuredTypes = CodeStage.AntiCheat.ObscuredTypes;

[System.Serializable]
public class PersistedData : PersistedDataSaveFile
{
    public string guid;
    public DateTime updateDate;
    public int platform;
    public string fbUserId;
    public DateTime startedDate;
    [Obsolete]
    public DateTime createdDate;
    public int numSessions;
    public int numActions;
    public int numSpins;
    public ulong numChanges;
    public ObscuredTypes.ObscuredDouble xpAmount;
    public ObscuredTypes.ObscuredInt xpLevel;
    public ObscuredTypes.ObscuredDouble numCoins;
    public double numCoinsEver;
    public HashSet<int> completedObjectives;
    public Dictionary<string, int> purchasedSkus;
    public int numPurchases;
    public int numPurchasesVerified;
    public double lifetimeUsdSpendVerified;
    public int numFriends;
    public int bonusWheelSpinResult;
    public bool music;
    public bool sounds;

    // Stats
    public int bonusGamesPlayed;
    public int scatterMatches;
    public int bigWins;
    public int wins;
    public double totalCoinsBet;
    public double maxCoinsYesterday;
    public double maxCoinsToday;
    public double maxCoinsEver;

    // Claimed gifts
    public List<string> claimedGifts;

    // Version numbers.
    public int versionNumber = -1;
    public int clientGameVersion;
    public int gameVersion;

    public int lastReviewAppVersion;

    public DateTime lastDayPlayed;
    public int daysPlayedInARow;
    public int prizeWheelSpins;

    public string deviceId;
    public bool shady;
    public List<string> iapReceipts;
    public int iapRIdx;
    public Dictionary<string, DateTime> lastDynamicTuningActivationTime = new Dictionary<string, DateTime>();
    public Dictionary<string, int> dynamicTuningActivations = new Dictionary<string, int>();
    public List<int> timedActivityCounts;

    public HashSet<string> owedSkus;
    public List<string> sentGiftKeys;
    public List<DateTime> sentGiftDates;
    public List<string> claimedGiftKeys;
    public List<DateTime> claimedGiftDates;
    public int snFriendInvites;
    public string pendingClientGifts;

    public string lastAdId;
    public Dictionary<string, double> clawbackData;
    public GenericKeyValueCollection genericKeyValueCollection = new GenericKeyValueCollection();
    public ObscuredTypes.ObscuredFloat keyCount;

    public HashSet<string> unlockedMachines;

    public ObscuredTypes.ObscuredFloat vipPoints;
    public DateTime bct = DateTime.MinValue;
    public DateTime lastPurchaseDate;
    public string lastSku;
    public DateTime lastVipDecayAppliedDate;

    public DateTime vipAllThemesUnlockStart;
    public int vipAllThemesUnlockHours;

    public PromoAction[] passivePromoActions;
    public string gameId;

    public DateTime oocDate;
    public int utcTimeOffset;
    
    /// <summary>
    /// I shouldBe saving this in a smarter fashion if I add many more items!
    /// </summary>
    static public StringBuilder sb = new StringBuilder();

    /// <summary>
    /// The all-themes flag in GameSettings unlocks every id. Otherwise a null set means nothing is
    /// unlocked, and the id must be in unlockedMachines.
    /// </summary>
    public bool IsMachineUnlocked(string id)
    {
        if (GameSettings.instance._allThemesUnlocked)
            return true;

        if (unlockedMachines == null)
            return false;

        return unlockedMachines.Contains(id);
    }

    public override string GetGuid()
    {
        return guid;
    }

    public override string GetSaveInfo()
    {
        return string.Format(
            "level({0}) xp({1}) numActions({2}) numChanges({3}) guid({4})"
            , xpLevel
            , xpAmount
            , numActions
            , numChanges
            , guid
            );
    }

    /// <summary>
    /// An array cannot grow, so the action is added by copying into a list and back, which
    /// allocates a new array on each call. A null array becomes a one-element array, and duplicates
    /// are kept.
    /// </summary>
    public void AddPassivePromoAction(PromoAction action)
    {
        if (passivePromoActions == null)
        {
            passivePromoActions = new PromoAction[] { action };
            return;
        }

        var a = passivePromoActions.ToList();
        a.Add(action);
        passivePromoActions = a.ToArray();
    }

    /// <summary>
    /// Builds the text the save is checked by: a fixed sequence of comma-separated fields followed
    /// by optional ones that appear only when set. Several optional values are appended with no
    /// comma before them, so they run straight into the previous value. Adding, removing or
    /// reordering any Append changes the string for every existing save.
    /// </summary>
    public override string GetHashMessage()
    {
        sb.Length = 0;
        sb.Append(guid);
        bool newerThanV60 = true;
        sb.Append(",");
        sb.Append(versionNumber);

        // Chooses the format for xpAmount, the coin totals and the bet and max-coin figures. It is
        // "r" only when data is not loaded yet and the log version is below 63; otherwise it is
        // "F0", which rounds to whole numbers (1234.56 becomes "1235").
        var format = "r";
        if (!DataPersister.instance._loadedData && DataPersister.instance._log.version < 63)
            format = "r";
        else
            format = "F0";		// Janky temporary rounding fix
        sb.Append(",");
        sb.AppendSpecial(updateDate);
        sb.Append(",");
        sb.Append(platform);
        sb.Append(",");
        sb.Append(fbUserId);

        if (newerThanV60)
        {
            sb.Append(",");
            sb.AppendSpecial(startedDate);
        }

        sb.Append(",");
        // createdDate is still hashed even though it is marked Obsolete; removing it would change
        // the string.
        sb.AppendSpecial(createdDate);
        sb.Append(",");
        sb.Append(numSessions);
        if (newerThanV60)
        {
            sb.Append(",");
            sb.Append(numActions);
        }

        sb.Append(",");
        sb.Append(numSpins);
        sb.Append(",");
        sb.Append(xpAmount.ToString(format));
        sb.Append(",");
        // The cast makes the level append as a plain int.
        sb.Append((int)xpLevel);
        sb.Append(",");
        sb.Append(numCoins.ToString(format));
        sb.Append(",");
        sb.Append(numCoinsEver.ToString(format));
        sb.Append(",");
        sb.AppendSpecial(completedObjectives, !newerThanV60);
        sb.Append(",");
        sb.AppendSpecial(purchasedSkus);
        sb.Append(",");
        sb.Append(numPurchases);
        sb.Append(",");
        sb.Append(numFriends);
        sb.Append(",");
        sb.Append(music);
        sb.Append(",");
        sb.Append(sounds);
        sb.Append(",");
        sb.AppendSpecial(bct);
        sb.Append(",");
        sb.Append(bonusGamesPlayed);
        sb.Append(",");
        sb.Append(scatterMatches);
        sb.Append(",");
        sb.Append(bigWins);
        sb.Append(",");
        sb.AppendSpecial(claimedGifts);
        sb.Append(",");
        sb.Append(gameVersion);
        sb.Append(",");
        sb.Append(deviceId);

        // Added only when the date is set, and written directly after deviceId with no commas, so
        // deviceId, the date and a streak of 5 form one unbroken run.
        if (HelperMethods.IsSet(lastDayPlayed))
        {
            sb.AppendSpecial(lastDayPlayed);
            sb.Append(daysPlayedInARow);
        }

        // Only a true flag is written, as "True"; a false flag adds nothing.
        if (shady)
            sb.Append(shady);

        if (iapReceipts != null)
            sb.AppendSpecial(iapReceipts);

        if (timedActivityCounts != null)
            sb.AppendSpecial(timedActivityCounts);

        // For shits and giggles we are saving it here. V77
        sb.AppendSpecial(owedSkus, !newerThanV60);

        
        // V112
        sb.Append(totalCoinsBet.ToString(format));
        // totalCoinsBet, maxCoinsToday and maxCoinsYesterday are joined with no separators, so the
        // values 1200, 300 and 50 give "120030050".
        sb.Append(maxCoinsToday.ToString(format));
        sb.Append(maxCoinsYesterday.ToString(format));

        // These counters are appended only when nonzero or positive, again with no commas.
        if (bonusWheelSpinResult != 0)
            sb.Append(bonusWheelSpinResult.ToString());

        if (prizeWheelSpins > 0)
            sb.Append(prizeWheelSpins);

        if (iapRIdx > 0)
            sb.Append(iapRIdx);

        if (maxCoinsEver > 0)
            sb.Append(maxCoinsEver.ToString(format));

        if (lastReviewAppVersion > 0)
            sb.Append(lastReviewAppVersion);

        // From here on, each optional field that is present gets its own leading comma.
        if (sentGiftDates != null)
        {
            sb.Append(",");
            sb.AppendSpecial(sentGiftDates);
        }
        if (sentGiftKeys != null)
        {
            sb.Append(",");
            sb.AppendSpecial(sentGiftKeys);
        }

        if (claimedGiftDates != null)
        {
            sb.Append(",");
            sb.AppendSpecial(claimedGiftDates);
        }
        if (claimedGiftKeys != null)
        {
            sb.Append(",");
            sb.AppendSpecial(claimedGiftKeys);
        }

        if (snFriendInvites > 0)
        {
            sb.Append(",");
            sb.Append(snFriendInvites);
        }
        if (!string.IsNullOrEmpty(pendingClientGifts))
        {
            sb.Append(",");
            sb.Append(pendingClientGifts);
        }

        if (!string.IsNullOrEmpty(lastAdId))
        {
            sb.Append(",");
            sb.Append(lastAdId);
        }
        if (clawbackData != null && clawbackData.Count > 0)
        {
            sb.Append(",");
            sb.AppendSpecial(clawbackData);
        }

        // The obscured VIP points are cast to float both for the check and for the appended value.
        if ((float)vipPoints > 0)
        {
            sb.Append(",");
            sb.Append((float)vipPoints);
        }

        if (HelperMethods.IsSet(lastPurchaseDate))
        {
            sb.Append(",");
            sb.AppendSpecial(lastPurchaseDate);
        }

        if(HelperMethods.IsSet(lastVipDecayAppliedDate))
        {
            sb.Append(",");
            sb.AppendSpecial(lastVipDecayAppliedDate);
        }

        if(HelperMethods.IsSet(vipAllThemesUnlockStart))
        {
            sb.Append(",");
            sb.AppendSpecial(vipAllThemesUnlockStart);
        }
        if(vipAllThemesUnlockHours > 0)
        {
            sb.Append(",");
            sb.Append(vipAllThemesUnlockHours);
        }

        if ((float)keyCount > 0)
        {
            sb.Append(",");
            // Keys are stored as a float but hashed as the nearest int, so 2.6 is written as 3.
            sb.Append(Mathf.RoundToInt((float)keyCount));
        }

        // An empty set writes nothing, the same as a null set.
        if (unlockedMachines != null)
        {
            if(unlockedMachines.Count > 0)
            {
                sb.Append(",");
                sb.AppendSpecial(unlockedMachines, !newerThanV60);
            }
        }

        if (!newerThanV60 && lastDynamicTuningActivationTime != null && lastDynamicTuningActivationTime.Count > 0)
            sb.AppendSpecial(lastDynamicTuningActivationTime);

        if (!newerThanV60 && dynamicTuningActivations != null && dynamicTuningActivations.Count > 0)
            sb.AppendSpecial(dynamicTuningActivations);

        if (!newerThanV60 && genericKeyValueCollection != null && genericKeyValueCollection.Count > 0)
            sb.AppendSpecial(genericKeyValueCollection);

        // gameId comes last and only when it is non-empty; SetupNewData sets it for new records.
        if (gameId.IsNotEmpty())
        {
            sb.Append(",");
            sb.Append(gameId);
        }

        return sb.ToString();
    }

    /// <summary>
    /// Builds a record for a first-time player, with an empty guid. Starting coins come from
    /// GameSettings, and starting keys and initial themes come from Brain's GameConsts. numChanges
    /// starts at 1, and numCoinsEver matches the starting coins.
    /// </summary>
    static public PersistedData SetupNewData()
    {
        GameConsts gameConsts = Brain.instance._gameConsts;
        PersistedData data = new PersistedData();
        data.guid = string.Empty;
        data.deviceId = HelperMethods.DeviceId;
        data.platform = DataPersister.GetPlatform();
        data.gameId = "sv";

        data.numSessions = 0;
        // safe is true, so if server time is not known yet this falls back to device UTC instead
        // of throwing.
        data.startedDate = ServerTimeManager.instance.GetServerTimeUtcNow(true); // v191
        data.numChanges = 1;
        data.numCoins = GameSettings.instance.startCoins;
        data.numCoinsEver = data.numCoins;
        data.lastReviewAppVersion = 0;

        // Adding keys!
        data.keyCount = gameConsts.START_KEYS;

        data.numFriends = 0;
        data.maxCoinsEver = 0;
        data.maxCoinsToday = 0;
        data.maxCoinsYesterday = 0;

        data.xpLevel = 1;
        data.sounds = true;
        data.music = true;

        data.unlockedMachines = new HashSet<string>();
        // Each initial theme id is added to the set; repeated ids collapse because it is a
        // HashSet.
        gameConsts.INITIAL_THEMES.Map(a => data.unlockedMachines.Add(a));

        return data;
    }

    /// <summary>
    /// Stores the result of GetStartedPlayingDate, which also converts an already-set startedDate
    /// to UTC.
    /// </summary>
    public void FixStartedPlayingDate()
    {
        startedDate = GetStartedPlayingDate();
    }

	/// <summary>
	/// Prefers startedDate, then createdDate. If neither is set, it estimates one day per session
	/// back from server now (10 sessions gives ten days before now) and stores that in startedDate.
	/// That branch calls GetServerTimeUtcNow without safe, so it throws before server time is
	/// known. ToUniversalTime treats a Local or Unspecified date as local time.
	/// </summary>
	public DateTime GetStartedPlayingDate()
	{
        DateTime d = DateTime.MinValue;

        if(HelperMethods.IsSet(startedDate))
        {
            d = startedDate;
        }
        else if(HelperMethods.IsSet(createdDate))
        {
            d = createdDate;
        }
        else
        {
            d = ServerTimeManager.instance.GetServerTimeUtcNow(false).AddDays(-1d * numSessions);
            startedDate = d;
        }

        return d.ToUniversalTime();
	}

    /// <summary>
    /// Uses startedDate as stored, without the fallbacks. An unset value (DateTime.MinValue) makes
    /// the span reach back to year 1, so FixStartedPlayingDate has to run first. It throws if
    /// server time is not known yet.
    /// </summary>
    public TimeSpan GetTimeSinceStartedPlaying()
    {
        return ServerTimeManager.instance.GetServerTimeUtcNow(false).Subtract(startedDate);
    }

    public double GetDaysSinceStartedPlaying()
    {
        return GetTimeSinceStartedPlaying().TotalDays;
    }
}

/// <summary>
/// Holds the same save with collection and boost fields, plain numeric types and int machine ids;
/// its hash message always formats doubles with "r".
/// </summary>
[System.Serializable]
public class PersistedDataOld : PersistedDataSaveFile
{
    public string guid;
    public DateTime updateDate;
    public int platform;
    public string fbUserId;
    [Obsolete]
    public DateTime startedDate;
    public DateTime createdDate;
    public int numSessions;
    public int numActions;
    public int numSpins;
    public ulong numChanges;
    public double xpAmount;
    public int xpLevel;
    public double numCoins;
    public double numCoinsEver;
    public int collectionItemsReceived;
    public int completedCollections;
    public HashSet<int> completedCollectionItems;
    public HashSet<int> completedObjectives;
    public Dictionary<string, double> boosts;
    public Dictionary<string, int> purchasedSkus;
    public int numPurchases;
    public int numPurchasesVerified;
    public double lifetimeUsdSpendVerified;
    public int numFriends;
    public int bonusWheelSpinResult;
    public bool music;
    public bool sounds;

    // Stats
    public DateTime bct = DateTime.MinValue;
    public int bonusGamesPlayed;
    public int scatterMatches;
    public int bigWins;
    public int wins;
    public double totalCoinsBet;
    public double maxCoinsYesterday;
    public double maxCoinsToday;
    public double maxCoinsEver;
    public double totalBoostsConsumed;

    // Claimed gifts
    public HashSet<string> claimedGifts;

    // Version numbers.
    public int versionNumber = -1;
    public int clientGameVersion;
    public int gameVersion;

    public int lastReviewAppVersion;

    public DateTime lastDayPlayed;
    public int daysPlayedInARow;
    public int prizeWheelSpins;

    public string deviceId;
    public bool shady;
    public List<string> iapReceipts;
    public int iapRIdx;
    public Dictionary<string, DateTime> lastDynamicTuningActivationTime = new Dictionary<string, DateTime>();
    public Dictionary<string, int> dynamicTuningActivations = new Dictionary<string, int>();
    public List<int> timedActivityCounts;

    public HashSet<string> owedSkus;
    public List<string> sentGiftKeys;
    public List<DateTime> sentGiftDates;
    public List<string> claimedGiftKeys;
    public List<DateTime> claimedGiftDates;
    public int snFriendInvites;
    public string pendingClientGifts;

    public string lastAdId;
    public Dictionary<string, double> clawbackData;
    public GenericKeyValueCollection genericKeyValueCollection = new GenericKeyValueCollection();
    public int keyCount;

    public HashSet<int> unlockedMachines;

    public float vipPoints;
    public DateTime lastPurchaseDate;
    public DateTime lastVipDecayAppliedDate;

    public DateTime vipAllThemesUnlockStart;
    public int vipAllThemesUnlockHours;

    /// <summary>
    /// I shouldBe saving this in a smarter fashion if I add many more items!
    /// </summary>
    static public StringBuilder sb = new StringBuilder();

    /// <summary>
    /// Creates the collection when it is null, so callers always get an instance back.
    /// </summary>
    public GenericKeyValueCollection GetGKVC()
    {
        if (genericKeyValueCollection == null)
            genericKeyValueCollection = new GenericKeyValueCollection();

        return genericKeyValueCollection;
    }

    public override string GetGuid()
    {
        return guid;
    }

    public override string GetSaveInfo()
    {
        return string.Format(
            "level({0}) xp({1}) numActions({2}) numChanges({3}) guid({4})"
            , xpLevel
            , xpAmount
            , numActions
            , numChanges
            , guid
            );
    }

    /// <summary>
    /// Follows the same order as PersistedData.GetHashMessage, but inserts collectionItemsReceived,
    /// completedCollections, completedCollectionItems and boosts after the coin totals. It writes
    /// no gameId, keyCount or unlockedMachines entries.
    /// </summary>
    public override string GetHashMessage()
    {
        sb.Length = 0;
        sb.Append(guid);
        bool newerThanV60 = true;
        sb.Append(",");
        sb.Append(versionNumber);
        sb.Append(",");
        sb.AppendSpecial(updateDate);
        sb.Append(",");
        sb.Append(platform);
        sb.Append(",");
        sb.Append(fbUserId);

        if (newerThanV60)
        {
            sb.Append(",");
            sb.AppendSpecial(startedDate);
        }

        sb.Append(",");
        sb.AppendSpecial(createdDate);
        sb.Append(",");
        sb.Append(numSessions);
        if (newerThanV60)
        {
            sb.Append(",");
            sb.Append(numActions);
        }

        sb.Append(",");
        sb.Append(numSpins);
        sb.Append(",");
        sb.Append(xpAmount.ToString("r"));
        sb.Append(",");
        sb.Append(xpLevel);
        sb.Append(",");
        sb.Append(numCoins.ToString("r"));
        sb.Append(",");
        sb.Append(numCoinsEver.ToString("r"));
        sb.Append(",");
        sb.Append(collectionItemsReceived);
        sb.Append(",");
        sb.Append(completedCollections);
        sb.Append(",");
        sb.AppendSpecial(completedCollectionItems, !newerThanV60);
        sb.Append(",");
        sb.AppendSpecial(completedObjectives, !newerThanV60);
        sb.Append(",");
        sb.AppendSpecial(boosts);
        sb.Append(",");
        sb.AppendSpecial(purchasedSkus);
        sb.Append(",");
        sb.Append(numPurchases);
        sb.Append(",");
        sb.Append(numFriends);
        sb.Append(",");
        sb.Append(music);
        sb.Append(",");
        sb.Append(sounds);
        sb.Append(",");
        sb.AppendSpecial(bct);
        sb.Append(",");
        sb.Append(bonusGamesPlayed);
        sb.Append(",");
        sb.Append(scatterMatches);
        sb.Append(",");
        sb.Append(bigWins);
        sb.Append(",");
        sb.AppendSpecial(claimedGifts, !newerThanV60);
        sb.Append(",");
        sb.Append(gameVersion);
        sb.Append(",");
        sb.Append(deviceId);

        if (HelperMethods.IsSet(lastDayPlayed))
        {
            sb.AppendSpecial(lastDayPlayed);
            sb.Append(daysPlayedInARow);
        }

        if (shady)
            sb.Append(shady);

        if (iapReceipts != null)
            sb.AppendSpecial(iapReceipts);

        if (timedActivityCounts != null)
            sb.AppendSpecial(timedActivityCounts);

        // For shits and giggles we are saving it here. V77
        sb.AppendSpecial(owedSkus, !newerThanV60);


        // V112
        sb.Append(totalCoinsBet.ToString("r"));
        // As in PersistedData, these run together with totalCoinsBet with no separators.
        sb.Append(maxCoinsToday.ToString("r"));
        sb.Append(maxCoinsYesterday.ToString("r"));

        if (bonusWheelSpinResult != 0)
            sb.Append(bonusWheelSpinResult.ToString());

        if (prizeWheelSpins > 0)
            sb.Append(prizeWheelSpins);

        if (iapRIdx > 0)
            sb.Append(iapRIdx);

        if (maxCoinsEver > 0)
            sb.Append(maxCoinsEver.ToString("r"));

        if (lastReviewAppVersion > 0)
            sb.Append(lastReviewAppVersion);

        if (sentGiftDates != null)
        {
            sb.Append(",");
            sb.AppendSpecial(sentGiftDates);
        }
        if (sentGiftKeys != null)
        {
            sb.Append(",");
            sb.AppendSpecial(sentGiftKeys);
        }

        if (claimedGiftDates != null)
        {
            sb.Append(",");
            sb.AppendSpecial(claimedGiftDates);
        }
        if (claimedGiftKeys != null)
        {
            sb.Append(",");
            sb.AppendSpecial(claimedGiftKeys);
        }

        if (snFriendInvites > 0)
        {
            sb.Append(",");
            sb.Append(snFriendInvites);
        }
        if (!string.IsNullOrEmpty(pendingClientGifts))
        {
            sb.Append(",");
            sb.Append(pendingClientGifts);
        }

        if (!string.IsNullOrEmpty(lastAdId))
        {
            sb.Append(",");
            sb.Append(lastAdId);
        }
        if (clawbackData != null && clawbackData.Count > 0)
        {
            sb.Append(",");
            sb.AppendSpecial(clawbackData);
        }

        if (clawbackData != null && clawbackData.Count > 0)
        {
            sb.Append(",");
            sb.AppendSpecial(clawbackData);
        }

        // vipPoints is a plain float here, so it is compared and appended without a cast.
        if (vipPoints > 0)
        {
            sb.Append(",");
            sb.Append(vipPoints);
        }

        if (HelperMethods.IsSet(lastPurchaseDate))
        {
            sb.Append(",");
            sb.AppendSpecial(lastPurchaseDate);
        }

        if (HelperMethods.IsSet(lastVipDecayAppliedDate))
        {
            sb.Append(",");
            sb.AppendSpecial(lastVipDecayAppliedDate);
        }

        if (HelperMethods.IsSet(vipAllThemesUnlockStart))
        {
            sb.Append(",");
            sb.AppendSpecial(vipAllThemesUnlockStart);
        }
        if (vipAllThemesUnlockHours > 0)
        {
            sb.Append(",");
            sb.Append(vipAllThemesUnlockHours);
        }

        if (!newerThanV60 && lastDynamicTuningActivationTime != null && lastDynamicTuningActivationTime.Count > 0)
            sb.AppendSpecial(lastDynamicTuningActivationTime);

        if (!newerThanV60 && dynamicTuningActivations != null && dynamicTuningActivations.Count > 0)
            sb.AppendSpecial(dynamicTuningActivations);

        if (!newerThanV60 && genericKeyValueCollection != null && genericKeyValueCollection.Count > 0)
            sb.AppendSpecial(genericKeyValueCollection);

        return sb.ToString();
    }
}

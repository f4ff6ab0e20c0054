/*
 * Converts older save data into the current PersistedData layout. UpgradeFromOldSaveFile clears
 * old download directories and copies fields from PersistedDataOld one by one. It rebuilds the
 * unlocked machines from the initial themes plus the first completedCollections + 1 names of a
 * fixed ordered list, works out keyCount, and keeps only three completed objectives.
 * UpdateLastPlayedAndUnlockedThemes and UpdateLastDayPlayed are separate in-place fixes on an
 * existing PersistedData, and nothing here calls them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FC.SimpleJSON;
using CodeStage.AntiCheat.ObscuredTypes;

public static class Migrations
{
    // This is the order that the slot machines were unlocked on the server (for single unlocks)
    // Should never change, used by development & migrations
    private static List<string> _oldSVOrderedStringName = new List<string>
    {
        "Tropical",
        "Underwater",
        "Egypt",
        "Shipwreck",
        "Paris",
        "Fairy",
        "CircusOfWonders",
        "WildWest",
        "Vegas",
        "NorthPole",
        "Samurai",
        "RedRidingHood",
        "China",
        "Totem",
        "Sugar",
        "SnowWhite",
        "Olympus",
        "Stonehenge",
        "CountryFarm",
        "Atlantis",
        "Rome",
        "Camping",
        "Halloween",
        "Mayan",
        "Jurassic",
        "Thanksgiving",
        "Christmas",
        "TimesSquare",
        "Madagascar",
        "Venetian",
        "Speedway",
        "Dragon",
        "Gorilla",
        "Panda",
        "Jewel",
        "Oktoberfest",
        "HotChilli",
        "Jaguar",
    };
    
    /// <summary>
    /// Numeric entries become legacy theme names. A string that parses to an int in [0,
    /// SlotMachineThemeTypeLegacy.count) is replaced by that member's name, an out-of-range int
    /// such as "-1" is dropped, and non-numeric strings are kept. The HashSet merges duplicates, so
    /// "3" and the name of legacy value 3 end up as one entry.
    /// </summary>
    public static void UpdateLastPlayedAndUnlockedThemes( PersistedData data )
    {
        var unlockedMachines = new HashSet<string>();
        foreach ( string s in data.unlockedMachines )
        {
            {
                int slotThemeType = -1;
                if ( int.TryParse( s, out slotThemeType ) )
                {
                    if ( slotThemeType >= 0 && slotThemeType < (int)SlotMachineThemeTypeLegacy.count )
                    {
                        string themeName = ( (SlotMachineThemeTypeLegacy)slotThemeType ).ToString();
                        unlockedMachines.Add( themeName );
                    }
                }
                else
                {
                    unlockedMachines.Add( s );
                }
            }
        }
        // The set is replaced rather than edited in place because the old set is being enumerated
        // above, and changing it during foreach would throw.
        data.unlockedMachines = unlockedMachines;
    }

    /// <summary>
    /// Moves lastDayPlayed back one whole day when HelperMethods.IsSet accepts it, so noon becomes
    /// noon the day before. Running it twice moves the date back two days.
    /// </summary>
    public static void UpdateLastDayPlayed( PersistedData data )
    {
        if ( HelperMethods.IsSet( data.lastDayPlayed ) )
        {
            data.lastDayPlayed = data.lastDayPlayed.AddDays( -1 );
        }
    }
    
    /// <summary>
    /// Fields not assigned here keep whatever default PersistedData gives them.
    /// </summary>
    public static PersistedData UpgradeFromOldSaveFile( PersistedDataOld oldData )
    {
        // remove any old asset downloads, the .svo are for version v1.05
        FCDiskUtility p = FCDiskUtility.instanceCache ?? new FCDiskUtility( true );
        // The directory deletes happen before any data is copied.
        p.DeleteDirectory( "images" );
        p.DeleteDirectory( "packages" );
        
        // new save file, move the old data over
        PersistedData data = new PersistedData();

        // PDCore
        data.guid = oldData.guid;
        data.versionNumber = oldData.versionNumber;
        data.platform = oldData.platform;
        data.updateDate = oldData.updateDate;
        data.createdDate = oldData.createdDate;
        data.numSessions = oldData.numSessions;
        data.numActions = oldData.numActions;
        data.deviceId = oldData.deviceId;
        data.gameVersion = oldData.gameVersion;
        data.clientGameVersion = oldData.clientGameVersion;

        // PDEconomy
        data.numCoins = oldData.numCoins;
        data.numCoinsEver = oldData.numCoinsEver;
        data.maxCoinsEver = oldData.maxCoinsEver;
        data.maxCoinsToday = oldData.maxCoinsToday;
        data.maxCoinsYesterday = oldData.maxCoinsYesterday;
        data.xpLevel = oldData.xpLevel;
        data.vipPoints = oldData.vipPoints;
        data.vipAllThemesUnlockStart = oldData.vipAllThemesUnlockStart;
        data.vipAllThemesUnlockHours = oldData.vipAllThemesUnlockHours;
        data.lastVipDecayAppliedDate = oldData.lastVipDecayAppliedDate;

        // If a particular machine is unlocked, it should be displayed
        // Initial machines should be added no matter what
        var initialMachines = GameConsts.instance.INITIAL_THEMES;
        // Starts from a fresh set instead of oldData's list, so only the initial themes and the
        // collection-based unlocks below are carried over.
        data.unlockedMachines = new HashSet<string>();
        for ( int i = 0; i < initialMachines.Count; ++i )
        {
            data.unlockedMachines.Add( initialMachines[i] );
        }
        
        // With completedCollections 2 and collectionItemsReceived 15, keyCount is 1 + (15 - (4 + 1
        // * 7)) = 5. With 0 collections and 15 items, keyCount is 16. Too few received items push
        // the first branch below 1; for example, 2 collections with 5 items gives -5.
        if ( oldData.completedCollections > 0 )
        {
            // The client received an extra key count the first time, ignore it
            data.keyCount = 1 + ( oldData.collectionItemsReceived - ( 4 + ( ( oldData.completedCollections - 1 ) * 7 ) ) );
        }
        else
        {
            data.keyCount = 1 + oldData.collectionItemsReceived;
        }
        
        // If completedCollections = 0, we want to unlock the next SV
        // so (0 .. completedCollections) is correct
        for ( int i = 0; i <= oldData.completedCollections; ++i )
        {
            // Stream-lined previous code format ( i.e. from UnlockSingle to UnlockSix )
            if ( i < _oldSVOrderedStringName.Count && !data.unlockedMachines.Contains( _oldSVOrderedStringName[ i ] ) )
            {
                // The loop bound is inclusive, so completedCollections 2 adds the first three
                // names (Tropical, Underwater and Egypt). The Count check stops at the 38 listed
                // names.
                data.unlockedMachines.Add( _oldSVOrderedStringName[ i ] );
            }
        }
        
        // Copied unchanged; this method does not apply UpdateLastDayPlayed.
        data.lastDayPlayed = oldData.lastDayPlayed;
        data.daysPlayedInARow = oldData.daysPlayedInARow;
        data.numSpins = oldData.numSpins;
        data.bonusGamesPlayed = oldData.bonusGamesPlayed;
        data.scatterMatches = oldData.scatterMatches;
        data.wins = oldData.wins;
        data.bigWins = oldData.bigWins;
        data.totalCoinsBet = oldData.totalCoinsBet;
        
        // The variables left here could have been part of the log originally. Leaving them as long
        // as we are not using arbitary serialization/toFields.
        // PDProfile
        data.music = oldData.music;
        data.sounds = oldData.sounds;
        
        // PDSocial
        data.fbUserId = oldData.fbUserId;
        data.snFriendInvites = oldData.snFriendInvites;
        data.numFriends = oldData.numFriends;

        // Purchase
        data.numPurchases = oldData.numPurchases;
        data.numPurchasesVerified = oldData.numPurchasesVerified;
        data.iapReceipts = oldData.iapReceipts;
        data.iapRIdx = oldData.iapRIdx;
        data.owedSkus = oldData.owedSkus;
        data.shady = oldData.shady;
        data.purchasedSkus = oldData.purchasedSkus;
        data.lifetimeUsdSpendVerified = oldData.lifetimeUsdSpendVerified;
        data.lastPurchaseDate = oldData.lastPurchaseDate;

        // PDTracking
        data.bct = oldData.bct;

        // Reviewing
        data.lastReviewAppVersion = oldData.lastReviewAppVersion;

        // Dynamic tuning
        data.lastDynamicTuningActivationTime = oldData.lastDynamicTuningActivationTime;
        data.dynamicTuningActivations = oldData.dynamicTuningActivations;

        data.completedObjectives = new HashSet<int>();
        // Only objectives 700, 701 and 702 survive the upgrade, and every other completed ID is
        // dropped.
        if ( oldData.completedObjectives.Contains( 700 ) )
        {
            data.completedObjectives.Add( 700 );
        }
        if ( oldData.completedObjectives.Contains( 701 ) )
        {
            data.completedObjectives.Add( 701 );
        }
        if ( oldData.completedObjectives.Contains( 702 ) )
        {
            data.completedObjectives.Add( 702 );
        }

        data.lastAdId 					= oldData.lastAdId;
        data.clawbackData 				= oldData.clawbackData;
        data.genericKeyValueCollection 	= oldData.genericKeyValueCollection;

        return data;
    }
}

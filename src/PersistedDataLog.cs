/*
 * Holds a serializable set of non-critical client state: counters, promo and review bookkeeping,
 * notification timers, win-notification data and dynamic-tuning counts. The fields are plain
 * public values with defaults set where they are declared. GetLog returns the instance held by
 * DataPersister, or null when there is none.
 */
using System;
using System.Collections.Generic;

// This class holds variables that are okay to fail but aren't worth the signature penalty. It is easier
// to fail here than writing the 'valid' cpp lib designation.
// Nothing inside should be system critical. Any wrong values passed back could be overwritten by
// persisted values (which could happen anyway).
[Serializable]
public class PersistedDataLog
{
	public int numActions = 0;
	public int fileId = 0;
	public int version;

    public bool playedTournament = false;
	public bool seenTournamentUnlockedDialog = false;

    /// <summary>
    /// DateTime.MinValue is the default for the time fields in this class and stands for no time
    /// recorded yet.
    /// </summary>
    public DateTime canSelectAgeAgainTime = DateTime.MinValue;
    public DateTime fbConxNextTime = DateTime.MinValue;
    public int fbTries = 0;
    public int nextOptionalVersionForDialog = 0;
    public string firstName;

    public string lastPromoId;
    public DateTime lastPromoSeenTime = DateTime.MinValue;
    public int lastPromoSeenTimes = 0;
    /// <summary>
    /// These promo lists and purchasedPromos start as null, unlike seenPromoLog, so readers must
    /// handle null before using them.
    /// </summary>
    public List<string> lastPromoIdL = null;
    public List<DateTime> lastPromoSeenTimeL = null;
    public List<int> lastPromoSeenTimesL = null;
    public List<DateTime> firstPromoSeenTimeL = null;
    public HashSet<string> purchasedPromos = null;

    public Dictionary< string, DateTime > seenPromoLog = new Dictionary< string, DateTime >(); // "promoCtry"=time

    public Dictionary<string, int> betAmounts;
    public string lastSlotMachine;
    public DateTime lastSendFeedback = DateTime.MinValue;
    public DateTime nextDauDate = DateTime.MinValue;
    public int memoryWarnings = 0;
    public int ratedApp = 0;
    public DateTime lastReviewAppTime = DateTime.MinValue;
    public int currentReviewAppInterval = 0;
    public bool notifications = true;
    public bool alreadySeenThisVersionReviewScreen = false;

    public IncentivizedPush.IncentivizedPushStatus incPuStatus;
    public int incPuSeenCount = 0;
    public DateTime incPuSeenTime = DateTime.MinValue;

    public DateTime giftBoxAdLastShownTime = DateTime.MinValue;
    public DateTime lastVipSyncShown = DateTime.MinValue;
    public int numVipSyncShown = 0;
    public DateTime lastVipDecayShown = DateTime.MinValue;

    /// <summary>
    /// Defaults to true, so a new log treats the age gate screen as already seen.
    /// </summary>
    public bool seenAgeGateScreen = true;
    public bool allThemesUnlocked = false;

    public List<WinNotif> winNotifs = null;
    public Dictionary< string, double > jackpotAmounts = null;
    public Dictionary< string, string > jackpotThemeToKey = null;
    /// <summary>
    /// default(DateTime) is equal to DateTime.MinValue, which matches the other unset times.
    /// </summary>
    public DateTime newestWinNotifTimestamp = default( DateTime );
    public int winNotifTier = 0;
    public DateTime lastTierReset = default( DateTime );

    public Dictionary<string, System.DateTime> lastDynamicTuningActivationTime = new Dictionary<string, System.DateTime>();
    public Dictionary<string, int> dynamicTuningActivations = new Dictionary<string, int>();

    /// <summary>
    /// These two start at non-zero values in a fresh log.
    /// </summary>
    public int defaultTournamentLevel = 7;
    public int serverTypeOverride = 3;

    /// <summary>
    /// Returns null both when DataPersister has no instance and when it has no log yet, so every
    /// caller needs a null check.
    /// </summary>
    public static PersistedDataLog GetLog()
    {
        if ( DataPersister.instance != null && DataPersister.instance._log != null )
        {
            return DataPersister.instance._log;
        }
        return null;
    }
}

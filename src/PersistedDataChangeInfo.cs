/*
 * Defines the request payloads for changes to persisted player data, each built on
 * PersistedDataChangeInfoBase, which holds an async flag, a change id, free-form user data and an
 * empty PrepareChange hook. Most constructors set _isAsync to false. The gift payload and the
 * mini-game base set it to true, and the Pachinko and ProgressivePick payloads keep that value.
 * Several classes also carry static helpers that set or remove flags in the brain's generic
 * key-value collection rather than on the payload. PersistedDataChangeResult carries a change's
 * outcome: success, error texts, change id and change count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;

// Change Id's that are send from the server
public class PersistedDataChangeInfoBase
{
    /// <summary>
    /// Zero means success and the negative values mark the other outcomes, with RESULT_UNSET below
    /// every other code.
    /// </summary>
    public const int RESULT_UNSET = -5;
    public const int RESULT_OOS = -4;
    public const int RESULT_RETRY = -3;
    public const int RESULT_SUCCESS = 0;

    /// <summary>
    /// Defaults to false, and subclasses set it in their constructors.
    /// </summary>
    public bool _isAsync;
    public ulong _cid;
    public string _userData;

    // All sub classes should override this so that any last minute changes can be applied to the request before they are locked down and backed up
    public virtual void PrepareChange() {}
}

public class PersistedDataChangeInfoChecksum : PersistedDataChangeInfoBase
{
    public string _checksum;

    public PersistedDataChangeInfoChecksum()
        :base()
    {
        _isAsync = false;
    }
}

public class PersistedDataChangeResult
{
    public bool _success;
    public string _clientError;
    public string _internalError;
    public ulong _changeId;
    public int _numChanges;
}

public class PersistedDataChangeInfoAdminTool : PersistedDataChangeInfoBase
{
    public Action _action;
    public DateTime _actionTime;
    public int _keysAmount;
    public int _maxCollectionWindowId;

    public enum Action
    {
        NextTheme,
        IncreaseVipLevel,
        AddKeys,
        ResetKeys,
    }

    public PersistedDataChangeInfoAdminTool()
        : base()
    {
        _isAsync = false;
    }
}

public class PersistedDataChangeInfoBonusWheel : PersistedDataChangeInfoBase
{
    /// <summary>
    /// AdvanceOneDay stores true under this key and RecetAdvance removes it, so the flag lives in
    /// the brain's collection, not on the payload.
    /// </summary>
    private const string ADVANCE_ONE_DAY_KEY = "bonus_wheel_advanced_day";

    // Outgoing
    public TreasurePrizeType _boostType;
    public int _numSlices;
    public DateTime _spinningTime;
    public TimeSpan _timeOffset;
    public bool _fbLoggedIn;
    public int _numFriends;

    public PersistedDataChangeInfoBonusWheel()
        : base()
    {
        _isAsync = false;
    }

    public static void AdvanceOneDay(Brain brain)
    {
        brain.GetGenericKeyValueCollection().Set(ADVANCE_ONE_DAY_KEY, true);
    }

    public static void RecetAdvance(Brain brain)
    {
        brain.GetGenericKeyValueCollection().Remove(ADVANCE_ONE_DAY_KEY);
    }
}

public class PersistedDataChangeInfoClawback: PersistedDataChangeInfoBase
{
    public FreeGifts _gift;
    public bool _isTournament;
    public float _usdPrice;

    public PersistedDataChangeInfoClawback()
        : base()
    {
        _isAsync = false;
    }
}

public class PersistedDataChangeInfoCustomFreeSpinsMultiplier : PersistedDataChangeInfoBase
{
    /// <summary>
    /// These keys are static fields, not constants, so other code can reassign them.
    /// </summary>
    public static string STARTING_OPTION_KEY = "free_spins_with_multiplier_starting_option";
    public static string BETWEEN_SPINS_OPTION_KEY = "free_spins_multiplier_between_spins_option";

    public FreeSpinsWithMultipliers.Multipliers _multipliers;

    /// <summary>
    /// The same multipliers object is stored under both keys.
    /// </summary>
    public static void SetMultipliers(Brain brain, FreeSpinsWithMultipliers.Multipliers multipliers)
    {
        GenericKeyValueCollection dict = brain.GetGenericKeyValueCollection();

        dict.Set(STARTING_OPTION_KEY, multipliers);
        dict.Set(BETWEEN_SPINS_OPTION_KEY, multipliers);
    }


    /// <summary>
    /// Only the starting key is removed; the between-spins value stays in the collection.
    /// </summary>
    public static void ResetMultipliers(Brain brain)
    {
        GenericKeyValueCollection dict = brain.GetGenericKeyValueCollection();

        dict.Remove(STARTING_OPTION_KEY);
    }
}

public class PersistedDataChangeInfoDailyGift : PersistedDataChangeInfoBase
{
    public DateTime _collectionTime;
    public TimeSpan _timeOffset;

    public PersistedDataChangeInfoDailyGift()
        : base()
    {
        _isAsync = false;
    }
}

public class PersistedDataChangeInfoFacebook : PersistedDataChangeInfoBase
{
    public Action _action;
    public DateTime _actionTime;
    public string _fbId;
    public int _numFriends;

    public PersistedDataChangeInfoFacebook()
        : base()
    {
        _isAsync = false;
    }

    /// <summary>
    /// Builds a client-only coin gift that bypasses gift limits, with the guid and coin amount read
    /// from brain._gameConsts and the fb_connect tracking name as its source; the caller supplies
    /// the creation time.
    /// </summary>
    public static FreeGifts GiftForConnection(Brain brain, DateTime creationTime)
    {
        FreeGifts gift = new FreeGifts()
        {
            giftDescription = "Thanks for connecting to Facebook!",
            giftGuid = brain._gameConsts.ON_CONNECTED_GIFT_GUID,
            giftSource = TrackingEventSub1.fb_connect.ToString(),
            isClientOnly = true,
            bypassGiftLimits = true,
            prizeId = ePrizeID.PRIZE_COINS,
            quantity = brain._gameConsts.ON_CONNECTED_COIN_BONUS
        };

        gift.createdDate = creationTime;
        return gift;
    }

    public enum Action
    {
        ConnectToFacebook,
        InfoUpdate
    }
}

public class PersistedDataChangeInfoFacebookInvite : PersistedDataChangeInfoBase
{
    public int friendsInvited;

    public PersistedDataChangeInfoFacebookInvite()
        :base()
    {
        _isAsync = false;
    }
}

public class PersistedDataChangeInfoFixUser : PersistedDataChangeInfoBase
{
    public Action _action;

    // added for RemoveOwnedSKU
    public string _sku_prefix;

    public enum Action
    {
        RemovePurchasedSkuPrefixes,
        FixUserCollections,
        ResetFreeSpins
    }

    public PersistedDataChangeInfoFixUser()
        : base()
    {
        _isAsync = false;
    }
}

public class PersistedDataChangeInfoGift : PersistedDataChangeInfoBase
{
    public Action _action;
    public DateTime _actionTime;
    public FreeGifts _gift;
    public bool _fbLoggedIn;
    public int _numFriends;
    /// <summary>
    /// Two separate tournament gift slots travel with the payload next to the main gift.
    /// </summary>
    public FreeGifts _tournamentGift1;
    public FreeGifts _tournamentGift2;
    public TreasurePrizeType _prizeType;
    public string _senderFbId;

    public enum Action
    {
        ClaimGiftBoxGift,
        ClaimTournamentGift,
        SendFacebookGift
    }

    public PersistedDataChangeInfoGift()
        : base()
    {
        // Unlike most payloads here, gifts are sent asynchronously.
        _isAsync = true;
    }
}

public class PersistedDataChangeInfoLevelUp : PersistedDataChangeInfoBase
{
    /// <summary>
    /// Key for a pending collection item, held as a constant on this class.
    /// </summary>
    public const string KEY_PENDING_COLLECTION_ITEM = "pdcv_levelup_pending_collection_item";

    public Tournament _tournamentData;

    public PersistedDataChangeInfoLevelUp()
        : base()
    {
        _isAsync = false;
    }
}

public class PersistedDataChangeInfoMiniGameBase : PersistedDataChangeInfoBase
{
    // Outgoing
    public double			 _lastBetAmount;
    public bool				 _inTournament;
    public Tournament		 _tournamentData;

    public string _theme;

    public PersistedDataChangeInfoMiniGameBase()
        :base()
    {
        // Subclasses that leave this untouched, as both here do, stay asynchronous.
        _isAsync = true;
    }
}

public class PersistedDataChangeInfoMiniGamePachinko : PersistedDataChangeInfoMiniGameBase
{
    private const int countOfBalls = 10;

    // Outgoing
    public double			 _totalWin;

    public PersistedDataChangeInfoMiniGamePachinko()
        :base()
    {

    }
}

public class PersistedDataChangeInfoMiniGameProgressivePick : PersistedDataChangeInfoMiniGameBase
{
    // Outgoing
    public int _chestsNumber;
    public int _lives;

    public PersistedDataChangeInfoMiniGameProgressivePick()
        :base()
    {
    }
}

public class PersistedDataChangeInfoModifyOptions : PersistedDataChangeInfoBase
{
    public bool _music;
    public bool _sounds;

    public PersistedDataChangeInfoModifyOptions()
        : base()
    {
        _isAsync = false;
    }
}

public class PersistedDataChangeInfoOwedSkus : PersistedDataChangeInfoBase
{
    public string _sku;
    public Action _action;

    public enum Action
    {
        Add,
        Remove
    }

    public PersistedDataChangeInfoOwedSkus()
        : base()
    {
        _isAsync = false;
    }
}

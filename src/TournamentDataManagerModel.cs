/*
 * Holds one tournament's data, leaderboard, history, payout and timing state, plus refresh and
 * update intervals as constants. Static helpers turn a bet into points, give guests a name and
 * picture from the hash of their guid, and format ranks with English ordinal endings.
 * GotTournamentRanks is the only instance method: it fills guest names and pictures into the ranks
 * before storing the array.
 */
using System;
using UnityEngine;
using FC;

/// <summary>
/// Holds all the state.
/// </summary>
public class TournamentDataManagerModel
{
    public const int                TOURNAMENT_REFRESH_TIME_SECONDS = 15;
    public const int                TOURNAMENT_REFRESH_LONG_TIME_SECONDS = 15;

    public const int                NUM_TOURNAMENT_SLOTS = 4;
    public const int                NUM_GUEST_PICTURES = 8;

    public const int                PAYOUT_REQUEST_SECONDS = 15;

    public const float              TIME_BETWEEN_CHECK_ENDED_TOURNAMENTS = 10f;
    public const float              SEND_SCORE_TIME = 37f;
    public const float              GET_PROGRESSIVE_DATA_TIME = 5f;
    public const float              END_OF_TOURNAMENT_UPDATE_TIME = 5f;
    public const float              POST_PROGRESSIVE_SCORE_UPDATE_TIME = 5f;
    public const float              TOURNAMENT_POST_SCORE_UPDATE_TIME = 2.5f;
    public const float              TOURNAMENT_RESULTS_SCREEN_TIMER = 5f;

    public string                   name;

    public Tournament               _data;
    public LeaderboardRank[]        _leaderboardRanks;
    public TournamentUserScore[]    _tournamentHistory;
    public TournamentPayoutLevel[]  _payouts;
    public double                   _lastSentScore;
    public double                   _lastSentBet;
    public double                   _lastUpdateScore;
    public TournamentUserScore      _finalUserScore;
    public DateTime                 _timeLastPayoutsSent;
    public DateTime                 _timeLastTournamentRefresh;

    private float                   _progressiveGiftExpirationTime;

    /// <summary>
    /// Changes the caller's array in place; names are filled only when empty, but pictures are
    /// always overwritten.
    /// </summary>
    public void GotTournamentRanks(LeaderboardRank[] ranks)
    {
        for (int i=0;i<ranks.Length;i++)
        {
            if (string.IsNullOrEmpty(ranks[i].n))
            {
                ranks[i].n = GetGuestName(ranks[i].g);
            }

            ranks[i].guestPicture = GetGuestPictureName(ranks[i].g);
        }

        _leaderboardRanks = ranks;
    }
    
    public static double GetBigWinPointsForBet(double bet)
    {
        // Example: a bet of 250 gives 25 points.
        return Math.Round(bet / 10.0);
    }
    
    public static double GetNormalPointsForBet(double bet)
    {
        // Example: bet 1024 gives log2 = 10, 10240^0.3 ≈ 15.96, divided by 3 and rounded gives 5;
        // a bet of 1 gives 0, and a bet below 1 gives NaN because Pow gets a negative base.
        return Math.Round(Math.Pow(bet * Math.Log(bet,2),0.3) / 3);
    }

    public static double GetBonusReelPointsForBet(double bet)
    {
        // Twice the normal points, e.g. 5 becomes 10.
        return GetNormalPointsForBet(bet) * 2.0;
    }
    
    public static double GetBonusGameBasePointsForBet(double bet)
    {
        // Unlike the big-win points this is not rounded, so 255 gives 25.5.
        return bet / 10.0;
    }

    public static string GetGuestName(string guid)
    {
        // The absolute hash is padded with zeros to at least 5 digits and its first 4 are kept:
        // hash -1234 gives "12340", so "Guest 1234", and hash 7 gives "Guest 7000".
        string str = Math.Abs(guid.GetHashCode()).ToString();
        while (str.Length < 5)
        {
            str += "0";
        }
        return String.Format("Guest {0}",str.Substring(0,4));
    }

    public static string GetGuestPictureName(string guid)
    {
        int mod = Math.Abs(guid.GetHashCode());
        // The remainder picks one of NUM_GUEST_PICTURES names, "guest-0" to "guest-7".
        return String.Format("guest-{0}",mod % NUM_GUEST_PICTURES);
    }

    public static Sprite GetGuestSprite(string guid)
    {
        int mod = GameLoadingManager.instance._tournamentGuestSprites.Length;
        int pos = Math.Abs(guid.GetHashCode()) % mod;
        return GameLoadingManager.instance._tournamentGuestSprites[pos];
    }

    public static Sprite GetRandomGuestSprite()
    {
        return GameLoadingManager.instance._tournamentGuestSprites[UnityEngine.Random.Range(0,GameLoadingManager.instance._tournamentGuestSprites.Length)];
    }

    public static string GetEndingForRank(long rank)
    {
        // Reduces the rank into 1 to 100, so 112 becomes 12 ("th"), 101 becomes 1 ("st") and 111
        // becomes 11 ("th").
        while (rank > 100)
        {
            rank -= 100;
        }

        if (rank >= 11 && rank <=13)
        {
            return "th";
        }

        if (rank % 10 == 1)
        {
            return "st";
        }
        else if (rank % 10 == 2)
        {
            return "nd";
        }
        else if (rank % 10 == 3)
        {
            return "rd";
        }

        return "th";

    }

    //
    // 'addEndingEvenForHugeRanks' will add ending even for ranks >= 1000
    //
    public static string GetEndedRank(long rank, bool addEndingEvenForHugeRanks = false)
    {
        // Example: 1234 gives "1,234" in the current culture's grouping unless the flag asks for
        // "1234th".
        if (rank < 1000 || addEndingEvenForHugeRanks)
        {
            return string.Format("{0}{1}", rank, GetEndingForRank(rank));
        } else {
            return rank.ToString("N0");
        }
    }

    public static string IconFilenameForTheme(string theme)
    {
        return String.Format("images/Tournaments/icon_{0}.png",theme);
    }

    public static bool TournamentsUnlocked()
    {
        // Unlocked when tuning data exists, its level threshold is above zero and the player's
        // xpLevel has reached it; e.g. threshold 10 with level 12 gives true, and a threshold of 0
        // keeps tournaments locked.
        return TuningDataManager._data != null && TuningDataManager._data.tournaments > 0 && TuningDataManager._data.tournaments <= DataPersister.instance._data.xpLevel ? true : false;
    }
}

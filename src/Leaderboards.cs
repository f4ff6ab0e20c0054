/*
 * Holds the message shapes for leaderboard and tournament traffic: a score to submit, the ranks
 * and pool figures that come back, a progressive tournament's status and one player's tournament
 * result. The types that extend ValidatingMessage each build their hash message by joining chosen
 * fields with commas in a fixed order, so that order and the number formats used decide the exact
 * string. LeaderboardRank.IsCurrentPlayer ties a rank row to the local player by comparing its
 * guid with the guid in DataPersister's loaded data. LeaderboardResponse's ToString uses that
 * check to mark the player's row. The ToString overrides only format values for reading.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;

[System.Serializable]
public class LeaderboardScore : ValidatingMessage
{
    public string g { get; set; }					// guid
    public double s { get; set; }					// score
    public string k { get; set; }					// key
    public string t { get; set; }
    public double b { get; set; }					// bet
    public string d { get; set; }                   // displayName
    public int v { get; set; }						// game version
    public string m { get; set; }					// machine id

    public LeaderboardScore()
    {

    }

    /// <summary>
    /// Shared by every LeaderboardScore; GetHashMessage empties it by setting Length to 0 before
    /// each use instead of allocating a new builder.
    /// </summary>
    static StringBuilder sb = new StringBuilder();

    /// <summary>
    /// Joins g, s, k, t, b, v, d and m with commas, with v placed before d. The score uses the
    /// round-trip "r" format, so 0.1 is written as "0.1" and parses back to the identical double,
    /// while b goes through the default double formatting.
    /// </summary>
    public override string GetHashMessage()
    {
        sb.Length = 0;
        sb.Append(g);
        sb.Append(",");
        sb.Append(s.ToString("r"));
        sb.Append(",");
        sb.Append(k);
        sb.Append(",");
        sb.Append(t);
        sb.Append(",");
        sb.Append(b);
        sb.Append(",");
        sb.Append(v);
        sb.Append(",");
        sb.Append(d);
        sb.Append(",");
        sb.Append(m);
        return sb.ToString();
    }

    public override string ToString()
    {
        return string.Format("key({0}) score({1:N0}) guid({2}) bet({3:N0})", k, s, g, b);
    }
}

public class LeaderboardRank
{
    public LeaderboardRank()
    {

    }

    public string g { get; set; }					// guid
    public string n { get; set; }					// name
    public string f { get; set; }					// fbid
    public double s { get; set; }					// score
    public long r { get; set; }						// rank
    public ulong p { get; set; }					// coinPrize
    public ulong x { get; set; }					// fpPrize 

    /// <summary>
    /// For guests, rather than pictures from any social network, we could give them
    /// the name or id of one of the basic avatar pictures to display here. i.e. for
    /// this guest we upload this picture, which is built-in to the client!
    /// </summary>
    public string guestPicture { get; set; }

    public bool fakeRank { get; set; }

    public override string ToString()
    {
        return string.Format("{0:N0}: score({1:N0}) guid({2}) coinPrize({3:N0}) xpPrize({4:N0})", r, s, g, p, x);
    }

    public bool IsCurrentPlayer()
    {
        // Compares against the local player's saved guid at the moment of the call, using ordinary
        // string equality.
        return g == DataPersister.instance._data.guid;
    }
}

public class LeaderboardResponse
{
    public List<LeaderboardRank> r;
    public ulong p;
    public ulong c;
    public double e;
    public string k;

    public LeaderboardResponse()
    {

    }


	public override string ToString()
	{
		string ret = string.Empty;
        ret += string.Format("Pool: {0:N0} Players: {1} Seconds: {2} ", p, c, e);
        if (r == null || r.Count == 0)
        {
            ret = "No ranks! ";
        }
        else
        {
            // Each row is labelled with its list index i, which is separate from the server rank
            // in r; the local player's row gets a prefix first.
            for (int i = 0; i < r.Count; i++)
            {
                if (r[i].IsCurrentPlayer())
                    ret += "PLAYER RANK: ";
                ret += string.Format("r({0}): rank: {1} score: {2:N0} ", i, r[i].r, r[i].s);
            }
        }

        return ret;
    }
}


public class ProgressiveTournamentResponse : ValidatingMessage
{
    public ulong p;
    public FreeGifts g;
    public int s;
    public string f;
    public string n;
    public ulong w;
    public bool e;
    public DateTime t;

    public ProgressiveTournamentResponse()
    {

    }

    public override string GetHashMessage()
    {
        // Uses a new builder on each call rather than a shared static one.
        StringBuilder sb = new StringBuilder();
        sb.Append(p);
        sb.Append(",");
        // The gift is appended through its own ToString; a null gift adds nothing between the two
        // commas.
        sb.Append(g);
        sb.Append(",");
        sb.Append(s);
        sb.Append(",");
        sb.Append(f);
        sb.Append(",");
        sb.Append(n);
        sb.Append(",");
        sb.Append(w);
        sb.Append(",");
        sb.Append(e);
        return sb.ToString();
    }

    public override string ToString()
    {
        // Once e is set, this message replaces all other details.
        if (e)
            return string.Format("PROGRESSIVE TOURNAMENT HAS ENDED! GTFO!");

        return string.Format("Prizepool: {0:N0} Got gift? {1} Last winner: name: {2} FBID: {3} amount: {4} Gift expire seconds: {5}", p, g != null, n, f, w, s);
    }
}

public class TournamentUserScore : ValidatingMessage
{
    public TournamentUserScore()
    {

    }

    public string guid { get; set; }					
    public string key { get; set; }
    public double score { get; set; }
    public long rank { get; set; }						
    public bool final { get; set; }
    public DateTime endDate { get; set; }
    public ulong coinPrize { get; set; }
    public ulong xpPrize { get; set; }
    public string machine { get; set; }
    public string displayName {get; set;}
    public string gifts { get; set; }
    public List<FreeGifts> giftList { get; set; }

    /// <summary>
    /// Shared across all instances and emptied at the start of GetHashMessage.
    /// </summary>
    static StringBuilder sb = new StringBuilder();

    /// <summary>
    /// Fields are joined with commas. rank and both prizes use the "d" format, which writes plain
    /// digits with no group separators (1234567 stays "1234567"), and score uses "r" so it
    /// round-trips exactly. endDate goes through AppendSpecial, and rid is the last entry.
    /// </summary>
    public override string GetHashMessage()
    {
        sb.Length = 0;
        sb.Append(guid);
        sb.Append(",");
        sb.Append(key);
        sb.Append(",");
        sb.Append(score.ToString("r"));
        sb.Append(",");
        sb.Append(rank.ToString("d"));
        sb.Append(",");
        sb.Append(final);
        sb.Append(",");
        sb.AppendSpecial(endDate);
        sb.Append(",");
        sb.Append(coinPrize.ToString("d"));
        sb.Append(",");
        sb.Append(xpPrize.ToString("d"));
        sb.Append(",");
        sb.Append(gifts);
        sb.Append(",");
        sb.Append(machine);
        sb.Append(",");
        sb.Append(displayName);
        sb.Append(",");
        sb.Append(rid.ToString("d"));
        return sb.ToString();
    }

    public override string ToString()
    {
        return string.Format("TournamentUserScore: tourneyKey({1}) score({2:N0}) rank({3:N0}) coinPrize({4:N0}) xpPrize({5:N0}) final:{6} doesNotHaveGifts:{7} gifts:{8}", null, key, score, rank, coinPrize, xpPrize, final, string.IsNullOrEmpty(gifts), gifts);
    }

    /// <summary>
    /// Returns null when gifts is null or empty, without parsing. Otherwise gifts is parsed as JSON
    /// into a FreeGiftResponse, so callers must handle a null result.
    /// </summary>
    public FreeGiftResponse ParseGifts()
    {
        if (!string.IsNullOrEmpty(gifts))
            return HelperMethods.ParseJson<FreeGiftResponse>(gifts);
        else
            return null;
    }
}

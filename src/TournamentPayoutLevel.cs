using System;

/// <summary>
/// One payout level of a tournament.
/// </summary>
[Serializable]
public class TournamentPayoutLevel
{
}

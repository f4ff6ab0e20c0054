using UnityEngine;

/// <summary>
/// The running tournament (_data: the one the server's tuning names, taken once tournaments unlock):
/// the player's scores go to the server and its ranks come back into the model.
/// </summary>
public class TournamentDataManager : MonoBehaviour
{
    public static TournamentDataManager instance;
    public static Tournament _data;

    public TournamentDataManagerModel _model = new TournamentDataManagerModel();
    private float _nextRanksTime;
    private float _nextScoreTime;
    private double _bet;
    private bool _scorePending;

    private void Awake()
    {
        instance = this;
    }

    private void Update()
    {
        if (TournamentDataManagerModel.TournamentsUnlocked() && _data != TuningDataManager._data.tournament)
        {
            _data = TuningDataManager._data.tournament;
            FC.Debug.Log(_data == null ? "TournamentDataManager: no tournament running" : string.Format("TournamentDataManager: tournament {0} ({1}, {2} minutes) running", _data.key, _data.type, _data.durationMinutes));
        }
        if (_data != null && Time.time >= _nextRanksTime)
        {
            _nextRanksTime = Time.time + TournamentDataManagerModel.TOURNAMENT_REFRESH_TIME_SECONDS;
            RefreshRanks();
        }
        if (_data != null && _scorePending && Time.time >= _nextScoreTime)
        {
            _scorePending = false;
            _nextScoreTime = Time.time + TournamentDataManagerModel.SEND_SCORE_TIME;
            SendScore(_model._lastUpdateScore, _bet);
        }
    }

    /// <summary>
    /// A paid spin's points in the running tournament (none before tournaments unlock): they go
    /// into the spin's summary and the score, which is sent at most every SEND_SCORE_TIME seconds.
    /// </summary>
    public void AddPointsForBet(double bet, SpinResultSummary summary)
    {
        if (_data == null || !TournamentDataManagerModel.TournamentsUnlocked())
        {
            return;
        }
        summary._tournamentKey = _data.key;
        summary._tournamentPoints = TournamentDataManagerModel.GetNormalPointsForBet(bet);
        _model._lastUpdateScore += summary._tournamentPoints;
        _bet = bet;
        _scorePending = true;
    }

    public void RefreshRanks()
    {
        RemoteSaves.instance.GetLeaderboard(_data.key, response =>
        {
            if (response.r != null)
            {
                _model.GotTournamentRanks(response.r.ToArray());
                FC.Debug.Log("TournamentDataManager: ranks: " + string.Join(", ", System.Array.ConvertAll(_model._leaderboardRanks, r => string.Format("{0} {1} ({2:N0}){3}", r.r, r.n, r.s, r.IsCurrentPlayer() ? " player" : ""))));
            }
        });
    }

    /// <summary>
    /// Sends the player's score in the running tournament; the ranks are asked for once it is in.
    /// </summary>
    public void SendScore(double score, double bet)
    {
        PersistedData pd = DataPersister.instance._data;
        _model._lastSentScore = score;
        _model._lastSentBet = bet;
        LeaderboardScore entry = new LeaderboardScore { g = pd.guid, s = score, k = _data.key, b = bet, d = DataPersister.instance._FirstName, m = HelperMethods.CurrentSlotMachineName };
        RemoteSaves.instance.PostScore(entry, userScore =>
        {
            FC.Debug.Log("TournamentDataManager: " + userScore);
            RefreshRanks();
        });
    }

    /// <summary>
    /// The type of the tournament with this key, or null when it is not the running one.
    /// </summary>
    public static string GetTournamentTypeForKey(string key)
    {
        return _data != null && _data.key == key ? _data.type : null;
    }

    /// <summary>
    /// Shows results of a finished tournament; returns whether it did.
    /// </summary>
    public bool TryShowTournamentResults()
    {
        return false;
    }
}

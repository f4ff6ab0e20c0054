/*
 * Collects spin results into batches and uploads each batch as one spin event. AddSpinResult adds
 * bets, wins, XP and tournament points to the batch. It flushes the batch through SendAndReset on
 * a bet change, a new tournament key, a forced result or the twentieth spin. It also sends a
 * change_bet event and feeds per-spin win-frequency counters, which no flush resets. SendAndReset
 * does nothing on an empty batch and skips the upload, but still resets, while the simulator runs.
 */
using UnityEngine;
using JsonFx.Json;

public class SpinTracking
{
    /// <summary>
    /// Number of win-frequency buckets, one for each step of five times the bet, from 5x up to 40x.
    /// </summary>
    private const int WIN_FREQ_MULTIPLIERS = 8;

    public float _betPerSpin;	// this is telling us what the last bet was

	// this is doing the bookkeeping for the spin (between AddSpinResult and sending the event)
	private int _betCnt;
	private double _betAmt;
	private int _winCnt;
	private double _winAmt;
	private double _tournamentPoints;
	private double _xpAmt;
	private string _tourneyKey;
	private int _tourneyLength;
    private string _forcedResult;

	/// <summary>
	/// Used to report the seconds between bet changes, capped at 60.
	/// </summary>
	private float _timeOfLastBetChange;

	/// <summary>
	/// Entry i counts spins since the last win of at least (i+1)*5 times the bet, so index 0 is 5x
	/// and index 7 is 40x.
	/// </summary>
	private int[] _winFreqSpins = new int[WIN_FREQ_MULTIPLIERS];

	public SpinTracking()
	{
		Reset();
	}

	/// <summary>
	/// The last bet, the tournament key, length and points and the win-frequency counters survive a
	/// reset, so a tournament runs across several batches.
	/// </summary>
	public void Reset()
	{
		_betCnt = 0;
		_betAmt = 0;
		_winCnt = 0;
		_winAmt = 0;
		_xpAmt = 0;
		_forcedResult = null;
	}

	public void AddSpinResult(float betAmount, SpinResultSummary summary)
	{
		if (summary == null) return;

		double winAmt = summary._totalPayout;
		double xpAmt = summary._totalXp;

		bool hasTourneyChanged = false;
		bool hasBetChanged = false;

		// A change from null to a key, or from a key to any other key or to null, counts as new;
		// null to null does not.
		if (((_tourneyKey == null) && (summary._tournamentKey != null)) || 
		    ((_tourneyKey != null) && (!_tourneyKey.Equals(summary._tournamentKey))))
		{
			hasTourneyChanged = true;
		}

		// A zero last bet means a fresh object, so the bet change is logged without flushing an
		// empty batch.
		if (_betPerSpin == 0)
		{
			hasBetChanged = true;
			_timeOfLastBetChange = Time.time;
		}
		else if (betAmount != _betPerSpin)
		{
			hasBetChanged = true;
			SendAndReset(string.Format("changed bet: {0:N0} -> {1:N0}", _betPerSpin, betAmount));
		}
		else if (hasTourneyChanged)
		{
			SendAndReset("new tourney");
		}
		else if (summary._forcedResult.IsNotEmpty())
		{
			SendAndReset(summary._forcedResult);
		}

		if(hasBetChanged)
		{
			// _betPerSpin still holds the old bet here, so val is the previous bet and bet is the
			// new one; a change from 100 to 500 after 12 s sends bet 500, val 100, secs 12. On the
			// first spin secs is 0.
			TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.play, TrackingEventType.change_bet)
			{
				bet = (ulong)betAmount,
				val = _betPerSpin,
				secs = Mathf.Min(60, Time.time - _timeOfLastBetChange)
			});

			_timeOfLastBetChange = Time.time;
		}

		if (hasTourneyChanged)
		{
			// The length is read from the currently loaded tournament data in minutes, or 0
			// without data; points restart for the new key.
			_tourneyLength = TournamentDataManager._data == null ? 0 : (int)TournamentDataManager._data.durationMinutes;
			_tourneyKey = summary._tournamentKey;
			_tournamentPoints = 0;
		}

		_tournamentPoints += summary._tournamentPoints;
		// The bet is updated only after any flush above, so a flushed batch reports the bet its
		// spins were made at.
		_betPerSpin = betAmount;
		_betCnt++;
		_betAmt += betAmount;
		
		if (winAmt > 0)
		{
			_winCnt++;
			_winAmt += winAmt;
		}
		
		_xpAmt += xpAmt;

        if (_betCnt >= 20)
        {
            SendAndReset("20 spins");
        }

        AddWinFrequency(betAmount, winAmt);

        // Because the earlier flush already emptied the batch, this sends the forced spin as a
        // batch of one, labelled with its forced result.
        if (summary._forcedResult.IsNotEmpty())
        {
            _forcedResult = summary._forcedResult;
            SendAndReset(summary._forcedResult);
        }
	}

    public void AddWinFrequency(float betAmount, double winAmt)
    {
        for (int i = 0; i < WIN_FREQ_MULTIPLIERS; i++)
        {
            _winFreqSpins[i]++;
        }

        // The multiple is capped at 40 (8 buckets of 5). Bet 100 and win 1250 give 12.5, so wf is
        // 2, the reported value is 10 and index 1 gives the spins since the last win of 10x or
        // more.
        float winMultiple = Mathf.Min(WIN_FREQ_MULTIPLIERS * 5, (float)(winAmt / betAmount));

        if (winMultiple >= 5)
        {
            int wf = Mathf.FloorToInt(winMultiple / 5);
            int winMultipleValue = wf * 5;

            wf -= 1;

            // Every counter was already incremented for this spin, so the count includes the
            // current spin.
            int spinsSinceLastWin = _winFreqSpins[wf];

            if (!Brain.instance._slotMachineModel.SimulatorRunning())
            {
                FC.Debug.LogFormat("SpinTracking.AddWinFrequency: winMultiple({0:N1} => {1}) bet({2:N0}) win({3:N0}) spinsSinceLastWin({4})", winMultiple, winMultipleValue, betAmount, winAmt, spinsSinceLastWin);

                TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.play, TrackingEventType.win_freq)
                {
                    win_multiple = (ulong)winMultipleValue,
                    win = (ulong)winAmt,
                    bet = (ulong)betAmount,
                    spins = (ulong)spinsSinceLastWin,
                    txt_val = BetAmountManager.GetBetDescription(_betPerSpin)
                });
            }

            // now RESET slots <= wf
            for (int i = 0; i <= wf; i++)
            {
                // A win at a higher multiple also counts as a win at every lower one, so buckets 0
                // through wf all restart.
                _winFreqSpins[i] = 0;
            }
        }
    }

	public void AddFeatureWin(TrackingEvent tEvent)
	{
		// The open spin batch is flushed first, so its spin event goes out before the feature win
		// event.
		SendAndReset("got feature win");

        if (!Brain.instance._slotMachineModel.SimulatorRunning())
        {
            // The description is built from the bet the caller put in the event, before that field
            // is overwritten with the machine's last bet amount.
            tEvent.txt_val = BetAmountManager.GetBetDescription(tEvent.bet);
            tEvent.bet = (ulong)SlotMachine.instance._model._lastBetAmount;

            FC.Debug.LogFormat("SpinTracking.AddFeatureWin: {0}: bet({1:N0}) winAmt({2:N0}) val1({3:N0}) val2({4:N0})", tEvent.feature, tEvent.bet, tEvent.coin_source, tEvent.val, tEvent.val2);

			TrackingEngine.UploadEvent(tEvent);
	    }
	}

	public void SendAndReset(string why)
	{
		if (_betCnt == 0)
		{
			// An empty batch sends nothing and skips Reset too.
			return;
        }

        if (!Brain.instance._slotMachineModel.SimulatorRunning())
        {
            FC.Debug.LogFormat("SpinTracking.SendAndReset: {0}: betPerSpin({1:N0}) betCnt({2}) betAmt({3:N0}) winCnt({4}) winAmt({5:N0}) xpAmt({6:N0}) tourney({7}) gems({8:N0}) forced({9})", why, _betPerSpin, _betCnt, _betAmt, _winCnt, _winAmt, _xpAmt, _tourneyKey, _tournamentPoints, _forcedResult);

            TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.play, TrackingEventType.spin)
            {
                bet = (ulong)_betPerSpin,
                spins = (ulong)_betCnt,
                wins = (ulong)_winCnt,
                coin_source = (ulong)_winAmt,
                coin_sink = (ulong)_betAmt,
                exp_source = (ulong)_xpAmt,
                tournament_gems_source = (ulong)_tournamentPoints,
                tournament = TournamentDataManager.GetTournamentTypeForKey(_tourneyKey),
                tournament_length = _tourneyKey.IsNotEmpty() ? _tourneyLength : 0,
                tournament_key = _tourneyKey,
                is_forced = _forcedResult,

                txt_val = BetAmountManager.GetBetDescription(_betPerSpin)
            });
        }

        Reset();
	}
}

/*
 * Holds the slot machine's model: positions, scored results and the machine state that a spin
 * changes. PaylineResult looks up its symbol or group in the payout table and stores the payout as
 * a multiple of the bet; its _payOut setter logs an error when written while the resolver isn't
 * processing results. PaylineSymbolPositions turns a result's rows into world points from
 * SlotMachine.instance for drawing. SlotMachineModel.Load installs a MachineData. Spin takes the
 * bet or a free spin, then calls ResolveSpin, which runs the resolver with event hooks before and
 * after choosing results and sums each payout times the last bet. Spin then updates free spins,
 * credits, stats and persisted counters.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;

/// <summary>
/// A reel index paired with a row on that reel.
/// </summary>
public class SymbolPosition
{
	public int _reel;
	public int _position;

    public SymbolPosition()
    {
    }

    public SymbolPosition(int reel, int pos)
    {
        _reel = reel;
        _position = pos;
    }
	
	public override string ToString ()
	{
        // The doubled braces are literal, so reel 2, row 1 prints as "{2, 1}".
        return string.Format("{{{0}, {1}}}", _reel, _position);
	}
}

/// <summary>
/// One scored outcome of a spin (an in-a-row line or way, a scatter, or nothing), with its payout
/// stored as a multiple of the bet.
/// </summary>
public class PaylineResult
{
    public PaylineResultMatchType _match;
    public bool _isGroupMatch;
    public SymbolValue _symbol;
    public string _groupName;
    public int _count;
    public int _multiplier = 1;
    public int _matchPositionStart;

    /// <summary>
    /// Per-reel lists of matched positions; SetPositionsFromList flattens such a list into the two
    /// int arrays below.
    /// </summary>
    public List<List<SymbolPosition>> _positionsByReel = new List<List<SymbolPosition>>();
    /// <summary>
    /// Any entry here makes _isScatterOnPayline true.
    /// </summary>
    public List<SymbolPosition> _realSymbolPositions = new List<SymbolPosition>();

    //===========
    // NOTE: _payOut isn't "raw".  It has been normalized by the number
    // of paylines (see NormalizePayout).
    //===========
    double __payOut = 0f;  // This is NOT an auto-property because we want to guard setting _payOut outside of spin resolution
    /// <summary>
    /// The value is still stored when the error is logged. The in-a-row constructor path writes
    /// through this setter too, so building such a result outside result processing logs an error.
    /// </summary>
    public double _payOut { get { return __payOut; } set { __payOut = value; if (!_slotMachineModel._spinResolver._isProcessingResults) FC.Debug.LogError("Payout is modified outside of processing result method."); } }
    /// <summary>
    /// Same backing value without the processing check.
    /// </summary>
    public double _payOutUnsafe { get { return __payOut; } set { __payOut = value; } }
    //===========

    public bool _awardPayoutOnly = false;
    public int _paylineId;
    public bool _showPayline;

    /// <summary>
    /// The number of ways this result stands for; in 1024-ways themes NormalizePayout multiplies
    /// the raw payout by it.
    /// </summary>
    public int _accumulate;

    public string _tag { get; set; }

    public int[] _symbolPositions;  // Symbol position on reels
    public int[] _reelPositions;    // Reel indices

    public bool _isSpecialCombination = false;

    public bool _isScatterOnPayline { get { return _realSymbolPositions.Count > 0; } }
    public SlotMachineSpinResolverModel.ProcessPaylineData _processPaylineData;

    /// <summary>
    /// Divisors for ways themes: a resolver with 1024 lines divides by 40, any other count (for
    /// example 243) by 30.
    /// </summary>
    public const int WTP_MULTIPLIER_243 = 30;
    public const int WTP_MULTIPLIER_1024 = 40;

    SlotMachineModel _slotMachineModel;

    /// <summary>
    /// A blank result: no match, zero payout, no tag.
    /// </summary>
    public PaylineResult(SlotMachineModel slotMachineModel)
    {
        __payOut = 0d;
        _slotMachineModel = slotMachineModel;
        _match = PaylineResultMatchType.None;
        _tag = string.Empty;
    }
    public PaylineResult(SlotMachineModel slotMachineModel, PaylineResultMatchType matchType, SymbolValue symbol, int count, bool isGroupMatch,
        string groupName = "", int matchPositionStart = 0, int numWays = 1)
    {
        __payOut = 0d;
        _tag = string.Empty;
        // Init runs after __payOut and _tag are set, so a missing payout entry leaves the payout
        // at zero.
        Init(slotMachineModel, matchType, symbol, count, isGroupMatch, groupName, matchPositionStart, numWays);
    }

    void Init(SlotMachineModel slotMachineModel, PaylineResultMatchType matchType, SymbolValue symbol, int count, bool isGroupMatch,
        string groupName, int matchPositionStart, int numWays)
    {
        _slotMachineModel = slotMachineModel;
        _match = matchType;
        _symbol = symbol;
        _count = count;
        _isGroupMatch = isGroupMatch;
        _groupName = groupName;
        _matchPositionStart = matchPositionStart;
        _accumulate = numWays;
        // Only in-a-row matches are priced; scatter and none results keep a zero payout and hidden
        // line.
        switch (_match)
        {
            case PaylineResultMatchType.InARow:
                PayoutTable payoutTable = slotMachineModel._spinResolver._payoutTable;
                // Group matches are priced by group name, other matches by symbol.
                PayoutTable.Entry payoutEntry = _isGroupMatch ?
                    payoutTable.GetPayoutForGroup(_groupName) : payoutTable.GetPayout(_symbol);

                if (payoutEntry != null)
                {
                    // Accepts counts from 1 up to the length of the entry's payout array; a count
                    // of 0, or more symbols than the entry lists, logs an error and pays 0.
                    if (_count - 1 >= 0 && _count - 1 < payoutEntry._payouts.Length)
                    {
                        float rawPayout = payoutEntry.GetPayout(count);
                        _payOut = NormalizePayout(rawPayout);
                    }
                    else
                    {
                        FC.Debug.LogErrorFormat("No entry in payout table for number of symbols: {0} :{1}", symbol, _count);
                        _payOut = 0f;
                    }
                }
                else
                {
                    // A missing entry only warns; the payout stays 0, so the check below turns the
                    // match into None.
                    FC.Debug.LogWarningFormat("PayoutTable entry is missing: {0}", _isGroupMatch ? _groupName : _symbol.ToString());
                }

                // A zero payout demotes the result to None and hides its line, so it never counts
                // as a win.
                if (_payOut > 0f)
                {
                    _showPayline = true;
                }
                else
                {
                    _match = PaylineResultMatchType.None;
                    _showPayline = false;
                }

                // An in-a-row result spans every reel in order; with 5 reels this is {0, 1, 2, 3,
                // 4}.
                _reelPositions = new int[slotMachineModel._numReels];
                for (int iii = 0, count_iii = _reelPositions.Length;  iii < count_iii;  ++iii)
                {
                    _reelPositions[iii] = iii;
                }
                break;

            case PaylineResultMatchType.Scatter:
                _showPayline = false;
                break;

            case PaylineResultMatchType.None:
                _showPayline = false;
                break;
        }
    }

    /// <summary>
    /// Converts a payout-table value into a multiple of the total bet. With 1024 ways, 50 over 2
    /// ways gives 50 × 2 / 40 = 2.5. With min bet 25, 100 gives 4. With 20 fixed lines, 100 gives
    /// 5.
    /// </summary>
    public double NormalizePayout(double payoutValue)
    {
        var resolver = _slotMachineModel._spinResolver;
        if (_slotMachineModel._themeConfig._use1024Paylines)
        {
            double val = resolver._numPayLines == 1024 ? WTP_MULTIPLIER_1024 : WTP_MULTIPLIER_243;
            return payoutValue * _accumulate / val;
        }
        else if (_slotMachineModel._themeConfig._useMinBet)
        {
            return payoutValue / _slotMachineModel._themeConfig._minBet;
        }
        else
        {
            return payoutValue / resolver._numPayLines;
        }
    }

    /// <summary>
    /// Keeps list order, so index i of both arrays describes the same position.
    /// </summary>
    public void SetPositionsFromList(List<SymbolPosition> list)
    {
        int num = list.Count;
        int[] reelPositions = new int[num];
        int[] symbolPositions = new int[num];
        for (int iii = 0;  iii < num;  ++iii)
        {
            SymbolPosition symPos = list[iii];
            reelPositions[iii] = symPos._reel;
            symbolPositions[iii] = symPos._position;
        }

        _symbolPositions = symbolPositions;
        _reelPositions = reelPositions;
    }

    public void SetPositionsFromList(List<List<SymbolPosition>> list)
    {
        // Flattens reel by reel, so earlier reels' positions come first.
        List<SymbolPosition> allPositions = new List<SymbolPosition>();
        for (int iii = 0, count_i = list.Count;  iii < count_i;  ++iii)
        {
            allPositions.AddRange(list[iii]);
        }
        SetPositionsFromList(allPositions);
    }

    public int NumActiveSubstitutions(SymbolValue symbol)
    {
        // Without process data there is nothing to count, so 0 is returned.
        if (_processPaylineData != null)
            return _processPaylineData.NumActiveSubstitutions(this, symbol);
        else
            return 0;
    }

    public string ToFancyString()
    {
        StringBuilder sb = new StringBuilder();
        if (_isGroupMatch)
        {
            sb.Append("[" + _groupName + "] pays ");
        }
        else
        {
            sb.Append(_count + "x[" + _symbol + "] pays ");
        }

        // N2 gives two decimals, with digit grouping from the current culture.
        sb.Append(_payOut.ToString("N2"));
        sb.Append(" tag = " + _tag);
        sb.Append(" x" + this._multiplier + " ");
        if (this._processPaylineData != null)
        {
            sb.Append(" " + this._processPaylineData._symbols.ToFancyString() + " ");
            // Only algorithm 0 appends the symbols as they were before processing.
            if (this._processPaylineData._algo == 0)
            {
                sb.Append(" os=" + this._processPaylineData._originalSymbols.ToFancyString());
            }
        }

        return sb.ToString();
    }

    public override string ToString()
    {
        return ToFancyString();
    }
}

/// <summary>
/// The world points a payline renderer draws through for one result, plus a key string naming the
/// line.
/// </summary>
public class PaylineSymbolPositions
{
    /// <summary>
    /// Every point is flattened to this depth.
    /// </summary>
    public const float Z = 0f;

    public PaylineResult _paylineResult;
    public int[] _symbols;
    public int[] _reelPositions;
    public Vector3[] _positions;
    public string _string;

    public PaylineSymbolPositions(PaylineResult result)
    {
        _paylineResult = result;
        Setup(_paylineResult._symbolPositions, _paylineResult._reelPositions);
    }

    /// <summary>
    /// A bare row list: row i is read on reel i, and no result is attached.
    /// </summary>
    public PaylineSymbolPositions(params int[] symbols)
    {
        Setup(symbols);
    }

    /// <summary>
    /// Needs a result-backed instance, since it reads _paylineResult's reels. The row is shifted by
    /// EXTRA_SYMBOLS_TOP before the lookup.
    /// </summary>
    public SlotReelSymbol GetSymbolForIdx(int idx)
    {
        return SlotMachine.instance.GetSymbolForPosition(
            _paylineResult._reelPositions[idx], 
                _symbols[idx] + SlotReelModel.EXTRA_SYMBOLS_TOP);
    }

    void Setup(int[] symbols, int[] reelPositions = null)
    {
        _symbols = symbols;
        _reelPositions = reelPositions;
        _string = string.Empty;

        // In-a-row lines and bare row lists get a lead-in and lead-out point. Five symbols give 7
        // points: [0] half a symbol width left of reel 0's symbol, [1] to [5] the symbol centres,
        // [6] half a width right of the last one.
        if (_paylineResult == null || _paylineResult._match == PaylineResultMatchType.InARow)
        {
            _positions = new Vector3[_symbols.Length + 2];
            // The lead-in point always uses reel 0, even when reel positions are given.
            _positions[0] = SlotMachine.instance._symbolPositions[0, _symbols[0]];
            _positions[0].x -= SlotMachine.instance._symbolWidth / 2f;
            _positions[0].z = Z;

            for (int i = 0; i < _symbols.Length; ++i)
            {
                if (reelPositions != null)
                {
                    _positions[i + 1] = SlotMachine.instance._symbolPositions[reelPositions[i], _symbols[i]];
                }
                else
                {
                    _positions[i + 1] = SlotMachine.instance._symbolPositions[i, _symbols[i]];
                }
                _positions[i + 1].z = Z;
            }

            if (reelPositions != null)
            {
                _positions[_symbols.Length + 1] = SlotMachine.instance._symbolPositions[reelPositions[_symbols.Length - 1],
                                                                                        _symbols[_symbols.Length - 1]];
            }
            else
            {
                _positions[_symbols.Length + 1] = SlotMachine.instance._symbolPositions[_symbols.Length - 1,
                                                                                        _symbols[_symbols.Length - 1]];
            }
            _positions[_symbols.Length + 1].x += SlotMachine.instance._symbolWidth / 2f;
            _positions[_symbols.Length + 1].z = Z;
            // The key is "r" plus the rows, so rows 1, 0, 2 give "r102".
            _string = "r";
            for (int iii = 0;  iii < _symbols.Length;  ++iii)
            {
                _string += _symbols[ iii].ToString();
            }
        }
        else if (_symbols == null)
        {
            // Any other result with no symbols yields no points.
            _positions = new Vector3[0];
        }
        else
        {
            // Scatter-style results get one point per symbol, with no lead points. The key lists
            // reel and row pairs, for example "s_0,2_3,1".
            _positions = new Vector3[_symbols.Length];
            for (int i = 0; i < _symbols.Length; ++i)
            {
                _positions[i] = SlotMachine.instance._symbolPositions[_paylineResult._reelPositions[i], _symbols[i]];
                _positions[i].z = Z;           
            }

            StringBuilder stringBuilder = new StringBuilder("s");
            for (int i = 0; i < _symbols.Length; ++i)
            {
                stringBuilder.Append("_" + _paylineResult._reelPositions[i] + "," + _symbols[i]);
            }
            _string = stringBuilder.ToString();
        }
    }
}

/// <summary>
/// The model of the machine being played: its reels, bet, free spins, custom mechanics and the
/// hooks around spin resolution. (SlotMachineModel.cs holds PaylineResult and its helpers.)
/// </summary>
public class SlotMachineModel
{
	/// <summary>
	/// One machine's data file (Resources/machines/&lt;themeId&gt;.json): theme settings, reel strips,
	/// paylines (the visible row on each reel), payout table and bets.
	/// </summary>
	public class MachineData
	{
		public SlotReelModel.ReelConfigId _reelConfigId;
		/// <summary>
		/// Rows visible per reel; in ways themes Load raises it to the reel count to get the number
		/// of ways.
		/// </summary>
		public int _numSymbolsVisible = 3;
		public bool _use1024Paylines;
		public bool _useMinBet;
		public int _minBet;
		public int _scatterWinCountFreeSpins = 3;
		public int _freeSpinsAwarded;
		// the theme's music and free-spins music (Resources/music/<name>)
		public string _music, _freeSpinsMusic;
		public SymbolValue _extraSuspenseSymbol;
		public string[] _customMechanicsTypes = new string[0];
		public string[] _customMechanicsSerialized = new string[0];
		public List<SymbolValue[]> _reels = new List<SymbolValue[]>();
		public List<int[]> _payLines = new List<int[]>();
		public List<PayoutTable.Entry> _payouts = new List<PayoutTable.Entry>();
		public List<double> _betAmounts = new List<double>();
		public List<ReelSpinBlockData> _reelSpinBlocks = new List<ReelSpinBlockData>();
		// The payline renderer the theme's wins are drawn with: PaylineMesh, PaylineRageSpline or
		// PaylineVectrosity.
		public string _paylineRenderer;
	}

	/// <summary>
	/// A block of the theme's ReelSpinList: its extra spin time and one condition block.
	/// </summary>
	public class ReelSpinBlockData
	{
		public float _time;
		/// <summary>
		/// Starts empty, so a block without conditions has no null array.
		/// </summary>
		public ReelSpinConditionBlock.ReelSpinCondition[] _conditions = new ReelSpinConditionBlock.ReelSpinCondition[0];
		public bool _negate;
		public bool _or;
	}

	public SlotMachineSpinResolverModel _spinResolver;
	public SymbolCollectionManagerModel _symbolCollectionManagerModel;
	public SlotMachineThemeConfig _themeConfig;

	public int _numReels;
	public List<SlotReelModel> _reels = new List<SlotReelModel>();

	public bool _isFreeSpinning;
	public double _lastBetAmount;
	// Coins won in the free spins so far.
	public double _freeSpinsWin;
	/// <summary>
	/// Replaced by each spin's results.
	/// </summary>
	public List<PaylineResult> _lastResults = new List<PaylineResult>();

	public List<CustomMechanics> _customMechanics = new List<CustomMechanics>();

	// Called with the spin count after each spin.
	public Action<int> _onSlotMachineSpin;
	// Called with the count of bonus games played.
	public Action<int> _onBonusGamePlayed;
	// Called with the count of regular wins.
	public Action<int> _onSlotMachineWinRegular;

	/// <summary>
	/// Raised with the raw board before the best results are chosen, so handlers can change what
	/// gets scored.
	/// </summary>
	public event Action<SlotMachineSpinResolverModel.RawSpinResults> OnBeforeDetermineBestResultOnPayline;
	/// <summary>
	/// Raised while the resolver is still processing, so handlers may still write _payOut without
	/// the setter's error.
	/// </summary>
	public event Action<List<PaylineResult>, SpinResultSummary> OnPostProcessSpinResults;

	/// <summary>
	/// The bet the next paid spin will take; payouts use _lastBetAmount, which only a paid spin
	/// sets.
	/// </summary>
	public double _betAmount;
	public int _freeSpins;
	public int _freeSpinsAwarded;
	Brain _brain;

	public SlotMachineModel(Brain brain)
	{
		_brain = brain;
		// The resolver keeps this model, so spin resolution can read its theme config and reels.
		_spinResolver = new SlotMachineSpinResolverModel(this);
		_symbolCollectionManagerModel = new SymbolCollectionManagerModel();
		// Creates the stats object only when none exists; Spin reaches it through instance.
		if (SlotMachineSpinStats.instance == null)
		{
			new SlotMachineSpinStats();
		}
	}

	/// <summary>
	/// Takes a machine's data: the theme's settings onto themeConfig, the reels, paylines, payout
	/// table and bets, and the theme's custom mechanics (the old ones unloaded).
	/// </summary>
	public void Load(MachineData data, SlotMachineThemeConfig themeConfig)
	{
		_themeConfig = themeConfig;
		themeConfig._reelConfigId = data._reelConfigId;
		themeConfig._use1024Paylines = data._use1024Paylines;
		themeConfig._useMinBet = data._useMinBet;
		themeConfig._minBet = data._minBet;
		themeConfig._scatterWinCountFreeSpins = data._scatterWinCountFreeSpins;
		themeConfig._extraSuspenseSymbol = data._extraSuspenseSymbol;
		themeConfig._customMechanicsTypes = data._customMechanicsTypes;
		themeConfig._customMechanicsSerialized = data._customMechanicsSerialized;
		_freeSpinsAwarded = data._freeSpinsAwarded;
		// A new machine starts out of free spins, with none banked.
		_isFreeSpinning = false;
		_freeSpins = 0;

		_reels.Clear();
		foreach (SymbolValue[] strip in data._reels)
		{
			// One reel model per strip, so the reel count follows the data.
			_reels.Add(new SlotReelModel(strip, data._numSymbolsVisible));
		}
		_numReels = _reels.Count;

		_spinResolver._payoutTable = new PayoutTable();
		_spinResolver._payoutTable._entries = data._payouts;
		_spinResolver._payLines = data._payLines;
		// Ways themes use rows to the power of reels: 3 rows on 5 reels give 243, and 4 rows give
		// 1024. Other themes count the payline list.
		_spinResolver._numPayLines = data._use1024Paylines ? (int)Math.Pow(data._numSymbolsVisible, _numReels) : data._payLines.Count;

		BetAmountManager._betAmounts = data._betAmounts;
		// The first listed bet becomes the current bet, or 0 when the list is empty.
		_betAmount = data._betAmounts.Count > 0 ? data._betAmounts[0] : 0;

		// The old mechanics are unhooked before new ones are built, so two themes' hooks never run
		// together.
		UnloadCustomMechanics();
		for (int i = 0; i < data._customMechanicsTypes.Length; ++i)
		{
			// A missing or empty serialized entry deserializes from "{}".
			string json = i < data._customMechanicsSerialized.Length && !string.IsNullOrEmpty(data._customMechanicsSerialized[i]) ? data._customMechanicsSerialized[i] : "{}";
			// Calls JsonReader.Deserialize<T> with T taken from the type name. A name that
			// Type.GetType can't resolve yields null, and building the generic method then throws.
			_customMechanics.Add((CustomMechanics)typeof(JsonFx.Json.JsonReader).GetMethod("Deserialize").MakeGenericMethod(Type.GetType(data._customMechanicsTypes[i])).Invoke(null, new object[] { json }));
		}
		// All mechanics are built before any Load runs, so a Load can find another mechanic
		// through GetCustomMechanics.
		foreach (CustomMechanics mechanic in _customMechanics)
		{
			mechanic.Load(this, _brain);
		}
	}

	/// <summary>
	/// One spin: the bet taken (a free spin takes none and counts one down), the reels stopped at
	/// stops (random when null), the results scored and the win paid. Null when the balance can't
	/// cover the bet.
	/// </summary>
	public SpinResultSummary Spin(int[] stops = null)
	{
		// Captured first, so a free spin that retriggers still counts as free, and the spin that
		// awards free spins is a paid one.
		bool freeSpin = _isFreeSpinning;
		if (freeSpin)
		{
			--_freeSpins;
		}
		else if (!_brain._credits.TakeBet(_betAmount))
		{
			// A failed bet returns before any state changes.
			return null;
		}
		else
		{
			_lastBetAmount = _betAmount;
		}

		SpinResultSummary summary = new SpinResultSummary();
		// Only random spins under forced respins get the label; given stops leave the summary
		// unlabelled.
		if (stops == null && _symbolCollectionManagerModel._forcedRespins > 0)
		{
			summary._forcedResult = "dynamic tuning " + _symbolCollectionManagerModel._forcedSegmentName;
		}
		_lastResults = ResolveSpin(stops ?? _spinResolver.GetRandomStops(), summary);
		// Wins are credited on free spins too.
		_brain._credits.AddWin(summary._totalPayout);
		if (!freeSpin)
		{
			// Experience and points are earned only on paid spins, at the bet just taken.
			summary._totalXp = _brain._xp.AddExperienceForBet(_lastBetAmount);
			_brain._tdm.AddPointsForBet(_lastBetAmount, summary);
		}

		if (freeSpin)
		{
			_freeSpinsWin += summary._totalPayout;
		}
		if (summary._freeSpins > 0)
		{
			if (!_isFreeSpinning)
			{
				// A first award resets the free-spin win total; a retrigger during free spins
				// keeps adding to it.
				_freeSpinsWin = 0;
			}
			// With 1 free spin left and 5 awarded, the count goes to 0 and then to 5, and free
			// spinning goes on.
			_freeSpins += summary._freeSpins;
			_isFreeSpinning = true;
		}
		else if (freeSpin && _freeSpins <= 0)
		{
			_isFreeSpinning = false;
		}

		SlotMachineSpinStats.instance.AddStatsForBoard(_symbolCollectionManagerModel._finalBoard);
		SlotMachineSpinStats.instance.AddSpinResult(_lastResults);

		PersistedData pd = _brain._pd;
		// The persisted counters go up before the callbacks, which receive the new totals.
		pd.numSpins++;
		if (_onSlotMachineSpin != null)
		{
			_onSlotMachineSpin(pd.numSpins);
		}
		if (summary._totalPayout > 0)
		{
			pd.wins++;
			if (_onSlotMachineWinRegular != null)
			{
				_onSlotMachineWinRegular(pd.wins);
			}
		}
		return summary;
	}

	/// <summary>
	/// Stops the reels at stops and scores the board: every line (or way) and the scatters, the
	/// mechanics' hooks run while results may change. The summary gets the coins won at the last bet.
	/// </summary>
	public List<PaylineResult> ResolveSpin(int[] stops, SpinResultSummary summary)
	{
		SlotMachineSpinResolverModel.RawSpinResults raw = _spinResolver.GetRawResults(stops);
		if (OnBeforeDetermineBestResultOnPayline != null)
		{
			OnBeforeDetermineBestResultOnPayline(raw);
		}
		List<PaylineResult> results = _spinResolver.DetermineBestResults(raw, summary);
		if (OnPostProcessSpinResults != null)
		{
			OnPostProcessSpinResults(results, summary);
		}
		// Cleared after both hooks have run; from here, writes through _payOut log errors.
		_spinResolver._isProcessingResults = false;

		foreach (PaylineResult result in results)
		{
			// _payOut is a multiple of the bet: 2.5 at a last bet of 100 adds 250 coins. Free
			// spins pay at the last paid bet.
			summary._totalPayout += result._payOut * _lastBetAmount;
		}

		// Maps each board cell to its sprite data for the spin stats that Spin records.
		SymbolSpriteData[,] finalBoard = new SymbolSpriteData[raw._board.GetLength(0), raw._board.GetLength(1)];
		for (int reel = 0; reel < finalBoard.GetLength(0); ++reel)
		{
			for (int row = 0; row < finalBoard.GetLength(1); ++row)
			{
				finalBoard[reel, row] = _symbolCollectionManagerModel.GetSpriteData(raw._board[reel, row]);
			}
		}
		_symbolCollectionManagerModel._finalBoard = finalBoard;
		return results;
	}

	/// <summary>
	/// The first loaded mechanic of type T, or null when the machine has none.
	/// </summary>
	public T GetCustomMechanics<T>() where T : CustomMechanics
	{
		for (int i = 0; i < _customMechanics.Count; ++i)
		{
			// Checked in load order with as, so a subclass of T also matches and the first match
			// wins.
			T mechanic = _customMechanics[i] as T;
			if (mechanic != null)
			{
				return mechanic;
			}
		}
		return null;
	}

	/// <summary>
	/// Unhooks and drops the theme's mechanics (a new theme loaded, or the machine left).
	/// </summary>
	public void UnloadCustomMechanics()
	{
		foreach (CustomMechanics mechanic in _customMechanics)
		{
			// Each mechanic is unloaded before the list is cleared, so none stays hooked after it
			// is dropped.
			mechanic.Unload();
		}
		_customMechanics.Clear();
	}

	public void SetFreeSpins(int freeSpins)
	{
		_freeSpins = freeSpins;
	}

	public double GetBetAmount(bool forDisplay)
	{
		return _betAmount;
	}

	// No spin simulator runs in this build.
	public bool SimulatorRunning()
	{
		return false;
	}
}

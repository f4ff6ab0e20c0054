using System.Collections.Generic;

/// <summary>
/// Resolves a spin: the paylines, the payout table and the scoring of the stopped board.
/// </summary>
public class SlotMachineSpinResolverModel
{
	// Set while results are being scored; PaylineResult._payOut may only change then.
	public bool _isProcessingResults;
	public PayoutTable _payoutTable;
	public int _numPayLines;
	// Each payline gives the visible row on each reel, e.g. {1, 0, 2, 0, 1}.
	public List<int[]> _payLines = new List<int[]>();

	SlotMachineModel _model;

	public SlotMachineSpinResolverModel(SlotMachineModel model)
	{
		_model = model;
	}

	/// <summary>
	/// The symbols the board gives before the best result is chosen.
	/// </summary>
	public class RawSpinResults
	{
		// The stopped board, [reel, visible row].
		public SymbolValue[,] _board;
		// Every candidate (a payline may have two: its wilds alone, and its symbol); a mechanic may
		// set a candidate's _multiplier before the best of each payline is kept.
		public List<PaylineResult> _results = new List<PaylineResult>();
	}

	/// <summary>
	/// A stop on each reel's strip, from the tuning-seeded random source once tuning data has come
	/// (Brain.GotTuningData), else from Brain's own. Forced odds (dynamic tuning) spin the reels
	/// again _forcedRespins times for this spin and keep the board that pays most (positive) or
	/// least.
	/// </summary>
	public int[] GetRandomStops()
	{
		int[] stops = RollStops();
		SymbolCollectionManagerModel odds = _model._symbolCollectionManagerModel;
		if (odds._forcedRespins > 0)
		{
			double pays = GetPayout(stops);
			for (int i = 0; i < odds._forcedRespins; ++i)
			{
				int[] respin = RollStops();
				double respinPays = GetPayout(respin);
				if (odds._forcedPositiveInfluence ? respinPays > pays : respinPays < pays)
				{
					stops = respin;
					pays = respinPays;
				}
			}
			FC.Debug.Log(string.Format("SlotMachineSpinResolverModel: forced odds ({0}, {1}, {2} respins): the board pays {3:0.##}x the bet",
				odds._forcedSegmentName, odds._forcedPositiveInfluence ? "positive" : "negative", odds._forcedRespins, pays));
			odds._forcedRespins = 0;
		}
		return stops;
	}

	int[] RollStops()
	{
		UnityRandom rnd = Brain.instance._secureRnd ?? Brain.instance._rnd;
		int[] stops = new int[_model._numReels];
		for (int i = 0; i < stops.Length; ++i)
		{
			stops[i] = rnd.Range(0, _model._reels[i]._strip.Length);
		}
		return stops;
	}

	// What the board at these stops pays, in bets, before the mechanics' hooks.
	double GetPayout(int[] stops)
	{
		double pays = 0;
		foreach (PaylineResult result in DetermineBestResults(GetRawResults(stops), new SpinResultSummary()))
		{
			pays += result._payOut;
		}
		return pays;
	}

	/// <summary>
	/// Stops each reel at its stop and gives the board with every line's (or way's) candidates.
	/// Results may be changed from here until the model ends the processing.
	/// </summary>
	public RawSpinResults GetRawResults(int[] stops)
	{
		_isProcessingResults = true;
		RawSpinResults raw = new RawSpinResults();
		raw._board = new SymbolValue[_model._numReels, _model._reels[0]._numSymbolsVisible];
		for (int reel = 0; reel < _model._numReels; ++reel)
		{
			_model._reels[reel]._stopPosition = stops[reel];
			for (int row = 0; row < raw._board.GetLength(1); ++row)
			{
				raw._board[reel, row] = _model._reels[reel].GetSymbol(stops[reel] + row);
			}
		}

		if (_model._themeConfig._use1024Paylines)
		{
			AddWays(raw);
		}
		else
		{
			for (int i = 0; i < _payLines.Count; ++i)
			{
				AddPayline(raw, i);
			}
		}
		return raw;
	}

	/// <summary>
	/// The paying candidates, the best one of each payline with its multiplier applied, then the
	/// scatter; enough scatters award the machine's free spins in the summary.
	/// </summary>
	public List<PaylineResult> DetermineBestResults(RawSpinResults raw, SpinResultSummary summary)
	{
		List<PaylineResult> results = new List<PaylineResult>();
		foreach (PaylineResult result in raw._results)
		{
			if (result._match == PaylineResultMatchType.None)
			{
				continue;
			}
			result._payOut *= result._multiplier;
			PaylineResult last = results.Count > 0 ? results[results.Count - 1] : null;
			if (last != null && result._paylineId >= 0 && last._paylineId == result._paylineId)
			{
				if (result._payOut > last._payOut)
				{
					results[results.Count - 1] = result;
				}
			}
			else
			{
				results.Add(result);
			}
		}

		List<SymbolPosition> scatters = new List<SymbolPosition>();
		for (int reel = 0; reel < raw._board.GetLength(0); ++reel)
		{
			for (int row = 0; row < raw._board.GetLength(1); ++row)
			{
				if (raw._board[reel, row] == SymbolValue.Hi_Scatter)
				{
					scatters.Add(new SymbolPosition(reel, row));
				}
			}
		}
		// A scatter pays its table value times the whole bet.
		PayoutTable.Entry entry = _payoutTable.GetPayout(SymbolValue.Hi_Scatter);
		if (entry != null && scatters.Count > 0 && scatters.Count <= entry._payouts.Length && entry.GetPayout(scatters.Count) > 0)
		{
			PaylineResult result = new PaylineResult(_model, PaylineResultMatchType.Scatter, SymbolValue.Hi_Scatter, scatters.Count, false);
			result._payOut = entry.GetPayout(scatters.Count);
			result._paylineId = -1;
			result.SetPositionsFromList(scatters);
			results.Add(result);
		}
		if (scatters.Count >= _model._themeConfig._scatterWinCountFreeSpins)
		{
			summary._freeSpins = _model._freeSpinsAwarded;
		}
		return results;
	}

	static bool IsScatter(SymbolValue symbol)
	{
		return symbol == SymbolValue.Hi_Scatter || symbol == SymbolValue.Hi_Bonus;
	}

	/// <summary>
	/// Left to right: the leading wilds alone (when wilds pay), and the first other symbol with the
	/// wilds and itself that follow.
	/// </summary>
	void AddPayline(RawSpinResults raw, int lineId)
	{
		int[] rows = _payLines[lineId];
		SymbolValue[] line = new SymbolValue[rows.Length];
		for (int reel = 0; reel < rows.Length; ++reel)
		{
			line[reel] = raw._board[reel, rows[reel]];
		}
		int wilds = 0;
		while (wilds < line.Length && line[wilds] == SymbolValue.Hi_Wild)
		{
			++wilds;
		}
		if (wilds > 0 && _payoutTable.GetPayout(SymbolValue.Hi_Wild) != null)
		{
			AddLineResult(raw, lineId, line, SymbolValue.Hi_Wild, wilds);
		}
		if (wilds < line.Length && !IsScatter(line[wilds]))
		{
			SymbolValue symbol = line[wilds];
			int count = wilds;
			while (count < line.Length && (line[count] == symbol || line[count] == SymbolValue.Hi_Wild))
			{
				++count;
			}
			AddLineResult(raw, lineId, line, symbol, count);
		}
	}

	void AddLineResult(RawSpinResults raw, int lineId, SymbolValue[] line, SymbolValue symbol, int count)
	{
		ProcessPaylineData data = new ProcessPaylineData();
		data._originalSymbols = line;
		data._symbols = (SymbolValue[])line.Clone();
		for (int i = 0; i < count; ++i)
		{
			data._symbols[i] = symbol;
		}
		PaylineResult result = new PaylineResult(_model, PaylineResultMatchType.InARow, symbol, count, false);
		result._paylineId = lineId;
		result._symbolPositions = _payLines[lineId];
		result._processPaylineData = data;
		raw._results.Add(result);
	}

	/// <summary>
	/// Ways: for each paying symbol, the reels in a row from the left that show it (or a wild); the
	/// ways are the product of the matching cells on those reels.
	/// </summary>
	void AddWays(RawSpinResults raw)
	{
		foreach (PayoutTable.Entry entry in _payoutTable._entries)
		{
			if (!string.IsNullOrEmpty(entry._groupName) || IsScatter(entry._symbol) || entry._symbol == SymbolValue.Hi_Wild)
			{
				continue;
			}
			List<List<SymbolPosition>> positions = new List<List<SymbolPosition>>();
			int ways = 1;
			for (int reel = 0; reel < raw._board.GetLength(0); ++reel)
			{
				List<SymbolPosition> cells = new List<SymbolPosition>();
				for (int row = 0; row < raw._board.GetLength(1); ++row)
				{
					if (raw._board[reel, row] == entry._symbol || raw._board[reel, row] == SymbolValue.Hi_Wild)
					{
						cells.Add(new SymbolPosition(reel, row));
					}
				}
				if (cells.Count == 0)
				{
					break;
				}
				ways *= cells.Count;
				positions.Add(cells);
			}
			if (positions.Count > 0)
			{
				PaylineResult result = new PaylineResult(_model, PaylineResultMatchType.InARow, entry._symbol, positions.Count, false, "", 0, ways);
				result._paylineId = -1;
				result._positionsByReel = positions;
				result.SetPositionsFromList(positions);
				raw._results.Add(result);
			}
		}
	}

	/// <summary>
	/// The symbols along one payline: as they landed (_originalSymbols) and after substitutions
	/// (_symbols), with the algorithm used.
	/// </summary>
	public class ProcessPaylineData
	{
		public SymbolValue[] _symbols;
		public SymbolValue[] _originalSymbols;
		public int _algo;

		/// <summary>
		/// The cells of the result's matched run that count as the symbol only through a
		/// substitution: the landed symbol differs but the substituted one is the symbol.
		/// </summary>
		public int NumActiveSubstitutions(PaylineResult result, SymbolValue symbol)
		{
			if (_symbols == null || _originalSymbols == null)
			{
				return 0;
			}
			int num = 0;
			int start = result._matchPositionStart;
			for (int i = start; i < start + result._count && i < _symbols.Length && i < _originalSymbols.Length; ++i)
			{
				if (_symbols[i] == symbol && _originalSymbols[i] != symbol)
				{
					++num;
				}
			}
			return num;
		}
	}
}

using System.Collections.Generic;

/// <summary>
/// Wilds that multiply the wins they take part in. Each spin it is applied to draws one of the
/// multipliers listed for the value it is given; every wild on the board carries it, and every
/// paying candidate with a wild in its run is multiplied by it.
/// </summary>
public class WildsMultiplier : CustomMechanics
{
	public class WildEntry
	{
		public int _multiplier;
	}

	// The multipliers a wild may carry, by the value ApplyMultiplier is given (the free-spins
	// tier's spin count: 15 gives 5, 8 or 10).
	public Dictionary<int, int[]> _multipliers = new Dictionary<int, int[]>();
	// True when this spin's wilds gave a multiplier.
	public bool _triggered;
	// This spin's wilds, each with its multiplier.
	public List<WildEntry> _wilds = new List<WildEntry>();

	SlotMachineSpinResolverModel.RawSpinResults _applied;

	protected override void Init()
	{
		_model.OnBeforeDetermineBestResultOnPayline += OnBeforeDetermineBestResultOnPayline;
	}

	public override void Unload()
	{
		_model.OnBeforeDetermineBestResultOnPayline -= OnBeforeDetermineBestResultOnPayline;
	}

	// A spin it is not applied to has no multiplied wilds (whichever mechanic's hook runs first).
	void OnBeforeDetermineBestResultOnPayline(SlotMachineSpinResolverModel.RawSpinResults rawSpinResults)
	{
		if (rawSpinResults != _applied)
		{
			_triggered = false;
			_wilds.Clear();
		}
	}

	public void ApplyMultiplier(SlotMachineSpinResolverModel.RawSpinResults rawSpinResults, int multiplier)
	{
		_applied = rawSpinResults;
		_triggered = false;
		_wilds.Clear();
		int[] multipliers;
		if (!_multipliers.TryGetValue(multiplier, out multipliers) || multipliers.Length == 0)
		{
			FC.Debug.LogError("WildsMultiplier: no multipliers for " + multiplier);
			return;
		}
		SymbolValue[,] board = rawSpinResults._board;
		foreach (SymbolValue symbol in board)
		{
			if (symbol == SymbolValue.Hi_Wild)
			{
				_wilds.Add(new WildEntry());
			}
		}
		if (_wilds.Count == 0)
		{
			return;
		}
		int x = multipliers[(_brain._secureRnd ?? _brain._rnd).Range(0, multipliers.Length)];
		foreach (WildEntry wild in _wilds)
		{
			wild._multiplier = x;
		}
		foreach (PaylineResult result in rawSpinResults._results)
		{
			if (result._match == PaylineResultMatchType.None || !HasWild(board, result))
			{
				continue;
			}
			result._multiplier = x;
			_triggered = true;
			if (!_model.SimulatorRunning())
			{
				FC.Debug.Log(string.Format("WildsMultiplier: x{0} ({1}) on {2}: {3}", x, string.Join(", ", multipliers),
					result._paylineId >= 0 ? "line " + (result._paylineId + 1) : result._accumulate + " ways", result.ToFancyString()));
			}
		}
	}

	static bool HasWild(SymbolValue[,] board, PaylineResult result)
	{
		for (int i = 0; i < result._reelPositions.Length; ++i)
		{
			int reel = result._reelPositions[i];
			if (reel >= result._matchPositionStart && reel < result._matchPositionStart + result._count &&
				board[reel, result._symbolPositions[i]] == SymbolValue.Hi_Wild)
			{
				return true;
			}
		}
		return false;
	}
}

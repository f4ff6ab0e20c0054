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

	/// <summary>
	/// The symbols the board gives before the best result is chosen.
	/// </summary>
	public class RawSpinResults
	{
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

/// <summary>
/// One reel of the model: how many symbols it holds, how many show, and its view.
/// </summary>
public class SlotReelModel
{
	// Hidden symbols kept above and below the visible ones, so the reel can scroll.
	public const int EXTRA_SYMBOLS_TOP = 1;
	public const int EXTRA_SYMBOLS_BOT = 1;

	public enum ReelConfigId
	{
		Config3x5,
		Config4x5,
		Config3x3
	}

	// Every symbol on the reel, hidden ones included.
	public int _numSymbols;
	public int _numSymbolsVisible;
	// Index of the middle symbol in _view._symbolsFromTopToBottom.
	public int _middleSymbol;
	public SlotReelDistance _view;

	// The reel strip, and the strip index shown in the first visible row.
	public SymbolValue[] _strip;
	public int _stopPosition;

	public SlotReelModel(SymbolValue[] strip, int numSymbolsVisible)
	{
		_strip = strip;
		_numSymbolsVisible = numSymbolsVisible;
		_numSymbols = EXTRA_SYMBOLS_TOP + numSymbolsVisible + EXTRA_SYMBOLS_BOT;
		_middleSymbol = EXTRA_SYMBOLS_TOP + numSymbolsVisible / 2;
	}

	/// <summary>
	/// The symbol at a strip index; the strip wraps round both ways.
	/// </summary>
	public SymbolValue GetSymbol(int index)
	{
		int len = _strip.Length;
		return _strip[(index % len + len) % len];
	}
}

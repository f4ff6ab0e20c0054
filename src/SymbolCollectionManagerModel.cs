using System.Collections.Generic;

/// <summary>
/// The board of the last spin and the odds the next spins are forced to.
/// </summary>
public class SymbolCollectionManagerModel
{
	// The stopped board, [reel, visible row].
	public SymbolSpriteData[,] _finalBoard;
	// The sprites of the symbols, one named after each symbol.
	public tk2dSpriteCollectionData _collection;
	Dictionary<SymbolValue, SymbolSpriteData> _sprites = new Dictionary<SymbolValue, SymbolSpriteData>();

	// Dynamic tuning: the next spin's board is the best (or worst) of it and _forcedRespins more
	// (SlotMachineSpinResolverModel.GetRandomStops).
	public bool _forcedPositiveInfluence;
	public int _forcedRespins;
	public string _forcedSegmentName;

	public void ForceOdds(bool positiveInfluence, int numRespins, string segmentName)
	{
		_forcedPositiveInfluence = positiveInfluence;
		_forcedRespins = numRespins;
		_forcedSegmentName = segmentName;
	}

	/// <summary>
	/// The symbol's sprite in the collection (the first sprite when there is no collection).
	/// </summary>
	public SymbolSpriteData GetSpriteData(SymbolValue symbol)
	{
		SymbolSpriteData data;
		if (!_sprites.TryGetValue(symbol, out data))
		{
			data = new SymbolSpriteData();
			data._symbolValue = symbol;
			data._collection = _collection;
			data._spriteId = _collection != null ? _collection.GetSpriteIdByName(symbol.ToString()) : 0;
			_sprites[symbol] = data;
		}
		return data;
	}
}

/// <summary>
/// The board of the last spin and the odds the next spins are forced to.
/// </summary>
public class SymbolCollectionManagerModel
{
	// The stopped board, [reel, visible row].
	public SymbolSpriteData[,] _finalBoard;

	// Dynamic tuning: better (or worse) odds for the next _forcedRespins spins (issue 9 applies them).
	public bool _forcedPositiveInfluence;
	public int _forcedRespins;
	public string _forcedSegmentName;

	public void ForceOdds(bool positiveInfluence, int numRespins, string segmentName)
	{
		_forcedPositiveInfluence = positiveInfluence;
		_forcedRespins = numRespins;
		_forcedSegmentName = segmentName;
	}
}

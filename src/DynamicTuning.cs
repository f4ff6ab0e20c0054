/*
 * Holds one dynamic odds rule: IsValid checks respin count, bet bounds and a random roll, and
 * Activate forces the symbol odds on the current slot machine.
 */
using UnityEngine;

public class DynamicTuning {

	public string _segmentName;
	public float _percentChanceToTrigger;
	public bool _positiveInfluence;
	public int _numRespins;

	public float _minBet;
	public float _maxBet;

	public DynamicTuning () {
	
	}

	/// <summary>
	/// Bounds of 0 or below are ignored. The roll divided by 100 must not exceed
	/// _percentChanceToTrigger, so 0.25 passes a roll of 25 but not 30; every call rolls anew.
	/// </summary>
	public bool IsValid(double betAmount)
	{
		if (_numRespins <= 0)
		{
			return false;
		}
		if (_minBet > 0 && betAmount < _minBet)
		{
			return false;
		}
		if (_maxBet > 0 && betAmount > _maxBet)
		{
			return false;
		}
		float chanceToTrigger = Brain.instance._secureRnd.Range(0, 100) / 100f;
		if (chanceToTrigger > _percentChanceToTrigger)
		{
			return false;
		}

		return true;
	}

	public void Activate()
	{
		SymbolCollectionManagerModel scmm = Brain.instance._slotMachineModel._symbolCollectionManagerModel;
		scmm.ForceOdds(_positiveInfluence, _numRespins, _segmentName);
	}

	public string ToString()
	{
		return string.Format("Segment name: {0}, Percent chance: {1}, Positive? {2}, Num respins: {3}, Valid Bet Range: {4}-{5}", _segmentName, _percentChanceToTrigger, _positiveInfluence, _numRespins, _minBet, _maxBet);
	}
}

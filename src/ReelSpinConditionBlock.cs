/*
 * Holds serialized conditions for reel-spin stages. Each ReelSpinCondition names required symbols
 * with a min and max count, the reels to check, free-spin and win-type filters, a percent chance
 * and scatter spin counts. The block adds its own _negate and _or flags over its list. Reset
 * returns a condition to null arrays, zero numbers, false flags and DontCare enums.
 */
using UnityEngine;
using ZENLANIX.EditorAttributes;
using ZENLANIX.Framework;
using System;

[Serializable]
public class ReelSpinConditionBlock : MonoBehaviour {

	[Serializable]
	public class ReelSpinCondition
	{
		
		[Header("Symbols required")]
		public SymbolValue[]		_values;
		public int					_min;
		public int					_max;
		
		[Header("Reel Options")]
		public bool 				_anyReel;
		public bool					_thisReel;
		public int[]				_reelIds;
		public bool					_reelsStopAtSamePlace;
		
		[Header("Logic options")]
		public bool					_negate;
		
		[Header("Misc")]
		public ReelSpinFreeSpinEnum	_freeSpinLogic;
		
		public ReelSpinWinTypeEnum	_winType;
		public float				_percentChance;
		public int					_numSpinsTriggerScatter;
		public int					_numSpinsTriggerScatterDuringFreeSpins;
		public bool					_cancelSpinBasedOnMidSpinOutcomes;
		public void Reset()
		{
			_values = null;
			_min = 0;
			_max = 0;
			_anyReel = false;
			_thisReel = false;
			_reelIds = null;
			_reelsStopAtSamePlace = false;
			_negate = false;
			_freeSpinLogic = ReelSpinFreeSpinEnum.DontCare;
			_winType = ReelSpinWinTypeEnum.DontCare;
			_percentChance = 0f;
			_numSpinsTriggerScatter = 0;
			_numSpinsTriggerScatterDuringFreeSpins = 0;
			_cancelSpinBasedOnMidSpinOutcomes = false;
		}
	}
	
	public ReelSpinCondition[]	_conditions;
	
	[Header("Logic options")]
	public bool					_negate;
	public bool					_or;
}

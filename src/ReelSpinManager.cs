using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Times the reel spins of the machine being played: when each reel stops, which reels wait in
/// suspense, and the theme's ReelSpinList blocks.
/// </summary>
public class ReelSpinManager : MonoBehaviour
{
	/// <summary>
	/// Seconds from the spin's start at which each reel stops: the first after the start delay and
	/// _firstReelSpinTime, each next one _spinTimeDelta later. A reel waits in suspense
	/// (_suspenseTimeDelta times its multiplier longer) when the reels before it show one scatter
	/// short of free spins, or the theme's extra suspense symbol on two reels. A block of the theme's
	/// ReelSpinList whose conditions hold for a reel adds its _time to that reel.
	/// </summary>
	public float[] GetReelStopTimes(SlotMachineSpinConfig config, SlotMachineModel model, List<SlotReelDistance> reels, ReelSpinList list)
	{
		SymbolSpriteData[,] board = model._symbolCollectionManagerModel._finalBoard;
		SlotMachineThemeConfig theme = model._themeConfig;
		ReelSpinBlock[] blocks = list != null ? list.GetComponentsInChildren<ReelSpinBlock>(true) : new ReelSpinBlock[0];
		float[] times = new float[model._numReels];
		float time = config._delayBeforeFirstReelStartSpin + config._firstReelSpinTime - config._spinTimeDelta;
		int scatters = 0;
		int extraReels = 0;
		for (int reel = 0; reel < times.Length; ++reel)
		{
			time += config._spinTimeDelta;
			reels[reel]._isSuspense = scatters >= theme._scatterWinCountFreeSpins - 1 || extraReels >= 2;
			if (reels[reel]._isSuspense)
			{
				time += config._suspenseTimeDelta * config._suspenseReelMultiplier[Mathf.Min(reel, config._suspenseReelMultiplier.Length - 1)];
			}
			foreach (ReelSpinBlock block in blocks)
			{
				if (BlockHolds(block, board, reel, model._isFreeSpinning))
				{
					time += block._time;
				}
			}
			times[reel] = time;

			bool extra = false;
			for (int row = 0; row < board.GetLength(1); ++row)
			{
				SymbolValue symbol = board[reel, row]._symbolValue;
				scatters += symbol == SymbolValue.Hi_Scatter ? 1 : 0;
				extra |= theme._extraSuspenseSymbol != SymbolValue.None && symbol == theme._extraSuspenseSymbol;
			}
			extraReels += extra ? 1 : 0;
		}
		return times;
	}

	/// <summary>
	/// A block holds when all its condition blocks do (none: always). A condition block joins its
	/// conditions with AND (OR when _or is set), then _negate turns it round.
	/// </summary>
	static bool BlockHolds(ReelSpinBlock block, SymbolSpriteData[,] board, int reelId, bool freeSpinning)
	{
		foreach (ReelSpinConditionBlock conditionBlock in block._conditions ?? new ReelSpinConditionBlock[0])
		{
			bool holds = !conditionBlock._or;
			foreach (ReelSpinConditionBlock.ReelSpinCondition condition in conditionBlock._conditions)
			{
				bool met = ConditionHolds(condition, board, reelId, freeSpinning);
				holds = conditionBlock._or ? holds || met : holds && met;
			}
			if (holds == conditionBlock._negate)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Between _min and _max (0: no upper bound) cells show one of _values on the reels asked for:
	/// any reel, this reel, the listed ones, or else the reels before this one; and the free-spins
	/// state matches.
	/// </summary>
	static bool ConditionHolds(ReelSpinConditionBlock.ReelSpinCondition condition, SymbolSpriteData[,] board, int reelId, bool freeSpinning)
	{
		int count = 0;
		for (int reel = 0; reel < board.GetLength(0); ++reel)
		{
			bool counted = condition._anyReel || (condition._thisReel ? reel == reelId :
				condition._reelIds != null && condition._reelIds.Length > 0 ? System.Array.IndexOf(condition._reelIds, reel) >= 0 : reel < reelId);
			for (int row = 0; counted && row < board.GetLength(1); ++row)
			{
				count += condition._values != null && System.Array.IndexOf(condition._values, board[reel, row]._symbolValue) >= 0 ? 1 : 0;
			}
		}
		bool met = count >= condition._min && (condition._max <= 0 || count <= condition._max)
			&& (condition._freeSpinLogic == ReelSpinFreeSpinEnum.DontCare || (condition._freeSpinLogic == ReelSpinFreeSpinEnum.FreeSpinsOnly) == freeSpinning);
		return met != condition._negate;
	}
}

/*
 * Tracks first-time milestones: spin counts, levels, bonus games, machine unlocks, coin and promo
 * purchases and the first regular win. Once persisted data loads, it binds to the saved set of
 * completed objective ids and calls Setup. For each event source, Setup builds a TrackingItem that
 * holds only the unfinished thresholds in ascending order. It subscribes the item's Track method
 * and gives the item a delegate that detaches it once every threshold is met. Each completion goes
 * through CompleteObjectiveFunc, which records the id in the shared set and uploads an ftue event.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

using UnityEngine;
using JsonFx.Json;

public class Tracking 
{
	/// <summary>
	/// Set by the most recently constructed Tracking; the static helpers return false while it is
	/// null.
	/// </summary>
	public static Tracking instance;

	public List<TrackingItem> _objectiveTypes = new List<TrackingItem>();
	/// <summary>
	/// This is the same HashSet object stored in PersistedData, so ids added here persist along
	/// with that data.
	/// </summary>
	public HashSet<int> _completedObjectives;
	public Brain _brain;

	public Tracking(Brain brain)
	{
		instance = this;
		_brain = brain;
		
		DataPersister.instance.AddOnDataLoadedCallback(OnDataLoadedCb);
	}

	void OnDataLoadedCb(PersistedData data)
	{
		// A save without the set gets a new empty one, stored back into the data so later
		// additions are persisted.
		if (data.completedObjectives == null)
		{
			_completedObjectives = new HashSet<int>();
			data.completedObjectives = _completedObjectives;
		}
		else
		{
			_completedObjectives = data.completedObjectives;
		}

		// Setup reads _completedObjectives, so it has to run after the set is assigned above.
		Setup();
	}

	public void Setup()
	{
		// Setup can run again on a later data load; each old item's untrack delegate detaches it
		// from its event before the items are rebuilt.
		foreach (TrackingItem ti in _objectiveTypes)
		{
			ti.Destroy();
		}
		_objectiveTypes.Clear();

		TrackingItem spins = new TrackingItem();
		// Thresholds go in ascending order because TrackingItem checks them one at a time in queue
		// order; if Spin1 and Spin10 are already complete, the first target is 20.
		AddIntObjective(spins, TrackingObjective.Spin1, 1, delegate {
            TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.ftue)
            {
                cnt = 1,
                mmpName = "spin_001"
            }, false);
        });
		AddIntObjective(spins, TrackingObjective.Spin10, 10);
		AddIntObjective(spins, TrackingObjective.Spin20, 20);
		AddIntObjective(spins, TrackingObjective.Spin50, 50);
		AddIntObjective(spins, TrackingObjective.Spin100, 100);
		AddIntObjective(spins, TrackingObjective.Spin200, 200);
		AddIntObjective(spins, TrackingObjective.Spin300, 300);

		// When every objective in the group is complete, the item is neither subscribed nor kept.
		if (spins.ObjectivesLeft > 0)
		{
			spins.SetReady
			(
				delegate
				{
					_brain._slotMachineModel._onSlotMachineSpin -= spins.Track;
				}
			);
			_brain._slotMachineModel._onSlotMachineSpin -= spins.Track;
			_brain._slotMachineModel._onSlotMachineSpin += spins.Track;

			_objectiveTypes.Add(spins);
		}


		TrackingItem levelUps = new TrackingItem();
		AddIntObjective(levelUps, TrackingObjective.Level2, 2, delegate {
            TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.ftue)
            {
                cnt = 1,
                mmpName = "level_002"
            }, false);
        });
		AddIntObjective(levelUps, TrackingObjective.Level6, 6);
		AddIntObjective(levelUps, TrackingObjective.Level9, 9);

		if (levelUps.ObjectivesLeft > 0)
		{
			levelUps.SetReady
			(
				delegate
				{
					_brain._xp._onLevelIncreased -= levelUps.Track;
				}
			);
			_brain._xp._onLevelIncreased += levelUps.Track;
			
			_objectiveTypes.Add(levelUps);
		}

		TrackingItem bonusGames = new TrackingItem();
		AddIntObjective(bonusGames, TrackingObjective.BonusGame1, 1);
		AddIntObjective(bonusGames, TrackingObjective.BonusGame3, 3);
		AddIntObjective(bonusGames, TrackingObjective.BonusGame5, 5);
		AddIntObjective(bonusGames, TrackingObjective.BonusGame10, 10);

		if (bonusGames.ObjectivesLeft > 0)
		{
			bonusGames.SetReady
			(
				delegate
				{
					_brain._slotMachineModel._onBonusGamePlayed -= bonusGames.Track;
				}
			);
			_brain._slotMachineModel._onBonusGamePlayed -= bonusGames.Track;
			_brain._slotMachineModel._onBonusGamePlayed += bonusGames.Track;
			
			_objectiveTypes.Add(bonusGames);
		}

		TrackingItem slotMachines = new TrackingItem();
		// A threshold of 0 is met by the first unlock callback with any non-negative counter.
		AddIntObjective(slotMachines, TrackingObjective.SlotMachine1, 0);
		AddIntObjective(slotMachines, TrackingObjective.SlotMachine2, 1, delegate {
            TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.ftue)
            {
                cnt = 1,
                mmpName = "machine_unlock_01"
            }, false);
        });
		AddIntObjective(slotMachines, TrackingObjective.SlotMachine3, 2);
		AddIntObjective(slotMachines, TrackingObjective.SlotMachine4, 3);

		if (slotMachines.ObjectivesLeft > 0)
		{
			slotMachines.SetReady
			(
				delegate
				{
					KeyManager.OnMachineUnlock -= slotMachines.Track;
				}
			);
			KeyManager.OnMachineUnlock += slotMachines.Track;
			
			_objectiveTypes.Add(slotMachines);
		}

		TrackingItem coinPurchases = new TrackingItem();
		AddIntObjective(coinPurchases, TrackingObjective.BoughtCoins, 1);

		if (coinPurchases.ObjectivesLeft > 0)
		{
			coinPurchases.SetReady
			(
				delegate
				{
					// The purchase callbacks are single delegate fields, so assigning replaces any
					// previous handler and clearing sets the field to null.
					IAPManager._onCoinSkuBought = null;
				}
			);
			IAPManager._onCoinSkuBought = coinPurchases.Track;
			
			_objectiveTypes.Add(coinPurchases);
		}

		TrackingItem promoPurchases = new TrackingItem();
		AddIntObjective(promoPurchases, TrackingObjective.BoughtPromo, 1);

		if (promoPurchases.ObjectivesLeft > 0)
		{
			promoPurchases.SetReady
			(
				delegate
				{
					IAPManager._onPromoSkuBought = null;
				}
			);
			IAPManager._onPromoSkuBought = promoPurchases.Track;

			_objectiveTypes.Add(promoPurchases);
		}

		TrackingItem regularWins = new TrackingItem();
		// The extra action for the first regular win shows the tutorial slider only if one exists.
		AddIntObjective(regularWins, TrackingObjective.Win1, 1, delegate {
			if (SliderOutOfBoosts.instanceMatchTutorial != null)
			{
				SliderOutOfBoosts.instanceMatchTutorial.Show();
			}
		});

		if (regularWins.ObjectivesLeft > 0)
		{
			regularWins.SetReady
			(
				delegate
				{
					_brain._slotMachineModel._onSlotMachineWinRegular -= regularWins.Track;
				}
			);
			_brain._slotMachineModel._onSlotMachineWinRegular -= regularWins.Track;
			_brain._slotMachineModel._onSlotMachineWinRegular += regularWins.Track;
			
			_objectiveTypes.Add(regularWins);
		}
	}
	
	private void AddIntObjective(TrackingItem ti, TrackingObjective objective, int amt, Action completeObjectiveFunc = null)
	{
		// Completed objectives are left out, so their thresholds and extra actions never run
		// again.
		if (!_completedObjectives.Contains((int)objective))
		{
			ti.AddIntItem(objective, amt, completeObjectiveFunc);
		}
	}
	
	private void AddFloatObjective(TrackingItem ti, TrackingObjective objective, float amt, Action completeObjectiveFunc = null)
	{
		if (!_completedObjectives.Contains((int)objective))
		{
			ti.AddFloatItem(objective, amt, completeObjectiveFunc);
		}
	}
	
	public static bool IsObjectiveComplete(TrackingObjective objective)
	{
		if (instance != null)
		{
			return instance._completedObjectives.Contains((int)objective);
		}
		
		return false;
	}

	public static bool CompleteObjective(TrackingObjective objective)
	{
		if (instance != null)
		{
			return instance.CompleteObjectiveFunc(objective);
		}
		
		return false;
	}

	public bool CompleteObjectiveFunc(TrackingObjective objective)
	{
		// A repeated completion returns false and uploads nothing.
		if (_completedObjectives.Contains((int)objective))
		{
			FC.Debug.Log("tried to CompleteObjective, but already complete: " + objective);
			return false;
		}

		FC.Debug.Log("CompleteObjective: " + objective);

		_completedObjectives.Add((int)objective);
		
		// The event carries the current machine name in sub3 and the objective's enum name in
		// sub6.
		TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.ftue) 
		                           {
			sub3 =  HelperMethods.CurrentSlotMachineName,
			sub6 = objective.ToString(),
			cnt = 1
		});

		return true;
	}
}

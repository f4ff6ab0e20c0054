/*
 * Runs a free-spins round whose tier sets both the number of spins and the value passed to the
 * wilds multiplier mechanic. SetStartingOption records a tier, grants its spins and resets the
 * persisted multipliers, while SetContinuousOption only records a tier. While free spinning, the
 * payline hook hands the tier's number to WildsMultiplier, and the post-process hook replaces any
 * retrigger award with that same count. Init and Unload subscribe to and release the same two
 * model events, so they must be paired.
 */
using UnityEngine;

public  class FreeSpinsWithMultipliers : CustomMechanics
{
    public enum Multipliers
    {
        x2x3x5,
        x3x5x8,
        x5x8x10,
        x8x10x15,
        x10x15x30,
        END
    }
    
    /// <summary>
    /// Null when the model has no WildsMultiplier; the payline hook then does nothing, but
    /// retrigger handling still runs.
    /// </summary>
    private WildsMultiplier _wildsMulitiplier;

    public Multipliers _startingOption { get; private set; }

    protected override void  Init()
    {
        _wildsMulitiplier = _model.GetCustomMechanics<WildsMultiplier>();
        if (_wildsMulitiplier == null)
            FC.Debug.LogError("No WildsMultiplier found.");

        _model.OnPostProcessSpinResults += OnPostProcessSpinResults;
        _model.OnBeforeDetermineBestResultOnPayline += OnBeforeDetermineBestResultOnPayline;
    }
    
    public override void Unload()
    {
        _model.OnPostProcessSpinResults -= OnPostProcessSpinResults;
        _model.OnBeforeDetermineBestResultOnPayline -= OnBeforeDetermineBestResultOnPayline;
    }
    
    /// <summary>
    /// Example: x5x8x10 sets 15 free spins on the model and on the spin button, then clears the
    /// stored multipliers.
    /// </summary>
    public void SetStartingOption(Multipliers m)
    {
        _startingOption = m;
        int freeSpins = FreeSpinsFromMulitplier(m);
        _model.SetFreeSpins(freeSpins);
        SlotMachine.instance._uiManagerSlotMachine.SetSpinButtonText(freeSpins);

        PersistedDataChangeInfoCustomFreeSpinsMultiplier.ResetMultipliers(_brain);
    }
    
    /// <summary>
    /// Unlike SetStartingOption, leaves the spin count, the button text and the persisted
    /// multipliers untouched.
    /// </summary>
    public void SetContinuousOption(Multipliers m)
    {
        _startingOption = m;
    }
    
    /// <summary>
    /// Returns 25, 20, 15, 13 or 10 spins for the five tiers, from lowest to highest multiplier;
    /// END or any other value yields 0.
    /// </summary>
    private int FreeSpinsFromMulitplier(Multipliers m)
    {
        int freeSpins = 0;
        switch (m)
        {
            case Multipliers.x2x3x5:
            {
                freeSpins = 25;
                break;
            }
            case Multipliers.x3x5x8:
            {
                freeSpins = 20;
                break;
            }
            case Multipliers.x5x8x10:
            {
                freeSpins = 15;
                break;
            }
            case Multipliers.x8x10x15:
            {
                freeSpins = 13;
                break;
            }
            case Multipliers.x10x15x30:
            {
                freeSpins = 10;
                break;
            }
        }

        return freeSpins;
    }

    private void OnBeforeDetermineBestResultOnPayline(SlotMachineSpinResolverModel.RawSpinResults rawSpinResults)
    {
        if (_wildsMulitiplier == null)
            return;
        
        if (_model._isFreeSpinning)
            _wildsMulitiplier.ApplyMultiplier(rawSpinResults, FreeSpinsFromMulitplier(_startingOption));

    }
    
    private void OnPostProcessSpinResults(System.Collections.Generic.List<PaylineResult> results, SpinResultSummary summary)
    {
        if (summary._freeSpins == 0)
            return;

        if (_model._isFreeSpinning)
        {
            // A retrigger grants the tier's count, not the raw award: under x10x15x30 any nonzero
            // award becomes 10.
            summary._freeSpins = FreeSpinsFromMulitplier(_startingOption);
        
            if (!_model.SimulatorRunning())
                FC.Debug.LogFormat("FreeSpnsWithMultipliers: retrigger : {0:N0} with {1}", summary._freeSpins, _startingOption);
        }
        else
        {
            // A new round: its tier is still to be chosen, so the last round's is not read back.
            _brain.GetGenericKeyValueCollection().Remove(PersistedDataChangeInfoCustomFreeSpinsMultiplier.BETWEEN_SPINS_OPTION_KEY);
        }
    }
}

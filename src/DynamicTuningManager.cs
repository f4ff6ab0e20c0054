/*
 * Keeps the dynamic tuning rules and, on each slot machine spin, applies the first rule whose
 * checks pass. Rules can arrive before the manager exists, because they sit in a static array that
 * the constructor picks up.
 */
using UnityEngine;

public class DynamicTuningManager {
	
	public int _spinsSincePurchase;
	public static DynamicTuningManager instance;
	public static DynamicTuning[] _tuning;

	private Brain _brain;
	public DynamicTuningManager (Brain brain){
		instance = this;
		_brain = brain;
		PersistedData pd = _brain._pd;
		
		_brain._slotMachineModel._onSlotMachineSpin += GotSpin;
		if (_tuning != null)
		{
			GotTuningData(_tuning);
		}
		else
		{
			_tuning = new DynamicTuning[0];
		}
	}

	public float _timeSinceSessionStart {
		get
		{
			return Time.time;
		}
	}

	/// <summary>
	/// Null or empty input keeps the current rules.
	/// </summary>
	public void GotTuningData(DynamicTuning[] dynamicTuning)
	{
		int count = dynamicTuning == null ? 0 : dynamicTuning.Length;
		if (count > 0)
		{
			FC.Debug.Log(string.Format("DynamicTuning: GotDynamicTuning! ({0})", count));
			_tuning = dynamicTuning;
		}
		else
		{
			FC.Debug.Log("DynamicTuning: No dynamic tuning!");
		}
	}

	/// <summary>
	/// Returns the first rule in array order that passes IsValid, and none while free spinning;
	/// later rules are only rolled when earlier ones fail.
	/// </summary>
	DynamicTuning GetNewDynamicTuning ()
	{
		if (SlotMachine.instance._model._isFreeSpinning == false && _tuning != null)
		{
			double bet = _brain._slotMachineModel.GetBetAmount(false);
			for (int i = 0, l = _tuning.Length; i < l; i++)
			{
				if (_tuning[i].IsValid(bet))
				{
					return _tuning[i];
				}
			}
		}
		return null;
	}

	void GotSpin(int spins)
	{
		DynamicTuning tuning = GetNewDynamicTuning();
		if (tuning != null)
		{
			string msg = "Dynamic Tuning: Applying tuning: " + tuning.ToString();
			FC.Debug.Log ( msg );
			tuning.Activate();
		}
	}

	
	public float _usdSpentToday
	{ 
		get
		{
			return IAPManager.instance._USDSpendToday;
		}
	}

	/// <summary>
	/// Sums each purchased sku's USD price times its purchase count; 0 when there are no purchases.
	/// </summary>
	public float _usdSpentTotal
	{
		get
		{
			PersistedData pd = _brain._pd;
			if ( pd.purchasedSkus != null && pd.purchasedSkus.Count > 0 )
			{
				float sum = 0;
				foreach ( var kvp in pd.purchasedSkus )
				{
					sum += IAPManager.instance.GetUsdPriceForSku( kvp.Key ) * kvp.Value;
				}
				return sum;
			}
			return 0;
		}
	}
}

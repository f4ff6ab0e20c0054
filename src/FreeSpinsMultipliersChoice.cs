using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A tier button of the choice the slot machine shows when free spins with multipliers start:
/// the tier is saved and starts the round with its spins.
/// </summary>
public class FreeSpinsMultipliersChoice : MonoBehaviour, IPointerClickHandler
{
	public FreeSpinsWithMultipliers.Multipliers _option;

	public void OnPointerClick(PointerEventData eventData)
	{
		SlotMachine slotMachine = SlotMachine.instance;
		slotMachine._freeSpinsMultipliersChoice.SetActive(false);
		PersistedDataChangeInfoCustomFreeSpinsMultiplier.SetMultipliers(Brain.instance, _option);
		slotMachine._model.GetCustomMechanics<FreeSpinsWithMultipliers>().SetStartingOption(_option);
		FC.Debug.Log("FreeSpinsMultipliersChoice: " + _option);
		slotMachine.ShowFreeSpinsBanner(SliderFreeSpins.Mode.YouWonFreeSpins);
	}
}

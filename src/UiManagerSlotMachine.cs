using UnityEngine;

/// <summary>
/// The slot machine's screen: the reels area and the spin button.
/// </summary>
public class UiManagerSlotMachine : MonoBehaviour
{
	public Transform _reels;
	public TextBoxProxy _spinButtonText;

	/// <summary>
	/// Shows the free spins left on the spin button.
	/// </summary>
	public void SetSpinButtonText(int spins)
	{
		if (_spinButtonText != null)
		{
			_spinButtonText.text = spins.ToString();
		}
	}
}

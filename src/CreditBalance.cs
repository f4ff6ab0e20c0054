using UnityEngine;

/// <summary>
/// The display of the player's coin balance.
/// </summary>
public class CreditBalance : MonoBehaviour
{
	public static CreditBalance instanceTotalCredits;

	void Awake()
	{
		instanceTotalCredits = this;
	}
}

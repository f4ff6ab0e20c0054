using UnityEngine;

/// <summary>
/// The daily gift: whether today's gift has been checked and is ready to collect. The daily-gift
/// work sets both; until then no gift is ready.
/// </summary>
public class DailyGiftController : MonoBehaviour
{
	public static DailyGiftController instance;

	public bool _IsGiftReady;
	public bool _checkedDailyBonus;

	void Awake()
	{
		instance = this;
	}
}

using UnityEngine;

/// <summary>
/// The daily gift: whether today's gift has been checked and is ready to collect. The save keeps
/// no daily gift, so once it is loaded the check is done and no gift is ready.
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

	void Start()
	{
		DataPersister.instance.AddOnDataLoadedCallback(data => _checkedDailyBonus = true);
	}
}

using UnityEngine;

/// <summary>
/// The message bar over the reels.
/// </summary>
public class InformationMessages : MonoBehaviour
{
	public static InformationMessages instance;

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Shows the message for one winning line (issue 10).
	/// </summary>
	public void ShowPayline(PaylineResult result)
	{
	}
}

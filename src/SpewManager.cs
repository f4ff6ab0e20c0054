using System;
using UnityEngine;

/// <summary>
/// Spews coins and experience stars across the screen. The flying stars and the jackpot screen are
/// the XP job's to draw; until then nothing is drawn and each call's callbacks run at once, in the
/// order the animation would reach them.
/// </summary>
public class SpewManager : MonoBehaviour
{
	public static SpewManager instance;

	void Awake()
	{
		instance = this;
	}

	// True while a spew is on screen; none is drawn yet.
	public bool Shown()
	{
		return false;
	}

	public void SpewFakeStars(
			float starAmount,
			Transform from,
			Transform to,
			Action hitStarted,
			Action lastHit,
			FlowControl flowControl,
			bool fromBonusXpMessage,
			double xp,
			bool noCurve,
			float minUp,
			float maxUp,
			bool freeSpin,
			float zOffsetStart,
			float zOffsetEnd)
	{
		if (hitStarted != null)
		{
			hitStarted();
		}
		if (lastHit != null)
		{
			lastHit();
		}
	}

	public void ActivateJackpotMode(Action incrementLevel, Action jackpotStarted, Action congratsShown)
	{
		if (jackpotStarted != null)
		{
			jackpotStarted();
		}
		if (incrementLevel != null)
		{
			incrementLevel();
		}
		if (congratsShown != null)
		{
			congratsShown();
		}
	}
}

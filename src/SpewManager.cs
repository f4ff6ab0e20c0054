using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Spews experience stars across the screen and runs the level-up jackpot. Nothing is drawn: each
/// spew takes its time and calls back as the animation reaches each step.
/// </summary>
public class SpewManager : MonoBehaviour
{
	public const float STAR_FLIGHT_TIME = 1f;
	public const float STAR_INTERVAL = 0.1f;
	public const float JACKPOT_TIME = 2f;

	public static SpewManager instance;
	private int _spewsShown;

	void Awake()
	{
		instance = this;
	}

	// True while a spew is on screen.
	public bool Shown()
	{
		return _spewsShown > 0;
	}

	/// <summary>
	/// starAmount tenths of stars (at least one) fly from one point to the other; the first lands
	/// after STAR_FLIGHT_TIME and the rest one by one. An advanced flow control (_enabled false)
	/// lands them all at once.
	/// </summary>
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
		int stars = Mathf.Max(1, Mathf.RoundToInt(starAmount * 10f));
		FC.Debug.Log(string.Format("SpewManager: {0} stars with {1:N0} xp from {2} to {3}", stars, xp, from.name, to != null ? to.name : "nowhere"));
		StartCoroutine(FlyStars(STAR_FLIGHT_TIME + (stars - 1) * STAR_INTERVAL, hitStarted, lastHit, flowControl));
	}

	private IEnumerator FlyStars(float time, Action hitStarted, Action lastHit, FlowControl flowControl)
	{
		++_spewsShown;
		float firstHit = Time.time + STAR_FLIGHT_TIME, end = Time.time + time;
		while (Time.time < firstHit && flowControl._enabled)
		{
			yield return null;
		}
		if (hitStarted != null)
		{
			hitStarted();
		}
		while (Time.time < end && flowControl._enabled)
		{
			yield return null;
		}
		--_spewsShown;
		if (lastHit != null)
		{
			lastHit();
		}
	}

	/// <summary>
	/// The level-up jackpot: it starts, the level goes up after JACKPOT_TIME, then the congratulations
	/// show.
	/// </summary>
	public void ActivateJackpotMode(Action incrementLevel, Action jackpotStarted, Action congratsShown)
	{
		StartCoroutine(Jackpot(incrementLevel, jackpotStarted, congratsShown));
	}

	private IEnumerator Jackpot(Action incrementLevel, Action jackpotStarted, Action congratsShown)
	{
		++_spewsShown;
		FC.Debug.Log("SpewManager: level-up jackpot");
		if (jackpotStarted != null)
		{
			jackpotStarted();
		}
		yield return new WaitForSeconds(JACKPOT_TIME);
		if (incrementLevel != null)
		{
			incrementLevel();
		}
		--_spewsShown;
		if (congratsShown != null)
		{
			congratsShown();
		}
	}
}

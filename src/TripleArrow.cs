/*
 * Fades a row of arrow sprites in and out in a staggered endless loop while enabled; FadeOut stops
 * the loop and fades all to transparent over the given time.
 */
using System.Collections;
using Holoville.HOTween;
using UnityEngine;

public class TripleArrow : MonoBehaviour
{
	private const float ARROW_SPEED = 1f;

	public tk2dSprite[] _arrows;

	private void OnEnable()
	{
		tk2dSprite[] arrows = _arrows;
		foreach (tk2dSprite arrow in arrows)
		{
			arrow.color = new Color(1f, 1f, 1f, 0f);
		}
		StartCoroutine(AnimateArrows());
	}

	private void OnDisable()
	{
		// Stopping the loops here lets OnEnable restart them from transparent.
		StopAllCoroutines();
	}

	public void FadeOut(float time)
	{
		StopAllCoroutines();
		tk2dSprite[] arrows = _arrows;
		foreach (tk2dSprite prop in arrows)
		{
			HOTween.To(prop, time, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f)).Ease(EaseType.Linear));
		}
	}

	private IEnumerator AnimateArrows()
	{
		// The starts spread over 0.8 s, e.g. three arrows begin at 0, about 0.27 and 0.53 s.
		float eachAnimTime = 1f / (float)_arrows.Length * 0.8f;
		for (int i = 0; i < _arrows.Length; i++)
		{
			tk2dSprite arrow = _arrows[i];
			arrow.color = new Color(1f, 1f, 1f, 0f);
			StartCoroutine(AnimateArrow(arrow, eachAnimTime * (float)i));
		}
		yield break;
	}

	private IEnumerator AnimateArrow(tk2dSprite arrow, float delay)
	{
		yield return new WaitForSeconds(delay);
		// One cycle lasts 2.35 s: a 0.75 s fade-in inside a 1.25 s wait, then a 1 s fade-out
		// inside 1.1 s.
		while (true)
		{
			HOTween.To(arrow, 0.75f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 1f)).Ease(EaseType.Linear));
			yield return new WaitForSeconds(1.25f);
			HOTween.To(arrow, 1f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f)).Ease(EaseType.Linear));
			yield return new WaitForSeconds(1.1f);
		}
	}
}

using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// The "xN" animation shown when wilds multiply a win.
/// </summary>
public class WildsMultiplierAnimation : MonoBehaviour
{
	[HideInInspector]
	public Transform _t;
	public tk2dTextMesh _text;
	public float _animTime = 0.4f;

	void Awake()
	{
		_t = transform;
	}

	/// <summary>
	/// Shows "xN", popping in from nothing unless immediate.
	/// </summary>
	public void AnimateX(int multiplier, bool immediate)
	{
		_text.text = "x" + multiplier;
		FC.Debug.Log("WildsMultiplierAnimation: " + _text.text);
		_t.localScale = immediate ? Vector3.one : Vector3.zero;
		if (!immediate)
		{
			HOTween.To(_t, _animTime, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutBack));
		}
	}
}

using UnityEngine;

/// <summary>
/// The "xN" animation shown when wilds multiply a win.
/// </summary>
public class WildsMultiplierAnimation : MonoBehaviour
{
	[HideInInspector]
	public Transform _t;

	void Awake()
	{
		_t = transform;
	}

	/// <summary>
	/// Animates the multiplier value (issue 11).
	/// </summary>
	public void AnimateX(int multiplier, bool immediate)
	{
	}
}

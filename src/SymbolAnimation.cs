using UnityEngine;

/// <summary>
/// A symbol's win animation, played off screen and seen through one of OffScreenCameras' cameras.
/// </summary>
public class SymbolAnimation : MonoBehaviour
{
	public enum UsedCamera
	{
		Symbols,
		Reels
	}

	[HideInInspector]
	public Transform _t;
	// z of the frame effect placed in front of the animation.
	public float _fxFrameZ;
	// False: on later pulses of a payline the animation plays on instead of restarting.
	public bool _rewindOnEachPulse = true;
	public UsedCamera _usedCamera = UsedCamera.Reels;
	public FCSymbolMask _mask;

	void Awake()
	{
		_t = transform;
	}

	/// <summary>
	/// Plays the animation for a payline pulse (issue 10).
	/// </summary>
	public void Play(PaylineController.PaylineAnimationState state)
	{
	}

	/// <summary>
	/// Puts the animation back at its start (issue 10).
	/// </summary>
	public void Rewind()
	{
	}
}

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

	// Seconds played since the last rewind; it runs on while playing.
	public float _time;
	public bool _playing;

	void Awake()
	{
		_t = transform;
	}

	void Update()
	{
		if (_playing)
		{
			_time += Time.deltaTime;
		}
	}

	/// <summary>
	/// Plays the animation on from where it is (Rewind puts it at its start).
	/// </summary>
	public void Play(PaylineController.PaylineAnimationState state)
	{
		_playing = true;
	}

	/// <summary>
	/// Puts the animation back at its start.
	/// </summary>
	public void Rewind()
	{
		_time = 0f;
	}
}

/*
 * Runs a group of particle systems as one effect that stops itself 0.8 seconds after the latest
 * Play; a Play while running only restarts that countdown.
 */
using UnityEngine;

public class CoinHitAnimation : MonoBehaviour {
	public ParticleSystem[] _particles;
	private float _cdTimer;
	private const float _CD_TIMER_DELTA = 0.8f;
	private bool _isPlaying;

	[HideInInspector] public Transform _t;

	void Awake () 
	{
		_t = transform;
	}
	
	void Update () 
	{
		if(_isPlaying && Time.time-_cdTimer >= _CD_TIMER_DELTA)
		{
			Stop();
		}
	}

	public void Play () 
	{
		if(_isPlaying)
		{
			_cdTimer = Time.time;
			return;
		}
		foreach (ParticleSystem p in _particles)
		{
			p.Play();
		}
		_cdTimer = Time.time;
		_isPlaying = true;
	}
	public void Stop (bool immidately = false) 
	{
		_isPlaying = false;
		foreach (ParticleSystem p in _particles)
		{
			p.Stop(true);
			// Stop alone lets particles already emitted finish; Clear also removes them at once.
			if(immidately)
			{
				p.Clear();
			}
		}
	}
}

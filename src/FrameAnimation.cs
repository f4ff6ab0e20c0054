using UnityEngine;

/// <summary>
/// A frame-by-frame effect (a winning symbol's frame, a reel's suspense glow, a land sparkle): its
/// frames shown one after another at _fps, looping or holding the last. Its start and end are
/// logged, as a player would see them.
/// </summary>
public class FrameAnimation : MonoBehaviour
{
	public int _numFrames = 12;
	public float _fps = 24f;
	public bool _loop = true;
	// The frame shown.
	public int _frame;

	private float _time;
	private bool _playing = true;

	void Start()
	{
		FC.Debug.Log(string.Format("FrameAnimation: {0} starts at ({1:0}, {2:0})", name, transform.position.x, transform.position.y));
	}

	void Update()
	{
		if (!_playing)
		{
			return;
		}
		_time += Time.deltaTime;
		_frame = (int)(_time * _fps);
		if (_frame >= _numFrames)
		{
			_frame = _loop ? _frame % _numFrames : _numFrames - 1;
			_playing = _loop;
		}
	}

	void OnDestroy()
	{
		FC.Debug.Log("FrameAnimation: " + name + " ends");
	}

	/// <summary>
	/// Plays the frames again from the first.
	/// </summary>
	public void Restart()
	{
		_time = 0f;
		_frame = 0;
		_playing = true;
	}

	/// <summary>
	/// Holds the frame shown.
	/// </summary>
	public void Stop()
	{
		_playing = false;
	}
}

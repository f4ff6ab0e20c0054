using UnityEngine;

/// <summary>
/// A frame effect drawn around a winning symbol.
/// </summary>
public class FrameAnimation : MonoBehaviour
{
	/// <summary>
	/// Plays the frame again from its start (issue 10).
	/// </summary>
	public void Restart()
	{
	}

	/// <summary>
	/// Stops the frame (issue 10).
	/// </summary>
	public void Stop()
	{
	}
}

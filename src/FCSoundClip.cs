using UnityEngine;

/// <summary>
/// A sound effect, as a theme config or the global audio set names it.
/// </summary>
[System.Serializable]
public class FCSoundClip
{
	public AudioClip _audioClip;

	/// <summary>
	/// The sound named name (Resources/sounds/&lt;name&gt;).
	/// </summary>
	public static FCSoundClip Load(string name)
	{
		return new FCSoundClip { _audioClip = Resources.Load<AudioClip>("sounds/" + name) };
	}
}

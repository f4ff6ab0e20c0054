using UnityEngine;

/// <summary>
/// A music track, as a theme or game config names it.
/// </summary>
[System.Serializable]
public class FCMusicClip
{
	public AudioClip _audioClip;

	/// <summary>
	/// The track named name (Resources/music/&lt;name&gt;); null for no name.
	/// </summary>
	public static FCMusicClip Load(string name)
	{
		return string.IsNullOrEmpty(name) ? null : new FCMusicClip { _audioClip = Resources.Load<AudioClip>("music/" + name) };
	}
}

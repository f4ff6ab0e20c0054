using UnityEngine;

/// <summary>
/// A music track, as a theme or game config names it.
/// </summary>
[System.Serializable]
public class FCMusicClip
{
	public AudioClip _audioClip;
}

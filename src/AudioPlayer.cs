using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's music and sound effects. The music plays on an AudioSource whose volume is the
/// clip's volume times the music group's mixer level; sound effects play on another at the sound
/// effects group's level. A group is on
/// when the player's options (PersistedData.music, .sounds) say so.
/// </summary>
public class AudioPlayer : MonoBehaviour
{
	public enum SoundGroup
	{
		Music,
		SoundEffects,
	}

	/// <summary>
	/// Sounds used across the game.
	/// </summary>
	[System.Serializable]
	public class GlobalAudio
	{
		public FCSoundClip[] _winLineWoosh;
		public FCSoundClip _unlockLockSpin;
		public FCMusicClip _lobbyMusic;
	}

	public static AudioPlayer instance;

	public GlobalAudio _globalAudio = new GlobalAudio();

	private AudioSource _musicSource;
	private AudioSource _soundSource;
	private float _musicVolume = 1f;
	private Dictionary<SoundGroup, float> _mixerLevels = new Dictionary<SoundGroup, float>();
	private Dictionary<SoundGroup, IEnumerator> _fades = new Dictionary<SoundGroup, IEnumerator>();

	void Awake()
	{
		instance = this;
		_musicSource = gameObject.AddComponent<AudioSource>();
		_musicSource.loop = true;
		_soundSource = gameObject.AddComponent<AudioSource>();
	}

	public bool GetGroupEnabled(SoundGroup group)
	{
		if (DataPersister.instance == null || DataPersister.instance._data == null)
		{
			return true;
		}

		if (group == SoundGroup.Music)
		{
			return DataPersister.instance._data.music;
		}
		return DataPersister.instance._data.sounds;
	}

	public void PlayMusic(FCMusicClip music, float delay, float volume)
	{
		if (delay > 0f)
		{
			StartCoroutine(PlayMusicAfter(music, delay, volume));
		}
		else
		{
			SetMusic(music, volume);
		}
	}

	private IEnumerator PlayMusicAfter(FCMusicClip music, float delay, float volume)
	{
		yield return new WaitForSeconds(delay);
		SetMusic(music, volume);
	}

	private void SetMusic(FCMusicClip music, float volume)
	{
		_musicVolume = volume;
		_musicSource.clip = music._audioClip;
		_musicSource.volume = _musicVolume * GetMixerLevel(SoundGroup.Music);
		_musicSource.Play();
		FC.Debug.Log("AudioPlayer: playing music " + (music._audioClip != null ? music._audioClip.name : "none") + " at volume " + volume);
	}

	/// <summary>
	/// Moves the group's mixer level to full (fadeUp) or silent over time seconds.
	/// </summary>
	public void FadeMixer(float time, bool fadeUp, SoundGroup group)
	{
		IEnumerator running;
		if (_fades.TryGetValue(group, out running) && running != null)
		{
			StopCoroutine(running);
		}

		IEnumerator fade = FadeMixerCor(time, fadeUp ? 1f : 0f, group);
		_fades[group] = fade;
		StartCoroutine(fade);
	}

	private IEnumerator FadeMixerCor(float time, float target, SoundGroup group)
	{
		float start = GetMixerLevel(group);
		float elapsed = 0f;
		while (elapsed < time)
		{
			SetMixerLevel(group, Mathf.Lerp(start, target, elapsed / time));
			yield return null;
			elapsed += Time.deltaTime;
		}
		SetMixerLevel(group, target);
		_fades[group] = null;
	}

	private void SetMixerLevel(SoundGroup group, float level)
	{
		_mixerLevels[group] = level;
		if (group == SoundGroup.Music)
		{
			_musicSource.volume = _musicVolume * level;
		}
	}

	private float GetMixerLevel(SoundGroup group)
	{
		float level;
		return _mixerLevels.TryGetValue(group, out level) ? level : 1f;
	}

	public void PlaySoundEffect(FCSoundClip clip)
	{
		if (clip == null || !GetGroupEnabled(SoundGroup.SoundEffects))
		{
			return;
		}
		_soundSource.clip = clip._audioClip;
		_soundSource.volume = GetMixerLevel(SoundGroup.SoundEffects);
		_soundSource.Play();
		FC.Debug.Log("AudioPlayer: playing sound " + (clip._audioClip != null ? clip._audioClip.name : "none") + " at volume " + _soundSource.volume);
	}

	public void PlayRandomSoundEffect(FCSoundClip[] clips)
	{
		if (clips == null || clips.Length == 0)
		{
			return;
		}
		PlaySoundEffect(clips[Random.Range(0, clips.Length)]);
	}
}

/*
 * Plays one background clip at a time through AudioPlayer and fades the music mixer group. Play is
 * the single entry point: the theme, free-spins and bonus helpers each pick a clip and call it.
 * Each call moves the current clip into _savedMusic, so PlaySavedMusic and ResumeMusic can step
 * back to it. A priority number set by Play gates FadeMusic, and at most one fade coroutine is
 * kept, with each new Play or fade stopping the previous one.
 */
using UnityEngine;
using System.Collections;

public class MusicController : MonoBehaviour
{
    public enum MusicType
    {
        Normal,
        Bonus,
        FreeSpins,
    }
    
    private FCMusicClip _freeSpinsMusic;
    private FCMusicClip _currentMusic;
    /// <summary>
    /// Holds the clip that was current before the last Play call (ResumeMusic's aside), so
    /// PlaySavedMusic and ResumeMusic can return to it.
    /// </summary>
    private FCMusicClip _savedMusic;

    public bool _musicFaded { get; private set; }
    public bool _musicFadedVolume { get; private set; }
    
    private System.Collections.IEnumerator _fadeMusicCor;
    
    public event System.Action<float, float, float> OnFadeMusic;

    private SlotMachine _slotMachine;
    public static MusicController instance;

    private void Awake()
	{
        instance = this;
        _slotMachine = SlotMachine.instance;
    }

    public void SetSlotMachineRef(SlotMachine sm)
    {
        _slotMachine = sm;
    }
    
    public void SetFreeSpinsMusic(FCMusicClip music)
    {
        _freeSpinsMusic = music;
    }

    /// <summary>
    /// Lower numbers win, because FadeMusic is ignored when its priority is above this. Example:
    /// after Play (100), a fade at 0 goes through and sets 0, so a later fade at 5 is dropped until
    /// the next Play.
    /// </summary>
    private int _priority;
    
    public void PlayFreeSpinsMusic(float delay = 0)
    {
        if (_freeSpinsMusic != null)
        {
            Play(_freeSpinsMusic, false, delay);
        }
    }
    
    public void PlayMusic(float delay = 0, bool forcePlay = false)
    {
        if (_slotMachine != null && _slotMachine._themeConfig != null && _slotMachine._themeConfig._music != null)
        {
            Play(_slotMachine._themeConfig._music, forcePlay, delay);
        }
    }

    public void PlayBonusMusic(FCMusicClip bonusGameMusic, float delay = 0)
    {
        if (bonusGameMusic != null)
        {
            // Bonus music is always forced, which restarts it and fades the mixer back up.
            Play(bonusGameMusic, true, delay);
        }
    }
    
    public void PlaySavedMusic()
    {
        if (_savedMusic != null)
        {
            Play(_savedMusic);
            // Cleared after Play, because Play leaves the clip it just replaced in the saved slot.
            _savedMusic = null;
        }
    }

    public void ResumeMusic()
    {
        // Falls back from the current clip to the saved clip, then to the theme music. The current
        // clip is replayed forced, and the saved one kept for PlaySavedMusic.
        if (_currentMusic != null)
        {
            FCMusicClip saved = _savedMusic;
            Play(_currentMusic, true);
            _savedMusic = saved;
        }
        else if (_savedMusic != null)
            Play(_savedMusic);
        else
            PlayMusic();
    }
    
    public void Play(FCMusicClip music, bool forcePlay = false, float delay = 0f, int priority = 100, float volume = 1f)
    {
        // With music muted nothing changes, not even the saved clip.
        if (!AudioPlayer.instance.GetGroupEnabled(AudioPlayer.SoundGroup.Music))
            return;

        // This runs before the null check, so Play(null) still moves the current clip to the saved
        // slot.
        _savedMusic = _currentMusic;

        if (music == null)
            return;
        
        if (_fadeMusicCor != null)
        {
            StopCoroutine(_fadeMusicCor);
            _fadeMusicCor = null;
        }
        
        _priority = priority;
        
        // For the same clip without forcing, only the new priority and the stopped fade take
        // effect.
        if (!forcePlay && music == _currentMusic)
            return;

        volume = Mathf.Clamp(volume, 0.01f, 1f);
        _currentMusic = music;

        if (music != null && music._audioClip != null)
            AudioPlayer.instance.PlayMusic(music, delay, volume);

        // A forced play restores the music mixer to full over zero seconds after a 0.1 s delay.
        if (forcePlay)
        {
            FadeMusic(0f, true, 0.1f);
        }
    }
    
    public void FadeMusic(float time, bool fadeUp = false, float delay = 0, int priority = 0)
    {
        if (priority > _priority)
            return;

        _priority = priority;

        if (_fadeMusicCor != null)
        {
            StopCoroutine(_fadeMusicCor);
            _fadeMusicCor = null;
        }

        _fadeMusicCor = FadeMusicCor(time, fadeUp, delay);
        StartCoroutine(_fadeMusicCor);

        if (OnFadeMusic != null)
            OnFadeMusic(time, fadeUp ? 1f : 0f, delay);
    }

    private System.Collections.IEnumerator FadeMusicCor(float time, bool fadeUp, float delay)
    {
        if (delay > 0f)
            yield return new WaitForSeconds(delay);

        AudioPlayer.instance.FadeMixer(time, fadeUp, AudioPlayer.SoundGroup.Music);

        _fadeMusicCor = null;
    }
}

// Stand-in for the Unity engine: audio as plain state (no sound is played).
namespace UnityEngine
{
    public class AudioListener : Behaviour { }

    public class AudioClip : Object { }

    /// <summary>A sound source: its clip, volume and whether it plays (nothing is heard).</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = clip != null; }
    }
}

// Stand-in for the Unity engine: audio as plain state (no sound is played).
namespace UnityEngine
{
    public class AudioListener : Behaviour { }

    public class AudioClip : Object { }
}

// Stand-in for the Unity engine: WWW.
namespace UnityEngine
{
    public class WWW
    {
        public bool isDone { get; private set; }
    }
}

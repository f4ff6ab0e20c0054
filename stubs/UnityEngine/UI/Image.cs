// Stand-in for Unity's UI Image (UnityEngine.UI): the sprite and colour it shows, as plain state.
namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }
}

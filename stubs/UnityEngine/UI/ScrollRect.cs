// Stand-in for Unity's UI ScrollRect (UnityEngine.UI): no dragging here, but a velocity that is
// set keeps moving the content and dies away as in Unity: each LateUpdate the content moves by
// velocity * deltaTime and the velocity is multiplied by decelerationRate^deltaTime (and stops
// below 1 unit a second).
namespace UnityEngine.UI
{
    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content { get; set; }
        public float decelerationRate { get; set; } = 0.135f;
        public Vector2 velocity { get; set; }

        void LateUpdate()
        {
            float dt = Time.deltaTime;
            if (velocity == Vector2.zero || dt <= 0f) return;
            if (content != null) content.anchoredPosition = content.anchoredPosition + velocity * dt;
            Vector2 v = velocity * (float)System.Math.Pow(decelerationRate, dt);
            velocity = v.magnitude < 1f ? Vector2.zero : v;
        }
    }
}

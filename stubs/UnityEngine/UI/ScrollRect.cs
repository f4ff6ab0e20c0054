// Stand-in for Unity's UI ScrollRect (UnityEngine.UI): a drag moves the content with the pointer,
// and while dragging the velocity follows the content's speed as in Unity (each LateUpdate it
// moves towards the frame's speed by deltaTime * 10); once let go, the velocity (the release
// velocity, or one that is set) keeps moving the content and dies away as in Unity: each
// LateUpdate the content moves by velocity * deltaTime and the velocity is multiplied by
// decelerationRate^deltaTime (and stops below 1 unit a second). No elasticity or bounds.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public RectTransform content { get; set; }
        public float decelerationRate { get; set; } = 0.135f;
        public Vector2 velocity { get; set; }

        bool _dragging;
        Vector2 _prevPosition;

        public void OnBeginDrag(PointerEventData eventData)
        {
            velocity = Vector2.zero;
            _dragging = content != null;
            if (_dragging) _prevPosition = content.anchoredPosition;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (_dragging) content.anchoredPosition = content.anchoredPosition + eventData.delta;
        }

        public void OnEndDrag(PointerEventData eventData) { _dragging = false; }

        void LateUpdate()
        {
            float dt = Time.deltaTime;
            if (dt <= 0f) return;
            if (_dragging)
            {
                Vector2 speed = (content.anchoredPosition - _prevPosition) * (1f / dt);
                velocity = velocity + (speed - velocity) * Mathf.Clamp01(dt * 10f);
                _prevPosition = content.anchoredPosition;
                return;
            }
            if (velocity == Vector2.zero) return;
            if (content != null) content.anchoredPosition = content.anchoredPosition + velocity * dt;
            Vector2 v = velocity * (float)System.Math.Pow(decelerationRate, dt);
            velocity = v.magnitude < 1f ? Vector2.zero : v;
        }
    }
}

// Stand-in for the Unity engine's UI event system (UnityEngine.EventSystems): the pointer click
// that the host's "click <object>" delivers through EngineHost.Click, and the drag (begin, one
// drag a frame with the pointer's move, end) that "drag <object> <dx> <dy>" delivers through
// EngineHost.Drag.
namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        /// <summary>The pointer's move since the last event, in screen units.</summary>
        public Vector2 delta { get; set; }
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}

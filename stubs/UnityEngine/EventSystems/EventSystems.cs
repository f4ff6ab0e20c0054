// Stand-in for the Unity engine's UI event system (UnityEngine.EventSystems): the pointer click
// that the host's "click <object>" delivers through EngineHost.Click.
namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}

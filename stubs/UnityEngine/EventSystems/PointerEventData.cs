// Stand-in for UnityEngine.EventSystems.PointerEventData: the pointer's screen position, its move since
// the last event and the camera of the press; filled in by whoever sends the event.
namespace UnityEngine.EventSystems
{
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Camera pressEventCamera { get; set; }
    }
}

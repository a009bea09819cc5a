// Stand-in for UnityEngine.EventSystems.BaseEventData: an event of an event system.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        private readonly EventSystem _eventSystem;

        public BaseEventData(EventSystem eventSystem) { _eventSystem = eventSystem; }
    }
}

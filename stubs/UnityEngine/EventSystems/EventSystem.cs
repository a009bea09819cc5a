// Stand-in for UnityEngine.EventSystems.EventSystem: the current event system; it routes nothing itself.
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
    }
}

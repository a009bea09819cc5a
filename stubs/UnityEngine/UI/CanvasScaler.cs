// Stand-in for UnityEngine.UI.CanvasScaler: keeps its reference resolution.
namespace UnityEngine.UI
{
    public class CanvasScaler : MonoBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
    }
}

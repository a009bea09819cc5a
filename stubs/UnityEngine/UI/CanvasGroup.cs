// Stand-in for UnityEngine.CanvasGroup: keeps its alpha.
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }
}

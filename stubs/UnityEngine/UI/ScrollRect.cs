// Stand-in for UnityEngine.UI.ScrollRect: the horizontal normalized position places the content within
// this rectangle (0 = left edges together, 1 = right edges together; centred pivots).
namespace UnityEngine.UI
{
    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content { get; set; }
        public bool horizontal { get; set; } = true;
        public bool inertia { get; set; } = true;

        private float Range
        {
            get { var view = transform as RectTransform; return content.sizeDelta.x - (view != null ? view.sizeDelta.x : 0f); }
        }

        public float horizontalNormalizedPosition
        {
            get { return Range > 0f ? (Range * 0.5f - content.localPosition.x) / Range : 0f; }
            set { content.localPosition = new Vector3(Range * 0.5f - value * Range, content.localPosition.y, content.localPosition.z); }
        }
    }
}

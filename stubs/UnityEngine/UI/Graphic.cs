// Stand-in for UnityEngine.UI.Graphic: keeps its colour; draws nothing.
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;

        // The fade acts on the canvas renderer, which draws nothing here.
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { }
    }
}

// Stand-in for UnityEngine.GUI (immediate-mode GUI): nothing is shown or clicked, so controls keep their value.
namespace UnityEngine
{
    public static class GUI
    {
        public static bool Toggle(Rect position, bool value, string text) { return value; }
    }
}

// Stand-in for UnityEngine.TouchScreenKeyboard: there is no on-screen keyboard here, so it is never visible.
namespace UnityEngine
{
    public class TouchScreenKeyboard
    {
        public string text { get; set; }
        public static bool visible { get { return false; } }

        public static TouchScreenKeyboard Open(string text) { return new TouchScreenKeyboard { text = text }; }
    }
}

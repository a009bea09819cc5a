// Stands in for the Live2D Cubism 2 SDK's live2d.Live2D: the SDK's start-up call.
namespace live2d
{
    public class Live2D
    {
        public static void init()
        {
        }
    }
}

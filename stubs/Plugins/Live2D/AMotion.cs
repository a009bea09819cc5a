// Stands in for the Live2D SDK's live2d.AMotion: the base of a motion.
namespace live2d
{
    public abstract class AMotion
    {
    }
}

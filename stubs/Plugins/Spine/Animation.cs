// Stands in for Spine.Animation: a named animation of a fixed length (nothing is drawn).
namespace Spine
{
    public class Animation
    {
        public readonly string Name;
        public float duration;

        public Animation(string name, float duration)
        {
            Name = name;
            this.duration = duration;
        }

        public float Duration { get { return duration; } set { duration = value; } }
    }
}

// Stands in for Spine.TrackEntry: an animation playing (or queued) on a track.
namespace Spine
{
    public class TrackEntry
    {
        public Animation Animation { get; internal set; }
        public bool Loop { get; internal set; }
        public float Time { get; internal set; }
        internal float delay;
        internal TrackEntry next;
    }
}

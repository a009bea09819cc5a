// Stands in for Spine.Skeleton: holds its SkeletonData.
namespace Spine
{
    public class Skeleton
    {
        public Skeleton(SkeletonData data) { Data = data; }

        public SkeletonData Data { get; private set; }
    }
}

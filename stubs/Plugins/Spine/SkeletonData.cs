// Stands in for Spine.SkeletonData: the animations of a skeleton, each found by name with a fixed length.
using System.Collections.Generic;

namespace Spine
{
    public class SkeletonData
    {
        const float AnimationLength = 1f;

        public readonly List<Animation> Animations = new List<Animation>();

        public Animation FindAnimation(string animationName)
        {
            foreach (Animation a in Animations)
                if (a.Name == animationName) return a;
            Animation created = new Animation(animationName, AnimationLength);
            Animations.Add(created);
            return created;
        }
    }
}

// Farseer replacement: an axis-aligned box for queries and pair finding (FarseerPhysics.Collision.AABB).
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Collision
{
    public struct AABB
    {
        public FVector2 LowerBound;
        public FVector2 UpperBound;

        public AABB(FVector2 min, FVector2 max) { LowerBound = min; UpperBound = max; }

        public FVector2 Center { get { return 0.5f * (LowerBound + UpperBound); } }

        public static bool TestOverlap(ref AABB a, ref AABB b)
        {
            return !(b.LowerBound.X > a.UpperBound.X || b.LowerBound.Y > a.UpperBound.Y
                || a.LowerBound.X > b.UpperBound.X || a.LowerBound.Y > b.UpperBound.Y);
        }
    }
}

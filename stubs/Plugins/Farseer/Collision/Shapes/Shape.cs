// Farseer replacement: the base of collision shapes (FarseerPhysics.Collision.Shapes.Shape).
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Collision.Shapes
{
    public abstract class Shape
    {
        public float Density;
        public float Radius;

        protected Shape(float density) { Density = density; }

        public abstract bool TestPoint(ref Transform transform, ref FVector2 point);
        public abstract void ComputeAABB(out AABB aabb, ref Transform transform);
        // Mass, centroid (body frame) and inertia about the body origin, for this shape's density.
        public abstract void ComputeMass(out float mass, out FVector2 center, out float inertia);
    }
}

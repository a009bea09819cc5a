// Farseer replacement: the contact points of two touching polygons, kept in local frames (FarseerPhysics.Collision.Manifold).
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Collision
{
    public enum ManifoldType { FaceA, FaceB }

    public struct ManifoldPoint
    {
        public FVector2 LocalPoint;
        public float NormalImpulse;
        public float TangentImpulse;
        public int Id;
    }

    public class Manifold
    {
        public ManifoldType Type;
        public FVector2 LocalNormal;
        public FVector2 LocalPoint;
        public int PointCount;
        public ManifoldPoint[] Points = new ManifoldPoint[2];
    }
}

// Farseer replacement: a convex polygon of up to 8 points, boxes included (FarseerPhysics.Collision.Shapes.PolygonShape).
using System;
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Collision.Shapes
{
    public class PolygonShape : Shape
    {
        public Vertices Vertices;
        public Vertices Normals;

        public PolygonShape(float density) : base(density) { Radius = Settings.PolygonRadius; }

        public PolygonShape(Vertices vertices, float density) : this(density) { Set(vertices); }

        // Counter-clockwise convex points; clockwise input is turned round.
        public void Set(Vertices input)
        {
            Vertices = new Vertices(input);
            if (Vertices.GetSignedArea() < 0f) Vertices.Reverse();
            Normals = new Vertices(Vertices.Count);
            for (int i = 0; i < Vertices.Count; i++)
            {
                FVector2 edge = Vertices[(i + 1) % Vertices.Count] - Vertices[i];
                FVector2 n = MathUtils.Cross(edge, 1f);
                n.Normalize();
                Normals.Add(n);
            }
        }

        public void SetAsBox(float halfWidth, float halfHeight) { SetAsBox(halfWidth, halfHeight, FVector2.Zero, 0f); }

        public void SetAsBox(float halfWidth, float halfHeight, FVector2 center, float angle)
        {
            Transform xf = new Transform();
            xf.Set(center, angle);
            Vertices v = new Vertices(4);
            v.Add(MathUtils.Mul(ref xf, new FVector2(-halfWidth, -halfHeight)));
            v.Add(MathUtils.Mul(ref xf, new FVector2(halfWidth, -halfHeight)));
            v.Add(MathUtils.Mul(ref xf, new FVector2(halfWidth, halfHeight)));
            v.Add(MathUtils.Mul(ref xf, new FVector2(-halfWidth, halfHeight)));
            Set(v);
        }

        public override bool TestPoint(ref Transform transform, ref FVector2 point)
        {
            FVector2 local = MathUtils.MulT(ref transform, point);
            for (int i = 0; i < Vertices.Count; i++)
                if (FVector2.Dot(Normals[i], local - Vertices[i]) > 0f) return false;
            return true;
        }

        public override void ComputeAABB(out AABB aabb, ref Transform transform)
        {
            FVector2 lower = MathUtils.Mul(ref transform, Vertices[0]), upper = lower;
            for (int i = 1; i < Vertices.Count; i++)
            {
                FVector2 v = MathUtils.Mul(ref transform, Vertices[i]);
                lower = FVector2.Min(lower, v);
                upper = FVector2.Max(upper, v);
            }
            FVector2 r = new FVector2(Radius, Radius);
            aabb = new AABB(lower - r, upper + r);
        }

        public override void ComputeMass(out float mass, out FVector2 center, out float inertia)
        {
            FVector2 s = Vertices[0], c = FVector2.Zero;
            float area = 0f, I = 0f;
            for (int i = 0; i < Vertices.Count; i++)
            {
                FVector2 e1 = Vertices[i] - s, e2 = Vertices[(i + 1) % Vertices.Count] - s;
                float d = MathUtils.Cross(e1, e2), triArea = 0.5f * d;
                area += triArea;
                c += triArea / 3f * (e1 + e2);
                float intx2 = e1.X * e1.X + e2.X * e1.X + e2.X * e2.X;
                float inty2 = e1.Y * e1.Y + e2.Y * e1.Y + e2.Y * e2.Y;
                I += 0.25f / 3f * d * (intx2 + inty2);
            }
            mass = Density * area;
            // A zero-area polygon gets zero mass and its first vertex as its centre here, where
            // Farseer asserts a positive area.
            c = area > 0f ? c / area : FVector2.Zero;
            center = c + s;
            inertia = Density * I + mass * (FVector2.Dot(center, center) - FVector2.Dot(c, c));
        }
    }
}

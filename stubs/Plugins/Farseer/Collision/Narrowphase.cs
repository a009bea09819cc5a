// Farseer replacement: polygon against polygon (separating axis, then clipping of the incident edge).
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Collision
{
    internal static class Narrowphase
    {
        private struct ClipVertex
        {
            public FVector2 V;
            public int Id;
        }

        // Contact feature: index on A, index on B, type on A, type on B (0 vertex, 1 face), one byte each.
        private static int MakeId(int indexA, int indexB, int typeA, int typeB) { return indexA | indexB << 8 | typeA << 16 | typeB << 24; }

        private static int FlipId(int id)
        {
            return MakeId((id >> 8) & 0xff, id & 0xff, (id >> 24) & 0xff, (id >> 16) & 0xff);
        }

        private static float FindMaxSeparation(out int edgeIndex, PolygonShape poly1, ref Transform xf1, PolygonShape poly2, ref Transform xf2)
        {
            Transform xf = MathUtils.MulT(ref xf2, ref xf1);
            edgeIndex = 0;
            float best = float.MinValue;
            for (int i = 0; i < poly1.Vertices.Count; i++)
            {
                FVector2 n = MathUtils.Mul(xf.q, poly1.Normals[i]);
                FVector2 v1 = MathUtils.Mul(ref xf, poly1.Vertices[i]);
                float si = float.MaxValue;
                for (int j = 0; j < poly2.Vertices.Count; j++)
                {
                    float sij = FVector2.Dot(n, poly2.Vertices[j] - v1);
                    if (sij < si) si = sij;
                }
                if (si > best) { best = si; edgeIndex = i; }
            }
            return best;
        }

        private static void FindIncidentEdge(ClipVertex[] c, PolygonShape poly1, ref Transform xf1, int edge1, PolygonShape poly2, ref Transform xf2)
        {
            FVector2 normal1 = MathUtils.MulT(xf2.q, MathUtils.Mul(xf1.q, poly1.Normals[edge1]));
            int index = 0;
            float minDot = float.MaxValue;
            for (int i = 0; i < poly2.Vertices.Count; i++)
            {
                float dot = FVector2.Dot(normal1, poly2.Normals[i]);
                if (dot < minDot) { minDot = dot; index = i; }
            }
            int i2 = index + 1 < poly2.Vertices.Count ? index + 1 : 0;
            c[0].V = MathUtils.Mul(ref xf2, poly2.Vertices[index]);
            c[0].Id = MakeId(edge1, index, 1, 0);
            c[1].V = MathUtils.Mul(ref xf2, poly2.Vertices[i2]);
            c[1].Id = MakeId(edge1, i2, 1, 0);
        }

        private static int ClipSegmentToLine(ClipVertex[] vOut, ClipVertex[] vIn, FVector2 normal, float offset, int vertexIndexA)
        {
            int count = 0;
            float d0 = FVector2.Dot(normal, vIn[0].V) - offset;
            float d1 = FVector2.Dot(normal, vIn[1].V) - offset;
            if (d0 <= 0f) vOut[count++] = vIn[0];
            if (d1 <= 0f) vOut[count++] = vIn[1];
            if (d0 * d1 < 0f)
            {
                float t = d0 / (d0 - d1);
                vOut[count].V = vIn[0].V + t * (vIn[1].V - vIn[0].V);
                vOut[count].Id = MakeId(vertexIndexA, (vIn[0].Id >> 8) & 0xff, 0, 1);
                count++;
            }
            return count;
        }

        public static void CollidePolygons(Manifold manifold, PolygonShape polyA, ref Transform xfA, PolygonShape polyB, ref Transform xfB)
        {
            manifold.PointCount = 0;
            float totalRadius = polyA.Radius + polyB.Radius;
            int edgeA, edgeB;
            float separationA = FindMaxSeparation(out edgeA, polyA, ref xfA, polyB, ref xfB);
            if (separationA > totalRadius) return;
            float separationB = FindMaxSeparation(out edgeB, polyB, ref xfB, polyA, ref xfA);
            if (separationB > totalRadius) return;

            PolygonShape poly1, poly2;
            Transform xf1, xf2;
            int edge1;
            bool flip;
            if (separationB > separationA + 0.1f * Settings.LinearSlop)
            {
                poly1 = polyB; poly2 = polyA; xf1 = xfB; xf2 = xfA; edge1 = edgeB; flip = true;
                manifold.Type = ManifoldType.FaceB;
            }
            else
            {
                poly1 = polyA; poly2 = polyB; xf1 = xfA; xf2 = xfB; edge1 = edgeA; flip = false;
                manifold.Type = ManifoldType.FaceA;
            }

            ClipVertex[] incident = new ClipVertex[2];
            FindIncidentEdge(incident, poly1, ref xf1, edge1, poly2, ref xf2);

            int iv1 = edge1, iv2 = edge1 + 1 < poly1.Vertices.Count ? edge1 + 1 : 0;
            FVector2 v11 = poly1.Vertices[iv1], v12 = poly1.Vertices[iv2];
            FVector2 localTangent = FVector2.Normalize(v12 - v11);
            FVector2 localNormal = MathUtils.Cross(localTangent, 1f);
            FVector2 planePoint = 0.5f * (v11 + v12);
            FVector2 tangent = MathUtils.Mul(xf1.q, localTangent);
            FVector2 normal = MathUtils.Cross(tangent, 1f);
            v11 = MathUtils.Mul(ref xf1, v11);
            v12 = MathUtils.Mul(ref xf1, v12);

            float frontOffset = FVector2.Dot(normal, v11);
            float sideOffset1 = -FVector2.Dot(tangent, v11) + totalRadius;
            float sideOffset2 = FVector2.Dot(tangent, v12) + totalRadius;

            ClipVertex[] clip1 = new ClipVertex[2], clip2 = new ClipVertex[2];
            if (ClipSegmentToLine(clip1, incident, -tangent, sideOffset1, iv1) < 2) return;
            if (ClipSegmentToLine(clip2, clip1, tangent, sideOffset2, iv2) < 2) return;

            manifold.LocalNormal = localNormal;
            manifold.LocalPoint = planePoint;
            int count = 0;
            for (int i = 0; i < 2; i++)
            {
                if (FVector2.Dot(normal, clip2[i].V) - frontOffset <= totalRadius)
                {
                    manifold.Points[count].LocalPoint = MathUtils.MulT(ref xf2, clip2[i].V);
                    manifold.Points[count].Id = flip ? FlipId(clip2[i].Id) : clip2[i].Id;
                    manifold.Points[count].NormalImpulse = 0f;
                    manifold.Points[count].TangentImpulse = 0f;
                    count++;
                }
            }
            manifold.PointCount = count;
        }
    }
}

// Farseer replacement: the vector, rotation and transform helpers of FarseerPhysics.Common.MathUtils.
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Common
{
    public static class MathUtils
    {
        public static float Cross(FVector2 a, FVector2 b) { return a.X * b.Y - a.Y * b.X; }
        public static FVector2 Cross(FVector2 a, float s) { return new FVector2(s * a.Y, -s * a.X); }
        public static FVector2 Cross(float s, FVector2 a) { return new FVector2(-s * a.Y, s * a.X); }

        public static FVector2 Mul(Rot q, FVector2 v) { return new FVector2(q.c * v.X - q.s * v.Y, q.s * v.X + q.c * v.Y); }
        public static FVector2 MulT(Rot q, FVector2 v) { return new FVector2(q.c * v.X + q.s * v.Y, -q.s * v.X + q.c * v.Y); }
        public static FVector2 Mul(ref Transform t, FVector2 v) { return Mul(t.q, v) + t.p; }
        public static FVector2 MulT(ref Transform t, FVector2 v) { return MulT(t.q, v - t.p); }

        // B expressed in the frame of A.
        public static Transform MulT(ref Transform a, ref Transform b)
        {
            Transform r;
            r.q.s = a.q.c * b.q.s - a.q.s * b.q.c;
            r.q.c = a.q.c * b.q.c + a.q.s * b.q.s;
            r.p = MulT(a.q, b.p - a.p);
            return r;
        }

        public static float Clamp(float a, float low, float high) { return a < low ? low : (a > high ? high : a); }
    }
}

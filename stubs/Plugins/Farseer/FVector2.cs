// Farseer replacement: the 2D vector of the FarseerUnity port (XNA Vector2 renamed FVector2).
using System;

namespace Microsoft.Xna.Framework
{
    public struct FVector2 : IEquatable<FVector2>
    {
        public float X;
        public float Y;

        public static readonly FVector2 Zero = new FVector2(0f, 0f);
        public static readonly FVector2 One = new FVector2(1f, 1f);
        public static readonly FVector2 UnitX = new FVector2(1f, 0f);
        public static readonly FVector2 UnitY = new FVector2(0f, 1f);

        public FVector2(float x, float y) { X = x; Y = y; }
        public FVector2(float value) { X = value; Y = value; }

        public float Length() { return (float)Math.Sqrt(X * X + Y * Y); }
        public float LengthSquared() { return X * X + Y * Y; }

        public void Normalize()
        {
            float len = Length();
            // A zero vector stays zero here, whereas XNA's Normalize multiplies by one over the
            // length and so turns a zero vector into NaN components.
            if (len > 0f) { X /= len; Y /= len; }
        }

        public static FVector2 Normalize(FVector2 v) { v.Normalize(); return v; }
        public static float Dot(FVector2 a, FVector2 b) { return a.X * b.X + a.Y * b.Y; }
        public static float Distance(FVector2 a, FVector2 b) { return (a - b).Length(); }
        public static FVector2 Min(FVector2 a, FVector2 b) { return new FVector2(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y)); }
        public static FVector2 Max(FVector2 a, FVector2 b) { return new FVector2(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y)); }

        public static FVector2 operator +(FVector2 a, FVector2 b) { return new FVector2(a.X + b.X, a.Y + b.Y); }
        public static FVector2 operator -(FVector2 a, FVector2 b) { return new FVector2(a.X - b.X, a.Y - b.Y); }
        public static FVector2 operator -(FVector2 a) { return new FVector2(-a.X, -a.Y); }
        public static FVector2 operator *(FVector2 a, float s) { return new FVector2(a.X * s, a.Y * s); }
        public static FVector2 operator *(float s, FVector2 a) { return new FVector2(a.X * s, a.Y * s); }
        public static FVector2 operator /(FVector2 a, float s) { return new FVector2(a.X / s, a.Y / s); }
        public static bool operator ==(FVector2 a, FVector2 b) { return a.X == b.X && a.Y == b.Y; }
        public static bool operator !=(FVector2 a, FVector2 b) { return !(a == b); }

        public bool Equals(FVector2 other) { return this == other; }
        public override bool Equals(object obj) { return obj is FVector2 && this == (FVector2)obj; }
        public override int GetHashCode() { return X.GetHashCode() ^ (Y.GetHashCode() << 2); }
        public override string ToString() { return "{X:" + X + " Y:" + Y + "}"; }
    }
}

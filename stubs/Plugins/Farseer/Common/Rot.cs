// Farseer replacement: a rotation as sine and cosine (FarseerPhysics.Common.Rot).
using System;

namespace FarseerPhysics.Common
{
    public struct Rot
    {
        public float s;
        public float c;

        public Rot(float angle) { s = (float)Math.Sin(angle); c = (float)Math.Cos(angle); }

        public void Set(float angle) { s = (float)Math.Sin(angle); c = (float)Math.Cos(angle); }
        public float GetAngle() { return (float)Math.Atan2(s, c); }
    }
}

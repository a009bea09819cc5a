// Farseer replacement: a list of polygon points (FarseerPhysics.Common.Vertices).
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Common
{
    public class Vertices : List<FVector2>
    {
        public Vertices() { }
        public Vertices(int capacity) : base(capacity) { }
        public Vertices(IEnumerable<FVector2> vertices) : base(vertices) { }

        public float GetSignedArea()
        {
            float area = 0f;
            for (int i = 0; i < Count; i++)
            {
                FVector2 a = this[i], b = this[(i + 1) % Count];
                area += a.X * b.Y - a.Y * b.X;
            }
            return area * 0.5f;
        }
    }
}

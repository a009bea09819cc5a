// Stand-in for UnityEngine.Collider: a switchable shape that Physics.Raycast can hit.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        // Distance along the ray to the first point where it enters this shape, or -1.
        internal virtual float Intersect(Ray ray) { return -1f; }
    }
}

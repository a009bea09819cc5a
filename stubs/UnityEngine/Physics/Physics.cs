// Stand-in for UnityEngine.Physics queries: Raycast against the enabled box colliders of active objects
// (layer 2, "Ignore Raycast", is skipped as in Unity).
namespace UnityEngine
{
    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            float best = float.PositiveInfinity;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || c.gameObject.layer == 2) continue;
                float t = c.Intersect(ray);
                if (t < 0f || t >= best) continue;
                best = t;
                hitInfo = new RaycastHit { collider = c, point = ray.GetPoint(t), distance = t };
            }
            return hitInfo.collider != null;
        }
    }
}

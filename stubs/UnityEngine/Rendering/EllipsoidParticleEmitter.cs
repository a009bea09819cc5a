// Stand-in for UnityEngine.EllipsoidParticleEmitter (legacy particles): keeps its emit switch.
namespace UnityEngine
{
    public class EllipsoidParticleEmitter : Component
    {
        public bool emit { get; set; } = true;
    }
}

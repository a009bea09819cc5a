// Stand-in for UnityEngine.ParticleSystemRenderer: a Renderer with the mesh its particles would use.
namespace UnityEngine
{
    public class ParticleSystemRenderer : Renderer
    {
        public Mesh mesh { get; set; }
    }
}

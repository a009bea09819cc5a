// Stand-in for UnityEngine.ParticleSystem: keeps its settings and play state (Play/Stop reach the child
// systems too, as in Unity); no particles are made.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private bool _playing;

        public Color startColor { get; set; } = Color.white;
        public float startSize { get; set; } = 1f;
        public float startSpeed { get; set; } = 5f;
        public int maxParticles { get; set; } = 1000;
        public bool enableEmission { get; set; } = true;
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public bool isPlaying { get { return _playing; } }

        public bool IsAlive() { return _playing; }

        public void Play() { foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) p._playing = true; }

        public void Stop() { foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) p._playing = false; }

        // Fast-forwards (nothing to advance) and leaves the systems paused.
        public void Simulate(float t) { Stop(); }

        public void Clear() { }

        public struct EmissionModule
        {
            private readonly ParticleSystem _system;

            internal EmissionModule(ParticleSystem system) { _system = system; }

            public bool enabled { get { return _system.enableEmission; } set { _system.enableEmission = value; } }
        }
    }
}

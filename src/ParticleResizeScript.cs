/*
 * Scales the start size of every particle system under this object, inactive ones included, by
 * reSize. The first set caches the systems and their original sizes. Every later set scales from
 * those originals, so setting 2 and then 0.5 leaves 0.5 × original, not 1 ×.
 */
using UnityEngine;

public class ParticleResizeScript : MonoBehaviour
{
    private ParticleSystem[] _particles;
    private float[] _startSizes;
    private float _reSize = 1f;

    public float reSize
    {
        get { return _reSize; }
        set
        {
            // Systems added under the object after this first cache are never resized.
            if (_particles == null)
            {
                _particles = GetComponentsInChildren<ParticleSystem>(true);
                _startSizes = new float[_particles.Length];
                for (int i = 0; i < _particles.Length; i++)
                {
                    _startSizes[i] = _particles[i].startSize;
                }
            }
            _reSize = value;
            for (int i = 0; i < _particles.Length; i++)
            {
                _particles[i].startSize = _startSizes[i] * value;
            }
        }
    }
}

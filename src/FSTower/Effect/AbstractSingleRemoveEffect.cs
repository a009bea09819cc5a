/*
 * Base for pooled one-shot effects. Setup records the owning pool and activates the object, and
 * StartEffect moves it onto a block and starts a timer of duration seconds. Update returns it to
 * the pool when the timer runs out, unless ReleaseEffect has already cleared isPlaying. Subclasses
 * supply the visuals in OnStartEffect.
 */
using UnityEngine;

namespace FSTower.Effect
{
    public abstract class AbstractSingleRemoveEffect : MonoBehaviour
    {
        private MH.MGameObjectPool belongsPool;
        private float endTime;
        public bool isPlaying;

        public float duration = 0.8f;

        protected abstract void OnStartEffect();

        public AbstractSingleRemoveEffect Setup(MH.MGameObjectPool pool)
        {
            belongsPool = pool;
            gameObject.SetActive(true);
            return this;
        }

        public void StartEffect(FSTowerBlock block)
        {
            transform.position = block.transform.position;
            endTime = Time.timeSinceLevelLoad + duration;
            isPlaying = true;
            OnStartEffect();
        }

        private void Update()
        {
            if (isPlaying && Time.timeSinceLevelLoad >= endTime)
            {
                ReleaseEffect();
            }
        }

        public void ReleaseEffect()
        {
            isPlaying = false;
            belongsPool.ReleaseObject(gameObject);
        }
    }
}

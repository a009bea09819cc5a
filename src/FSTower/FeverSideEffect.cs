/*
 * Pooled effect that follows a block. Setup stores the pool and activates the object, and
 * StartEffect snaps to the block. Update copies the block's position every frame, and EndEffect
 * stops following and returns the object to the pool.
 */
using UnityEngine;

namespace FSTower
{
    public class FeverSideEffect : MonoBehaviour
    {
        private MH.MGameObjectPool belongsPool;
        private Transform target;

        public FeverSideEffect Setup(MH.MGameObjectPool pool)
        {
            belongsPool = pool;
            gameObject.SetActive(true);
            return this;
        }

        public void StartEffect(FSTowerBlock block)
        {
            target = block.transform;
            transform.position = target.position;
        }

        private void Update()
        {
            if (target != null)
            {
                transform.position = target.position;
            }
        }

        public void EndEffect()
        {
            target = null;
            belongsPool.ReleaseObject(gameObject);
        }
    }
}

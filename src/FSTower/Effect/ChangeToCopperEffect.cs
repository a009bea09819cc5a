/*
 * Moves the effect to a position, then after duration seconds releases it through the
 * AbstractMergeEffect component on the same object, which must be present.
 */
using System.Collections;
using UnityEngine;

namespace FSTower.Effect
{
    public class ChangeToCopperEffect : MonoBehaviour
    {
        public float duration = 0.8f;

        public void Play(Vector3 position)
        {
            transform.position = position;
            StartCoroutine(ReleaseCo());
        }

        private IEnumerator ReleaseCo()
        {
            yield return new WaitForSeconds(duration);
            GetComponent<AbstractMergeEffect>().ReleaseEffect();
        }
    }
}

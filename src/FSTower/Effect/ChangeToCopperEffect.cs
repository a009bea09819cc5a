using System.Collections;
using UnityEngine;

namespace FSTower.Effect
{
    // On the upgraded merge effect: played where a brick turns into another one; the effect goes back to its pool after duration.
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

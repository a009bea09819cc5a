/*
 * Shows the diamond shock-wave objects only for diamond draws: Setup enables every entry in
 * diamondShockWave when settings.drawType is Diamond, and disables all of them for any other type.
 */
using UnityEngine;

namespace LuckyDraw
{
    public class LuckyDrawBGParticle : MonoBehaviour
    {
        public GameObject[] diamondShockWave;

        public void Setup(LuckyDrawSettings settings)
        {
            if (settings.drawType == LuckyDrawType.Diamond)
            {
                diamondShockWave.ForEach(
                go =>
                {
                    go.SetActive(true);
                });
            }
            else
            {
                diamondShockWave.ForEach(go =>
                {
                    go.SetActive(false);
                });
            }
        }
    }
}

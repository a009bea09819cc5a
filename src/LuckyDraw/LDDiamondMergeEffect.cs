/*
 * Turns on the one merge effect object that matches a brick type. Silver, Gold and Diamond each
 * enable their own object and disable the other two; any other type, Bronze included, hides all
 * three.
 */
using UnityEngine;

namespace LuckyDraw
{
    public class LDDiamondMergeEffect : MonoBehaviour
    {

        public GameObject diamond, gold, silver;

        /// <summary>
        /// All three objects are set on every call, so the result never depends on which one was
        /// active before.
        /// </summary>
        public void Switch(LuckyDrawBrickType type)
        {
            switch (type)
            {
                case LuckyDrawBrickType.Silver:
                    diamond.SetActive(false);
                    silver.SetActive(true);
                    gold.SetActive(false);
                    break;
                case LuckyDrawBrickType.Gold:
                    diamond.SetActive(false);
                    silver.SetActive(false);
                    gold.SetActive(true);
                    break;
                case LuckyDrawBrickType.Diamond:
                    diamond.SetActive(true);
                    silver.SetActive(false);
                    gold.SetActive(false);
                    break;
                default:
                    diamond.SetActive(false);
                    silver.SetActive(false);
                    gold.SetActive(false);
                    break;
            }
        }
    }
}

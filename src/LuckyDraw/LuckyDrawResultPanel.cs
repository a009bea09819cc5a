/*
 * Keeps the result panel reachable through a static instance between Awake and its own OnDestroy,
 * and lets callers clear the card grid.
 */
using UnityEngine;

namespace LuckyDraw
{
    public class LuckyDrawResultPanel : MonoBehaviour
    {
        private static LuckyDrawResultPanel _instance;

        public UIGrid cardGrid;

        public static LuckyDrawResultPanel GetInstance()
        {
            return _instance;
        }

        void Awake()
        {
            _instance = this;
        }

        void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }

        /// <summary>
        /// Destroys every child under the card grid. A missing or empty grid is left alone.
        /// </summary>
        public void ReleaseDataIfNeed()
        {
            if (cardGrid != null && cardGrid.transform.childCount > 0)
            {
                NGUITools.DestroyChildren(cardGrid.transform);
            }
        }
    }
}

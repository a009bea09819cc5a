/*
 * Carries the draw type together with the camera and stage prefabs, effect objects and materials
 * loaded for one lucky draw, grouped by use into regions.
 */
using System;
using UnityEngine;

namespace LuckyDraw
{
    public class LuckyDrawResourcesLoadFinishEventArgs: EventArgs
    {
        public LuckyDrawType type;

        #region Camera and State Object
        public GameObject cameraContainer;

        public GameObject background;

        public GameObject turnTable;

        public GameObject bgLight;

		public GameObject bgParticle;

        public GameObject brick;

		public LDBrickMeshes brickMeshes;

        public GameObject diamondShowAllBricks;

        public GameObject fpShowAllBricks;

        public GameObject fp10ShowAllBricks;
        #endregion

        #region Effect Object
        /// <summary>
        /// An array of brick effect objects; the set of entries depends on what the loader fills
        /// in.
        /// </summary>
        public GameObject[] brickEffects;

        public GameObject diamondMergedEffect;

        public LDCard card;

        public GameObject cardGlow;

        public GameObject screenWhiteEffect;

        public LuckyDrawFriendPointTrail friendPointTrails;
        #endregion

        #region Materials
        public Material brickMaterial;

        public Material brickMaterialMinus;

        public Material brickAlphaMaterial;
        #endregion
    }
}

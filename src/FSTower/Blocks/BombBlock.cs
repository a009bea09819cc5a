/*
 * Bomb block model that draws one of several CustomBrickModel bodies, chosen by level, plus a
 * timer mesh showing one cell of a 3-by-3 texture grid. Shine and alpha go to the active body
 * rather than the base vertex-color buffer. Init sets up the timer UVs and colors without calling
 * the base Init.
 */
using System;
using UnityEngine;

namespace FSTower.Blocks
{
    public class BombBlock : BasicBlock
    {
        public MeshFilter timerMeshFilter;
        public CustomBrickModel[] models;
        Vector2[] timerUV;

        int _timerTime = 6;
        public int timerTime
        {
            set
            {
                _timerTime = value;
                var newUv = new Vector2[timerUV.Length];
                // The cell column is t%3 and the row offset is 2-t/3, so 0 to 8 fill the grid
                // starting from the top-left. For example, 5 gives shifts of 2/3 and 1/3. This
                // reads timerUV, so Init must run first.
                float shiftX = 0.33333333f * (_timerTime % 3);
                float shiftY = 0.33333333f * (2 - _timerTime / 3);
                for (int i = 0; i < newUv.Length; ++i)
                {
                    newUv[i].x = timerUV[i].x + shiftX;
                    newUv[i].y = timerUV[i].y + shiftY;
                }
                timerMeshFilter.mesh.uv = newUv;
            }
            get { return _timerTime; }
        }

        int _level = 1;
        public int level
        {
            set
            {
                // Hides the old body and clamps the level to 1..BRICK_MERGE_COUNT[11]. It then
                // reapplies the stored shine and alpha so the new body matches, and shows it.
                models[_level - 1].gameObject.SetActive(false);
                _level = Mathf.Clamp(value, 1, FSTowerSettings.BRICK_MERGE_COUNT[11]);
                shine = _shine;
                alpha = _alpha;
                models[_level - 1].gameObject.SetActive(true);
            }
            get { return _level; }
        }

        internal override void Init()
        {
            foreach (var model in models) {
                model.Init();
            }

            timerUV = timerMeshFilter.mesh.uv;
            for (int i = 0; i < timerUV.Length; ++i)
            {
                // Shrinks the UVs to one grid cell. The stored copy is the base that the timer
                // setter offsets from.
                timerUV[i].x /= 3;
                timerUV[i].y /= 3;
            }
            timerMeshFilter.mesh.uv = timerUV;
            timerTime = 5;

            // 加算するのはシェーダーで対応
            var noAdditionalColors = new Color32[timerMeshFilter.mesh.vertexCount];
            for (int i = 0; i < noAdditionalColors.Length; ++i) {
                noAdditionalColors[i].r = 0;
                noAdditionalColors[i].g = 0;
                noAdditionalColors[i].b = 0;
                noAdditionalColors[i].a = 255;
            }
            timerMeshFilter.mesh.colors32 = noAdditionalColors;
        }

        protected override void SetShine(float shine)
        {
            Color32 shineColor = new Color32();
            shineColor.r = (byte)(this.shineColor.r * shine);
            shineColor.g = (byte)(this.shineColor.g * shine);
            shineColor.b = (byte)(this.shineColor.b * shine);
            models[level - 1].SetShine(shineColor);
        }

        protected override void SetAlpha(float alpha)
        {
            byte a = System.Convert.ToByte((int)(alpha * 255));
            models[_level - 1].SetAlpha(a);
        }

        public override void ChangeMaterial(Material mat, Material mat2)
        {
            foreach (var model in models) {
                model.ChangeMaterial(mat, mat2);
            }
        }

        public override void OnMarked()
        {
        }

        public override void OnUnmarked()
        {
        }
    }
}

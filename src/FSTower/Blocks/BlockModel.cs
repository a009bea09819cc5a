/*
 * Base for every block model. It keeps one vertex-color buffer per mesh, whose RGB carries the
 * shine (shineColor times a 0..1 level) and whose alpha carries transparency. Subclasses may
 * override SetShine and SetAlpha to render these differently. The shine and alpha properties clamp
 * to 0..1, push the value through those hooks and then store it. Update forwards to OnUpdate only
 * while isShowing, which Block.ToBlockType sets. A static BlockModelStatus is created by the first
 * model's Awake and dropped when the live count falls back to zero; it holds the shared
 * merge-blink state and drives looping shine offsets for other block classes.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace FSTower.Blocks
{
    public abstract class BlockModel : UnityEngine.MonoBehaviour, FSITouch
    {
        //各モデルのrendererとmeshfilterを指定するのに必要
        public MeshRenderer modelMeshRenderer;
        public MeshFilter  modelMeshFilter;
        
        private Dictionary<Renderer, Texture> _storedTexture;

        public abstract void OnRemove(System.Action callback);
        public abstract void OnChangeBlockRemove(System.Action callback);
        public abstract void OnInsertBlock(System.Action callback);
        public abstract void OnChangeBlockInsert(System.Action callback);
        public abstract void OnTouchDown(Vector2 worldpos);
        public abstract void OnTouchMove(Vector2 worldpos, Vector2 speed);
        public abstract void OnTouchUp(Vector2 worldpos, Vector2 speed, bool isForce = false);
        public abstract void OnMerge(float time);
        public abstract void OnMergeEnd(bool isRemove);
        public abstract void FadeIn(System.Action callback = null);
        public abstract void FadeOut(System.Action callback = null);
        public abstract void OnMarked();
        public abstract void OnUnmarked();

        public Color32 shineColor = PublicColor.towerBlockShineColor[7];
        protected float _shine = 0;
        public float shine
        {
             get { return _shine; }
            set
            {
                // SetShine runs before _shine is stored, so an override that reads _shine still
                // sees the previous level.
                value = Mathf.Clamp(value, 0, 1);
                SetShine(value);
                this._shine = value;
            }
        }

        protected float _alpha = 1f;
        public float alpha
        {
            get { return _alpha; }
            set
            {
                value = Mathf.Clamp(value, 0, 1);
                SetAlpha(value);
                this._alpha = value;
            }
        }
            
        protected Color32[] colorsList;


        /// <summary>
        /// モデルによってホワイトの値を設定する方法が異なるので対応してください
        /// </summary>
        /// <param name="level">R,G,Bそれぞれかける値</param>
        protected virtual void SetShine(float level)
        {
            //ひどいコードだと思うが、ショップで使っているのでこのままにしておく。
            if (colorsList == null) return;
            // Does nothing until Init has filled colorsList. Each channel is shineColor scaled by
            // level; for example, r 200 at level 0.5 gives 100.
            if (modelMeshFilter == null) return;
            if (!modelMeshFilter.mesh) return;

            for (var i = 0; i < colorsList.Length; i++)
            {
                colorsList[i].r = (byte)(shineColor.r * level);
                colorsList[i].g = (byte)(shineColor.g * level);
                colorsList[i].b = (byte)(shineColor.b * level);
            }

            modelMeshFilter.mesh.colors32 = colorsList;
        }

        /// <summary>
        /// モデルによってアルファ値を設定する方法が異なるので対応してください
        /// </summary>
        /// <param name="alpha">0～1</param>
        protected virtual void SetAlpha(float alpha)
        {
            //ひどいコードだと思うが、ショップで使っているのでこのままにしておく。
            if (colorsList == null) return;
            if (modelMeshFilter == null) return;
            if (!modelMeshFilter.mesh) return;

            // For example, alpha 0.5 gives (int)127.5 = 127.
            byte a = System.Convert.ToByte((int)(alpha * 255));
            for (var i = 0; i < colorsList.Length; i++)
            {
                colorsList[i].a = a;
            }

            modelMeshFilter.mesh.colors32 = colorsList;
        }

        /// <summary>
        /// Shared by every model and set to null when the last one is destroyed, so code run
        /// outside Awake has to allow for null.
        /// </summary>
        internal static BlockModelStatus globalStatus = null;
        private static int _aliveCount = 0;

        void Awake()
        {
            _aliveCount++;
            if (globalStatus == null) globalStatus = new BlockModelStatus();
        }

        void OnDestroy()
        {
            _aliveCount--;
            if (_aliveCount <= 0)
            {
                _aliveCount = 0;
                globalStatus = null;
            }
            modelMeshRenderer = null;
            modelMeshFilter = null;
            colorsList = null;
        }

        internal virtual void Init()
        {
            // One color per vertex, starting black with full alpha to match the defaults of shine
            // 0 and alpha 1.
            colorsList = new Color32[modelMeshFilter.mesh.vertexCount];
            for (var i = 0; i < colorsList.Length; i++)
            {
                colorsList[i].r = 0;
                colorsList[i].g = 0;
                colorsList[i].b = 0;
                colorsList[i].a = 255;
            }

            modelMeshFilter.mesh.colors32 = colorsList;
        }

        public virtual void ChangeMaterial(Material mat, Material mat2)
        {
            // The base class uses only the first material.
            modelMeshRenderer.sharedMaterial = mat;
        }

        void Update()
        {
            // Models that are not showing skip their per-frame work.
            if (!isShowing) return;
            OnUpdate();
        }

        internal virtual void OnUpdate()
        {
        }

        void FixUpdate()
        {
            if (!isShowing) return;
            OnFixUpdate();
        }

        internal virtual void OnFixUpdate()
        {
        }

        #region FSITouch implementation
        public bool IsDetechable()
        {
            return false;
        }

        public bool IsDragable()
        {
            return false;
        }

        public bool IsDragging()
        {
            return false;
        }
        #endregion

        public bool isShowing = false;

        public virtual void OnReset()
        {
            // OnHiddenEnd runs only when textures have been stored.
            if (_storedTexture != null && _storedTexture.Count > 0)
            {
                OnHiddenEnd();
            }

        }

        public void OnHiddenStart()
        {
        }

        public void OnHiddenEnd()
        {
        }
    }

    /// <summary>
    /// Shared state for all block models: the merge-blink flag and progress used by BasicBlock, and
    /// per-frame shine offsets for upgraded, cat and heal blocks.
    /// </summary>
    public class BlockModelStatus
    {
        //tween shine用の制御
        public bool isTweenShinWithReverse = false;//正位相(命令を吐いたオブジェクトが逆位相ならtrueになる
        /// <summary>
        /// Stays at -1 until a block starts the blink and resets it to 0.
        /// </summary>
        public float tweenShineWithReverseProgress = -1f;

        //turn shongen block shinning effect
        internal float shiningEffDuration =  2.2f;
        internal float shiningEffSpeedFactor = 2.0f;

        //data
        internal bool isCopperChingMode = false;
        private float copperChingModeVal = 0;

        //mainloop
        public void Update()
        {
            float t = 0f;

            //gold block shining
            t = Mathf.Repeat(Time.time, shiningEffDuration);
            UpgradedBlockCopper.UV_OFFSET = shiningEffSpeedFactor * (shiningEffDuration - t);

            //silver block shining
            t = Mathf.Repeat(Time.time + 1f, shiningEffDuration);
            UpgradedBlockSilver.UV_OFFSET = shiningEffSpeedFactor * (shiningEffDuration - t);

            t = Mathf.Repeat(Time.time + 2f, shiningEffDuration);
            UpgradedBlockGold.UV_OFFSET = shiningEffSpeedFactor * (shiningEffDuration - t);

            t = Mathf.Repeat(Time.time + 1.5f, shiningEffDuration);
            UpgradedBlockDiamond.UV_OFFSET = shiningEffSpeedFactor * (shiningEffDuration - t);

            t = Mathf.Repeat(Time.time + 1.5f, shiningEffDuration);
            CatBlock.UV_OFFSET = shiningEffSpeedFactor * (shiningEffDuration - t);

            //ching copper
            if (isCopperChingMode)
            {
                // The value starts at 1.3 and rises by 1.5 per second, so the offset falls from
                // 1.8. The mode ends after about 0.6 s, once the value passes 2.2.
                copperChingModeVal += Time.deltaTime * 1.5f;
                UpgradedBlockCopper.CHING_UV_OFFSET = (shiningEffDuration - copperChingModeVal) * shiningEffSpeedFactor;
                if (copperChingModeVal > BlockModel.globalStatus.shiningEffDuration) isCopperChingMode = false;
            }

            // Heal shine cycles every 1.7 s. For the first 80% of the cycle, t eases from 0 toward
            // 0.5, so SHINE_VAL goes from 1 toward 0.5; after that t is 0 and SHINE_VAL is 1.
            t = Mathf.Repeat(Time.time, 1.7f) / 1.7f;
            t = (t > 0.8f) ? 0f : GameMaths.EaseInOutSine(0f, 0.5f, t / 0.8f);
            HealBlock.SHINE_VAL = 1f - t;

            t = Mathf.Repeat(Time.time, 0.85f) / 0.85f;
            // Same shape over 0.85 s: it eases from 0.8 toward 0.5, then holds 0.5 for the last
            // 20%.
            t = (t > 0.8f) ? 0.5f : GameMaths.EaseInOutSine(0.8f, 0.5f, t / 0.8f);
            HealBlock.HAVE_POWER_SHINE_VAL = t;
        }

        public void StartChingMode()
        {
            // Ignored while the mode is running, so a second call does not restart it.
            if (isCopperChingMode) return;
            isCopperChingMode = true;
            copperChingModeVal = 1.3f;
        }
    }
}

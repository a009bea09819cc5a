/*
 * Heal block that shows one of several HealBrickModel children, picked by heartLevel, where level
 * n uses levelModels[n-1]. Shine, alpha and heart glow are always sent to whichever model is
 * current. When the block is not shining, OnUpdate chooses the heart glow from the level, the
 * energy and two shared static values. While a merge is running, it drives shine up and down in a
 * looping 0→1→0 cycle. OnMerge starts that loop and OnMergeEnd stops it.
 */
using MH;
using System;
using UnityEngine;

namespace FSTower.Blocks
{
    public class HealBlock : BasicBlock
    {
        internal static float SHINE_VAL = 0f;
        internal static float HAVE_POWER_SHINE_VAL = 0f;

        internal override void Init()
        {
            // Only the level models are initialised here.
            for (int i = 0; i < levelModels.Length; i++)
            {
                levelModels[i].Init();
            }
        }

        internal override void OnUpdate()
        {
            // The heart glow is changed only when shine is 0 or less. Level 3 takes precedence
            // over energy. An energy value other than 0 or 1 leaves the glow where it was.
            if ((shine <= 0f) && (heartLevel == 3))
            {
                heartShineLevel = SHINE_VAL;
            }
            else if ((energy == 0) && (shine <= 0f))
            {
                heartShineLevel = 0f;
            }
            else if ((energy == 1) && (shine <= 0f))
            {
                heartShineLevel = HAVE_POWER_SHINE_VAL;
            }

            if (_isTweenShineReverse)
            {
                // Triangle wave over progress p in [0,1). In the first half, shine = 2p. In the
                // second half, shine = 1 - 2(p - 0.5). For example, p 0.25 and p 0.75 both give
                // 0.5, and p 0.5 gives 1.
                float value = _tweenShineReverseProgress - 0.5f;
                bool reverse = value < 0;
                if (reverse)
                {
                    value += 0.5f;
                    shine = 0 + 1f * value * 2f;
                }
                else
                {
                    shine = 1f + -1f * value * 2f;
                }
                _tweenShineReverseProgress += Time.deltaTime / _tweenShineReverseDuration;
                if (_tweenShineReverseProgress >= 1f)
                {
                    // Progress wraps by subtracting 1 rather than resetting to 0, which keeps any
                    // overshoot, so the wave repeats every duration until OnMergeEnd runs.
                    _tweenShineReverseProgress--;
                }
            }

            base.OnUpdate();
        }

        public override void ChangeMaterial(Material mat, Material mat2)
        {
            for (int i = 0; i < levelModels.Length; i++)
            {
                levelModels[i].ChangeMaterial(mat, mat2);
            }
        }

        #region Merge

        /// <summary>
        /// The time argument is not used. Each blink cycle lasts AnimationTime.TowerBlockBlinkTime.
        /// </summary>
        public override void OnMerge(float time)
        {
            _isTweenShineReverse = true;
            _tweenShineReverseProgress = 0f;

            _tweenShineReverseDuration = AnimationTime.TowerBlockBlinkTime;
        }

        public override void OnMergeEnd(bool isRemove = true)
        {
            _isTweenShineReverse = false;
            // The wave stops and shine ends fully on when the block is removed, or off otherwise.
            shine = (isRemove) ? 1 : 0;
        }

        #endregion

        /// <summary>
        /// Empty override, so marking has no visual effect on this block.
        /// </summary>
        public override void OnMarked()
        {
        }

        public override void OnUnmarked()
        {
        }

        #region Override ap

        private static Color32 _zeroColor = new Color32(0, 0, 0, 255);

        private static Color32 _heartShineColor = new Color32(255, 160, 160, 255);
        private static Color32 _heartShineColor2 = new Color32(128, 0, 0, 255);

        public HealBrickModel[] levelModels;

        public int heartLevel
        {
            get { return _heartLevel; }
            set
            {
                // The old model is hidden before the level changes. Both indexes use level - 1, so
                // a level must lie between 1 and levelModels.Length.
                levelModels[_heartLevel - 1].gameObject.SetActive(false);
                _heartLevel = value;
                // The stored shine, glow, alpha and energy are assigned again so that their
                // setters apply them to the newly selected model.
                shine = _shine;
                heartShineLevel = _heartShineLevel;
                alpha = _alpha;
                energy = _energy;
                levelModels[_heartLevel - 1].gameObject.SetActive(true);
            }
        }

        public int energy
        {
            get { return _energy; }
            set
            {
                _energy = value;
            }
        }

        private float heartShineLevel
        {
            get { return _heartShineLevel; }
            set
            {
                // The clamped value is mixed in two segments: black to dark red over 0 to 0.5,
                // then dark red to pink over 0.5 to 1. For example, 0.25 is halfway to dark red,
                // which gives r 64, g 0, b 0.
                value = Mathf.Clamp(value, 0f, 1f);
                Color32 color;
                if (value < 0.5f)
                {
                    color = Color32.Lerp(_zeroColor, _heartShineColor2, value / 0.5f);
                }
                else
                {
                    color = Color32.Lerp(_heartShineColor2, _heartShineColor, (value - 0.5f) / 0.5f);
                }
                levelModels[_heartLevel - 1].SetHeartShine(color);
            }
        }
        #endregion

        #region BodyController

        protected override void SetShine(float level)
        {
            var color = new Color32();
            // Each channel of shineColor is scaled by level and truncated. For example, r 200 at
            // level 0.5 gives 100.
            color.r = (byte)(shineColor.r * level);
            color.g = (byte)(shineColor.g * level);
            color.b = (byte)(shineColor.b * level);

            levelModels[_heartLevel - 1].SetShine(color);
        }

        protected override void SetAlpha(float alpha)
        {
            // Alpha 0.5 gives (int)127.5 = 127. Values outside 0 to 1 produce numbers outside 0 to
            // 255, and Convert.ToByte throws OverflowException for those.
            byte a = Convert.ToByte((int)(alpha * 255f));

            levelModels[_heartLevel - 1].SetAlpha(a);
        }

        #endregion

        private int _heartLevel = 1;
        private bool _isTweenShineReverse = false;
        private float _tweenShineReverseProgress;
        private float _tweenShineReverseDuration;

        private int _energy;
        private float _heartShineLevel = 0f;
    }
}

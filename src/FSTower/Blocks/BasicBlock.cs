/*
 * Drives the per-frame look of a plain tower block: alpha fades, one-shot shine tweens, a blinking
 * shine shared by merging blocks, a looping mark pulse, and the texture tile shown for its type.
 * Each tween is started by setting a flag plus start, target and duration fields, and is then
 * advanced in OnUpdate, which BlockModel.Update calls only while the model is showing. The merge
 * blink is kept in step through the static BlockModel.globalStatus. The first block to start it
 * owns the shared progress and advances it, and later blocks only read it. When the owner clears
 * the shared flag in OnMergeEnd or OnReset, the other blocks stop on their next update.
 */
using System;
using FSTower;
using FSTower.Effect;
using UnityEngine;

namespace FSTower.Blocks
{
    public class BasicBlock : BlockModel
    {
        /// <summary>
        /// Alpha tween state. Progress starts at 0, and the tween finishes on the first frame that
        /// sees it at or above 1.
        /// </summary>
        protected bool isTweenAlpha = false;
        protected float tweenTargetAlpha;
        protected float tweenStartAlpha;
        protected float tweenAlphaDuration;
        protected float tweenAlphaProgress;
        protected System.Action tweenAlphaCallback;
        protected Func<float, float, float, float> tweenAlphaEase = null;

        protected bool isTweenShine = false;
        protected float tweenTargetShine;
        protected float tweenStartShine;
        protected float tweenShineDuration;
        protected float tweenShineProgress;
        protected System.Action tweenShineCallback;

        /// <summary>
        /// Set only on the block whose StartTweenShineWithReverse found no blink running. Only that
        /// block advances the shared progress and later releases the shared flag.
        /// </summary>
        protected bool _isTweenShineWithReverseControling = false;
        protected bool isTweenShineWithReverse = false;
        protected float tweenShineWithReverseDuration;

        internal override void Init()
        {
            base.Init();
            // Scales every UV by half, so the mesh covers half the texture's width and height.
            // ChangeModelUV later shifts these UVs toward the tile for the block's type.
            Vector2[] uvs = modelMeshFilter.mesh.uv;
            for (int i = 0; i < uvs.Length; i++)
            {
                uvs[i].x *= 0.5f;
                uvs[i].y *= 0.5f;
            }
            modelMeshFilter.mesh.uv = uvs;
        }

        protected void StartTweenAlpha(float target, float duration, System.Action callback = null, Func<float, float, float, float> ease = null)
        {
            isTweenAlpha = true;
            // Starts from the current alpha, so a fade started mid-fade carries on from where the
            // last one stopped instead of jumping.
            tweenStartAlpha = alpha;
            tweenTargetAlpha = target;
            tweenAlphaDuration = duration;
            tweenAlphaProgress = 0;
            tweenAlphaCallback = callback;
            tweenAlphaEase = ease;
        }

        protected void StartTweenShine(float target, float duration, System.Action callback = null)
        {
            isTweenShine = true;
            tweenStartShine = shine;
            tweenTargetShine = target;
            tweenShineDuration = duration;
            tweenShineProgress = 0;
            tweenShineCallback = callback;
        }

        protected bool isTweenShineWithReverseControling
        {
            get { return _isTweenShineWithReverseControling; }
            set { _isTweenShineWithReverseControling = value; }
        }

        protected void StartTweenShineWithReverse(float duration)
        {
            // Only the first block to start the blink resets the shared progress and takes
            // control. Blocks joining later keep the running phase, so all merging blocks blink
            // together.
            if (!globalStatus.isTweenShinWithReverse)
            {
                isTweenShineWithReverseControling = true;
                globalStatus.isTweenShinWithReverse = true;
                globalStatus.tweenShineWithReverseProgress = 0;
            }
            isTweenShineWithReverse = true;
            // Only the controlling block's duration is used to advance the shared progress.
            tweenShineWithReverseDuration = duration;
        }

        internal override void OnUpdate()
        {
            // Progress is applied before it is advanced, so the first frame shows the start value.
            // The frame that sees progress at or above 1 applies the final value and fires the
            // callback. The last increment can push progress past 1, and the alpha setter clamps
            // the result to 0..1.
            if (isTweenAlpha)
            {
                if (tweenAlphaEase != null)
                {
                    alpha = tweenAlphaEase(tweenStartAlpha, tweenTargetAlpha, tweenAlphaProgress);
                }
                else
                {
                    alpha = GameMaths.Linear(tweenStartAlpha, tweenTargetAlpha, tweenAlphaProgress);
                }

                if (tweenAlphaProgress >= 1)
                {
                    isTweenAlpha = false;
                    tweenAlphaEase = null;
                    if (tweenAlphaCallback != null) tweenAlphaCallback();
                    tweenAlphaCallback = null;
                }
                else tweenAlphaProgress += Time.deltaTime / tweenAlphaDuration;
            }

            // Same apply-then-advance scheme as the alpha tween, but always linear.
            if (isTweenShine)
            {
                shine = GameMaths.Linear(tweenStartShine, tweenTargetShine, tweenShineProgress);

                if (tweenShineProgress >= 1)
                {
                    isTweenShine = false;
                    if (tweenShineCallback != null) tweenShineCallback();
                    tweenShineCallback = null;
                }
                else tweenShineProgress += Time.deltaTime / tweenShineDuration;
            }
            
            if (isTweenShineWithReverse)
            {
                // Maps shared progress p in 0..1 to a triangle wave: below 0.5 it rises as p/0.5,
                // otherwise it falls as 1-(p-0.5)/0.5. For example, p=0.25 gives 0.5, p=0.5 gives
                // 1 and p=0.75 gives 0.5.
                float progress = globalStatus.tweenShineWithReverseProgress - 0.5f;
                bool isBehind = progress < 0;
                if (isBehind)
                {
                    progress += 0.5f;
                    shine = 0f + 1f * progress / 0.5f;
                }
                else
                {
                    shine = 1f - 1f * progress / 0.5f;
                }


                if (isTweenShineWithReverseControling)
                {	
                    // Wraps by subtracting 1 rather than resetting to 0, so the overshoot of the
                    // last frame carries into the next cycle.
                    if (globalStatus.tweenShineWithReverseProgress >= 1)
                    {
                        globalStatus.tweenShineWithReverseProgress -= 1;
                    }
                    else globalStatus.tweenShineWithReverseProgress += Time.deltaTime / tweenShineWithReverseDuration;
                }
                // Followers stop themselves once the controlling block has released the shared
                // flag.
                if (!globalStatus.isTweenShinWithReverse)
                {
                    isTweenShineWithReverse = false;
                }
            }

            base.OnUpdate();
        }

        //タワーブロックを削除するイベントが呼ばれた時
        public override void OnRemove(Action callback)
        {
            // Plain blocks have no remove or insert animation, so each of these events runs its
            // callback at once.
            if(callback != null) callback();
        }

        //組み合わせ途中でタワーブロックを削除するイベントが呼ばれた時
        public override void OnChangeBlockRemove(Action callback)
        {
            if (callback != null) callback();
        }

        //タワーブロックを挿入するイベントが呼ばれた時
        public override void OnInsertBlock(Action callback)
        {
            if (callback != null) callback();
        }

        //組み合わせ途中タワーブロックを挿入するイベントが呼ばれた時
        public override void OnChangeBlockInsert(Action callback)
        {
            if (callback != null) callback();
        }

        //ブロックの押された時のイベント
        public override void OnTouchDown(Vector2 worldpos)
        {
            // Pressing lights the block fully and releasing clears it. The shine setter writes
            // shineColor scaled by this level into the vertex colors.
            shine = 1;
        }

        //ブッロクの動いた時のイベント
        public override void OnTouchMove(Vector2 worldpos, Vector2 speed)
        {

        }

        //ブロックが放された時のイベント
        public override void OnTouchUp(Vector2 worldpos, Vector2 speed, bool isForce = false)
        {
            shine = 0;
        }

        //ブロックが合体させた時のイベント
        public override void OnMerge(float time)
        {
            // A running one-shot shine tween would overwrite the blink every frame, so it is
            // stopped. A block that is already blinking is left alone, so it does not join the
            // blink a second time.
            if (isTweenShine) isTweenShine = false;
            if (isTweenShineWithReverse) return;
            StartTweenShineWithReverse(AnimationTime.TowerBlockBlinkTime);
        }

        public override void OnMergeEnd(bool isRemove = true)
        {
            // Only the controlling block releases the shared flag; followers just stop themselves.
            // Removed blocks are left fully lit and kept blocks go dark.
            isTweenShineWithReverse = false;
            if (isTweenShineWithReverseControling)
            {
                isTweenShineWithReverseControling = false;
                globalStatus.isTweenShinWithReverse = false;
            }
            shine = isRemove ? 1f : 0f;
        }

        public override void OnReset()
        {
            base.OnReset();

            // globalStatus is null once the last BlockModel has been destroyed, hence the check.
            if (isTweenShineWithReverseControling)
            {
                isTweenShineWithReverseControling = false;
                if (BlockModel.globalStatus != null) BlockModel.globalStatus.isTweenShinWithReverse = false;
            }
            if (isTweenShineWithReverse) isTweenShineWithReverse = false;
            if (isTweenShine) isTweenShine = false;
            if (isTweenAlpha) isTweenAlpha = false;
            // Stops any mark pulse, then returns mark, shine and alpha to their resting values.
            OnUnmarked();
            mark = 0f;
            shine = 0f;
            alpha = 1f;
        }


        public override void FadeIn(System.Action callback = null)
        {
            // Fades use the shared TowerBlockFadingTime with cubic easing: ease-out when
            // appearing, ease-in when disappearing (FadeOut below).
            StartTweenAlpha(1f, AnimationTime.TowerBlockFadingTime, callback, GameMaths.EaseOutCubic);
        }


        public override void FadeOut(System.Action callback = null)
        {
            StartTweenAlpha(0f, AnimationTime.TowerBlockFadingTime, callback, GameMaths.EaseInCubic);
        }

        private float _mark = 0f;
        /// <summary>
        /// The tween library animates this property through the name string "mark" in
        /// _setMarkTween, so it must stay public and keep this name.
        /// </summary>
        public float mark
        {
            get { return _mark; }
            set { _mark = value;}
        }

        private GoTweenChain _markedTween = null;
        public override void OnMarked()
        {
            // Does nothing while a pulse is running, so repeated marking does not stack chains.
            if (_markedTween != null) return;
            _setMarkTween(null);
        }

        public override void OnUnmarked()
        {
            if (_markedTween == null) return;
            // Destroying the chain also drops the onComplete that would otherwise start the next
            // cycle.
            _markedTween.destroy();
            _markedTween = null;
            mark = 0f;
        }

        private void _setMarkTween(AbstractGoTween tween)
        {
            // Builds one pulse: mark rises to 1 over half of TowerBlockMarkedShineTime, then falls
            // to 0 over the other half. The second tween's onComplete calls this method again,
            // which loops the pulse until OnUnmarked destroys the current chain. The tween
            // argument is unused and only matches the callback signature.
            _markedTween = new GoTweenChain();
            _markedTween.append(Go.to(this, AnimationTime.TowerBlockMarkedShineTime / 2, new GoTweenConfig().floatProp("mark", 1f)));
            _markedTween.append(Go.to(this, AnimationTime.TowerBlockMarkedShineTime / 2, new GoTweenConfig().floatProp("mark", 0f).onComplete(_setMarkTween)));
            _markedTween.play();
        }

        /// <summary>
        /// Starts as Thunder, so the first call treats the mesh as already showing the Thunder
        /// tile.
        /// </summary>
        private BlockType _lastModelType = BlockType.Thunder;
        public void ChangeModelUV(BlockType to)
        {
            // Only basic types and Count get through. Count is shown with the Thunder tile.
            if (!FSTowerSettings.IsBasicBlock(to) && !FSTowerSettings.IsBlockType(to, BlockType.Count)) return;
            if (_lastModelType == to) return;
            if (FSTowerSettings.IsBlockType(to, BlockType.Count)) to = BlockType.Thunder;

            // u and v are steps of 0.25 in UV space, relative to the tile of the previous type.
            // Tracing the cases between different basic types gives fixed positions: Thunder at
            // (0,0), Fire at (1,0), Wind at (1,-1) and any other basic type at (0,-1). For
            // example, Wind to Fire goes from (1,-1) to (1,0), so v=1.
            int u = 0, v = 0;
            switch(_lastModelType)
            {
                case BlockType.Thunder:
                    if (to == BlockType.Fire) u = 1;
                    else if (to == BlockType.Wind)
                    {
                        u = 1;
                        v = -1;
                    }
                    else v = -1;
                    break;
                case BlockType.Fire:
                    if (to == BlockType.Thunder) u = -1;
                    else if (to == BlockType.Wind) v = -1;
                    else
                    {
                        u = -1;
                        v = -1;
                    }
                    break;
                case BlockType.Wind:
                    if (to == BlockType.Thunder)
                    {
                        u = -1;
                        v = 1;
                    }
                    else if (to == BlockType.Fire) v = 1;
                    else u = -1;
                    break;
                default:
                    if (to == BlockType.Thunder) v = 1;
                    else if (to == BlockType.Fire)
                    {
                        u = 1;
                        v = 1;
                    }
                    else u = 1;
                    break;
            }

            Mesh mesh = modelMeshFilter.mesh;
            Vector2[] uvs = mesh.uv;
            for (int i = 0; i < uvs.Length; i++)
            {
                uvs[i].x += 0.25f * u;
                uvs[i].y += 0.25f * v;
            }
            mesh.uv = uvs;
            // Recording the type is what makes the next shift relative to the tile now shown.
            _lastModelType = to;
        }
    }
}

/*
 * Holds the visual part of one tower block: one instantiated BlockModel per prefab, of which only
 * the model for the current blockType is shown. ToBlockType swaps models by moving the old one far
 * away and the new one to the holder's origin. currentModel uses the same type-to-index mapping to
 * route merge, remove, insert, reset and touch events to the shown model. Block also owns a scale
 * tween on towerBlock.ModelScale, advanced in Update, which shrinks the block on merged removal
 * and grows it on insertion. It keeps at most one merge effect playing, which is ended on merge
 * end or released on reset.
 */
using System;
using UnityEngine;
using FSTower.Effect;

namespace FSTower.Blocks
{
    public class Block : MonoBehaviour, FSITouch
    {
        public FSTowerBlock           towerBlock;
        public Transform              blockTypeModelsHolder;
        public BlockModel[]           blockTypeModels;
        public GameObject             colliderObject;
        /// <summary>
        /// At most one merge effect at a time. It is ended in OnMergeEnd and released in OnReset.
        /// </summary>
        private AbstractMergeEffect   playingMergeEffect;

        /// <summary>
        /// Model scale tween state. It uses the apply-then-advance scheme of BasicBlock's alpha
        /// tween, plus a delay counted down before progress starts.
        /// </summary>
        protected bool isTweenModelScale = false;
        protected float tweenTargetModelScale;
        protected float tweenStartModelScale;
        protected float tweenModelScaleDuration;
        protected float tweenModelScaleProgress;
        protected float tweenModelScaleDelay;
        protected Func<float, float, float, float> tweenModelScaleEase = null;
        protected System.Action tweenModelScaleCallback;

        public BlockType blockType = BlockType.Count;
        public BlockModel currentModel
        {
            get
            {
                // Type values up to 3 map to model 0, values 4 to 12 map to value minus 3 (for
                // example 5 gives 2), and 13 or more are used as they are. Returns null when the
                // array has no model at that index. ToBlockType repeats this mapping, so the two
                // must change together.
                int index = (int)blockType;
                index = (3 < index) ? (index < 13 ? index - 3 : index) : 0;
                return blockTypeModels.Length > index ? blockTypeModels[index] : null;
            }
        }

        void Awake()
        {
            LogForDontDestroy.GetInstance().DontDestroyOnLoad(this.gameObject);
        }

        public void Init(BlockType type, BlockModel[] modelPrefab)
        {
            // The models must exist before ToBlockType indexes them. Each model's Init runs after
            // the type has been applied.
            CreateBlockModels(modelPrefab);
            ToBlockType(type);
            blockTypeModels.ForEach((m, i) => {
                m.Init();
            });
        }

        protected void StartTweenModelScale(float target, float duration, System.Action callback = null, float delay = 0, Func<float, float, float, float> ease = null)
        {
            isTweenModelScale = true;
            // Starts from the current scale, so a new tween takes over a running one without a
            // jump.
            tweenStartModelScale = towerBlock.ModelScale;
            tweenTargetModelScale = target;
            tweenModelScaleDuration = duration;
            tweenModelScaleProgress = 0;
            tweenModelScaleDelay = delay;
            tweenModelScaleCallback = callback;
            tweenModelScaleEase = ease;
        }

        void Update()
        {
            if (isTweenModelScale)
            {
                // Progress stays at 0 while delayed, and the scale is not touched until the delay
                // has run out.
                if (tweenModelScaleDelay > 0) tweenModelScaleDelay -= Time.deltaTime;
                else
                {
                    if (tweenModelScaleEase != null)
                    {
                        towerBlock.ModelScale = tweenModelScaleEase(tweenStartModelScale, tweenTargetModelScale, tweenModelScaleProgress);
                    }
                    else 
                    {
                        towerBlock.ModelScale = GameMaths.Linear(tweenStartModelScale, tweenTargetModelScale, tweenModelScaleProgress);
                    }

                    if (tweenModelScaleProgress >= 1)
                    {
                        tweenModelScaleEase = null;
                        isTweenModelScale = false;
                        if (tweenModelScaleCallback != null) tweenModelScaleCallback();
                        tweenModelScaleCallback = null;
                    }
                    else tweenModelScaleProgress += Time.deltaTime / tweenModelScaleDuration;
                }
            }
        }

        void CreateBlockModels(BlockModel[] modelPrefab)
        {
            int length = modelPrefab.Length;
            blockTypeModels = new BlockModel[length];
            for (int i = 0; i < length; i++)
            {
                // Each copy is parented to the holder with zero position and rotation and unit
                // scale. The array keeps the prefab order, which the type-to-index mapping relies
                // on.
                blockTypeModels[i] = (BlockModel)UnityEngine.Object.Instantiate(modelPrefab[i]);
                Transform tr = blockTypeModels[i].transform;
                tr.parent = blockTypeModelsHolder;
                tr.localPosition = Vector3.zero;
                tr.localEulerAngles = Vector3.zero;
                tr.localScale = Vector3.one;
            }
        }

        public void ChangeMaterial(Material mat, Material mat2)
        {
            blockTypeModels.ForEach((m, i) => {
                m.ChangeMaterial(mat, mat2);
            });
        }

        public void OnMerge(float ctime = 0, float offset = 0, MergeGroup mergeGroup = null)
        {
            currentModel.OnMerge(ctime);
            // A new effect starts only when none is playing, a merge group is given, its main type
            // is not Diamond and fever is off. TowerResources may return no effect, in which case
            // nothing plays.
            if (playingMergeEffect == null && mergeGroup != null && 
                mergeGroup.mainType != BlockType.Diamond && !TowerFeverController.isFever)
            {
                playingMergeEffect = TowerResources.GetResource().AcquireMergeEffect(blockType);
                if (playingMergeEffect != null)
                {
                    playingMergeEffect.StartEffect(towerBlock, offset, mergeGroup);
                    // While preloading, the effect is started and then ended right away, with its
                    // local y set to 0 first, so none is left playing.
                    if (BaseSingleton<FSTowerController>.GetInstance().isPreloading())
                    {
                        Vector3 v = playingMergeEffect.gameObject.transform.localPosition;
                        v.y = 0f;
                        playingMergeEffect.gameObject.transform.localPosition = v;
                        playingMergeEffect.EndEffect();
                        playingMergeEffect = null;
                    }
                }
            }
        }

        public void OnMergeEnd(bool isRemove = true)
        {
            if (playingMergeEffect != null)
            {
                playingMergeEffect.EndEffect();
                playingMergeEffect = null;
            }
            currentModel.OnMergeEnd(isRemove);
        }

        /// <summary>
        /// TowerBlockRemoveEventReceived発生時のタワーブロックの削除演出
        /// </summary>
        /// <param name="callback"></param>
        public void OnRemove(Action callback, bool isMerged = false)
        {
            //合成による削除はこっちは実行しない
            if (!isMerged) {
                // Non-merged removal: the model vanishes at once, and the model decides when to
                // run the callback (BasicBlock runs it immediately). With no towerBlock neither
                // step happens, so the callback is not called.
                if(towerBlock != null)
                {
                    towerBlock.ModelScale = 0f;
                    currentModel.OnRemove(callback);
                }
            }
            else
            {
                // Merged removal: the shrink tween runs the callback when it ends, so the model is
                // given null and does not call it a second time.
                StartTweenModelScale(0f, AnimationTime.TowerBlockTransformTime, callback);
                currentModel.OnRemove(null);//merge終了の時呼び出す
            }
        }

        /// <summary>
        /// ブロック組み合わせ中で削除する時
        /// </summary>
        /// <param name="callback"></param>
        public void OnChangeBlockRemove(Action callback)
        {
            towerBlock.ModelScale = 0f;
            currentModel.OnChangeBlockRemove(callback);
        }

        public void OnInsertBlock(Action callback)
        {
            // Jumps to half size and holds it for about one frame, through a delay of one frame's
            // deltaTime, then eases out to full size. The caller's callback goes to the model, not
            // to the tween.
            towerBlock.ModelScale = 0.5f;
            StartTweenModelScale(1f, AnimationTime.TowerBlockTransformTime, ()=>{ }, Time.deltaTime, GameMaths.EaseOutExpo);
            currentModel.OnInsertBlock(callback);
            if (BaseSingleton<FSTowerController>.GetInstance().isPreloading())
            {
                // While preloading, the scale is set right after the tween has been started.
                towerBlock.ModelScale = 0.01f;
            }
        }

        public void OnChangeBlockInsert(Action callback)
        {
            // Grows linearly from whatever scale the block has, with no callback on the tween. The
            // model handles the caller's callback.
            StartTweenModelScale(1f, AnimationTime.TowerBlockChangeBlockTransformTime);
            if (currentModel != null) currentModel.OnChangeBlockInsert(callback);
        }

        public void OnReset()
        {
            // The playing effect is released before the shown model is reset. Models that are not
            // shown are not reset here.
            if (playingMergeEffect != null)
            {
                playingMergeEffect.ReleaseEffect();
                playingMergeEffect = null;
            }
            if (currentModel != null) currentModel.OnReset();
        }

        #region FSITouch implementation
        public bool IsDetechable()
        {
            return towerBlock.IsDetechable();
        }

        public bool IsDragable()
        {
            return towerBlock.IsDragable();
        }

        public bool IsDragging()
        {
            return towerBlock.IsDragging();
        }

        public void OnTouchDown(Vector2 worldpos)
        {
            currentModel.OnTouchDown(worldpos);
        }

        public void OnTouchMove(Vector2 worldpos, Vector2 speed)
        {
            currentModel.OnTouchMove(worldpos, speed);
        }

        public void OnTouchUp(Vector2 worldpos, Vector2 speed, bool isForce = false)
        {
            currentModel.OnTouchUp(worldpos, speed, false);
        }
        #endregion

        public void ToBlockType(BlockType type)
        {
            // The old index i and the new index j use the same mapping as currentModel.
            int i = (int)blockType;
            i = (3 < i) ? (i < 13 ? i - 3 : i) : 0;
            int j = (int)type;
            j = (3 < j) ? (j < 13 ? j - 3 : j) : 0;

            // If either type other than Count has no model at its index, the change is refused and
            // nothing is altered.
            if (blockType != BlockType.Count && blockTypeModels.Length <= i) return;
            if (blockType != BlockType.Count && blockTypeModels[i] == null) return;

            if (type != BlockType.Count && blockTypeModels.Length <= j) return;
            if (type != BlockType.Count && blockTypeModels[j] == null) return;

            // Count stands for all models. Leaving Count hides every model and clears isShowing;
            // otherwise only the old model is moved away.
            if (blockType == BlockType.Count)
            {
                blockTypeModels.ForEach((m, k) => {
                    m.gameObject.transform.localPosition = new Vector3(100000, 100000, 100000);
                    m.isShowing = false;
                });
            }
            else
            {
                // The model is hidden by moving it far away, not by deactivating its GameObject.
                blockTypeModels[i].gameObject.transform.localPosition = new Vector3(100000, 100000, 100000);
            }

            // Switching to Count places every model at the origin and marks each one as showing.
            if (type == BlockType.Count)
            {
                blockTypeModels.ForEach((m, k) => {
                    m.gameObject.transform.localPosition = Vector3.zero;
                    m.isShowing = true;
                });
            }
            else
            {
                blockTypeModels[j].gameObject.transform.localPosition = Vector3.zero;
                blockTypeModels[j].isShowing = true;
                // Plain blocks also shift their texture tile to match the new type.
                if (blockTypeModels[j] is BasicBlock)
                {
                    ((BasicBlock)blockTypeModels[j]).ChangeModelUV(type);
                }
                // Type values above 6 all use shine color entry 7, and lower values use their own
                // entry; for example, a type value of 3 uses entry 3.
                blockTypeModels[j].shineColor = PublicColor.towerBlockShineColor[((int)type > 6) ? 7 : (int)type];
            }

            blockType = type;
            // The new type is copied into the tower block's property when both exist.
            if (towerBlock != null && towerBlock.property != null)
            {
                towerBlock.property.type = type;
            }
        }

        //ObjectPool.AddObjectで初期化されるタイミング
        internal void OnReleaseToPool()
        {
        }

        void OnDestroy()
        {
            towerBlock = null;
            blockTypeModelsHolder = null;
            blockTypeModels = null;
            colliderObject = null;
            playingMergeEffect = null;
        }
    }
}

/*
 * Loads the lucky-draw assets from Resources over several frames, keeps them in one
 * LuckyDrawResourcesLoadFinishEventArgs, and builds pools of bricks and per-type effects from
 * them. The load must finish, making isLoaded true, before CreateBrickPool or CreateEffectPool is
 * called, because both read the loaded assets. The Acquire and Release methods then need their
 * pool to exist. UnloadResources drops the references and resets both flags so that a new load can
 * be requested.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using MH;

namespace LuckyDraw
{
    /// <summary>
    /// 抽卡素材包含了抽卡時需佔用記憶體空間的素材
    /// </summary>
    public class LuckyDrawResourcesPack : MonoBehaviour
    {
        /// <summary>
        /// 是否要求加載抽卡資料
        /// </summary>
        private bool _isRequestedLoad;

        /// <summary>
        /// 是否已加載抽卡資料
        /// </summary>
        private bool _isLoaded;
        /// <summary>
        /// 是否已加載抽卡資料
        /// </summary>
        public bool isLoaded { get { return _isRequestedLoad && _isLoaded && _loadedResources != null; } }

        /// <summary>
        /// Set only at the end of LoadResourcesCo, after every asset is assigned, so a non-null
        /// value means the load ran to completion; UnloadResources clears it.
        /// </summary>
        private LuckyDrawResourcesLoadFinishEventArgs _loadedResources;
        public LuckyDrawResourcesLoadFinishEventArgs loadedResources { get { return _loadedResources; } }

        /// <summary>
        /// Resources paths are relative to a Resources folder and have no extension, as
        /// Resources.Load expects.
        /// </summary>
        public string diamondCameraResourcesPath = "LuckyDraw/diamondCamera";
        public string friendPointCameraResourcesPath = "LuckyDraw/friendPointCamera";
        public string backgroundImageResourcesPath = "LuckyDraw/background";
        public string diamondTurnTableResourcesPath = "LuckyDraw/diamondTurnTable";
        public string friendPointTurnTableResourcesPath = "LuckyDraw/friendPointTurnTable";
        public string turnTableBaseLightResourcesPath = "LuckyDraw/TurnTableBaseLight";
        public string turnTableBGParticleResourcesPath = "LuckyDraw/TurnTableBGParticle";
        /// <summary>
        /// 方块预置物
        /// </summary>
        public string brickResourcesPath = "LuckyDraw/LDBrick";
        /// <summary>
        /// 方块网格技术
        /// </summary>
        public string brickMeshResourcesPath = "LuckyDraw/LDBrickMeshes";
        /// <summary>
        /// Used only for a single diamond draw; a ten-draw diamond loads the fp10 asset instead.
        /// </summary>
        public string diamindShowAllBricksResourcesPath = "LuckyDraw/diamondShowAllBricksParticle";
        public string friendPointShowAllBricksResourcesPath = "LuckyDraw/fpShowAllBricks";
        public string friendPoint10ShowAllBricksResourcesPath = "LuckyDraw/fp10ShowAllBricks";
        public string cardResourcesPath = "LuckyDraw/LuckyDrawCard";
        public string waterEffectResourcesPath = "LuckyDraw/LDWaterEffect";
        public string fireEffectResourcesPath = "LuckyDraw/LDFireEffect";
        public string windEffectResourcesPath = "LuckyDraw/LDWindEffect";
        public string thunderEffectResourcesPath = "LuckyDraw/LDThunderEffect";
        public string brozneEffectResourcesPath = "LuckyDraw/LDBrozneEffect";
        public string silverEffectResourcesPath = "LuckyDraw/LDSilverEffect";
        public string goldEffectResourcesPath = "LuckyDraw/LDGoldEffect";
        public string diamondEffectResourcesPath = "LuckyDraw/LDDiamondEffect";
        public string catEffectResourcesPath = "LuckyDraw/LDCatEffect";
        public string diamondMergedEffectResourcesPath = "LuckyDraw/LDDiamondMergedEffect";
        /// <summary>
        /// 螢幕白光特效
        /// </summary>
        public string screenWhiteEffectResourcesPath = "LuckyDraw/LDScreenWhiteEffect";
        /// <summary>
        /// 卡片光暈
        /// </summary>
        public string cardGlowResourcesPath = "LuckyDraw/LDCardGlow";
        public string brickMaterialResourcesPath = "LuckyDraw/luckydrawbrickmat";
        public string brickAlphaMaterialResourcesPath = "LuckyDraw/luckydrawbrickalphamat";
        public string brickMaterialMinusResourcesPath = "LuckyDraw/luckydrawbrickmatminus";
        /// <summary>
        /// 友情點飛行軌跡(coin trails)
        /// </summary>
        public string friendPointTrailsResourcesPath = "LuckyDraw/FP_trail";

        /// <summary>
        /// 在池子裏初始化的方塊數量
        /// </summary>
        public int numOfBrickInPool = 13;

        /// <summary>
        /// 方塊池
        /// </summary>
        private LuckyDrawBrickPool _brickPool;
        /// <summary>
        /// 池子裏已生成方塊
        /// </summary>
        private List<LDBrick> _poolActiveBrick;
        /// <summary>
        /// 池子裏已生成方塊
        /// </summary>
        public List<LDBrick> ActiveBrickInPool { get { return _poolActiveBrick; } }

        /// <summary>
        /// 特效池
        /// </summary>
        private MGameObjectPool[] _effectPool;

        /// <summary>
        /// 開始抓取資源包
        /// </summary>
        public void LoadResources(LuckyDrawType type, Action<LuckyDrawResourcesLoadFinishEventArgs> onLoadFinish = null, bool is10DiamondDraw = false)
        {

            // A second request before UnloadResources is ignored, and its callback is never
            // called.
            if (_isRequestedLoad)
            {
                return;
            }
            _isRequestedLoad = true;
            StartCoroutine(LoadResourcesCo(type, onLoadFinish, is10DiamondDraw));
        }

        /// <summary>
        /// 以Coroutine加載資源
        /// Coroutine讓加載暫停, 保證每次frame正常進行
        /// </summary>
        /// <returns></returns>
        IEnumerator LoadResourcesCo(LuckyDrawType type, Action<LuckyDrawResourcesLoadFinishEventArgs> onLoadFinish, bool is10DiamondDraw)
        {
            // Assets are collected into a local object and published only at the end, so
            // loadedResources stays null while loading is in progress.
            LuckyDrawResourcesLoadFinishEventArgs eventArgs = new LuckyDrawResourcesLoadFinishEventArgs();
            eventArgs.type = type;

            // Yielding a plain object waits one frame in Unity, which spreads the Resources.Load
            // calls over several frames.
            yield return 1;

            if (type == LuckyDrawType.Diamond)
            {
                eventArgs.cameraContainer = Resources.Load<GameObject>(diamondCameraResourcesPath);
                eventArgs.turnTable = Resources.Load<GameObject>(diamondTurnTableResourcesPath);
            }
            else
            {
                eventArgs.cameraContainer = Resources.Load<GameObject>(friendPointCameraResourcesPath);
                eventArgs.turnTable = Resources.Load<GameObject>(friendPointTurnTableResourcesPath);
            }

            yield return 1;

            eventArgs.background = Resources.Load<GameObject>(backgroundImageResourcesPath);
            if (type == LuckyDrawType.Diamond)
            {
                // A ten-draw diamond reuses the friend-point ten-draw asset, and
                // diamondShowAllBricks then stays null.
                if (is10DiamondDraw)
                {
                    eventArgs.fp10ShowAllBricks = Resources.Load<GameObject>(friendPoint10ShowAllBricksResourcesPath);
                }
                else
                {
                    eventArgs.diamondShowAllBricks = Resources.Load<GameObject>(diamindShowAllBricksResourcesPath);
                }
            }
            else
            {
                // Every non-diamond type loads both the single and the ten-draw assets.
                eventArgs.fpShowAllBricks = Resources.Load<GameObject>(friendPointShowAllBricksResourcesPath);
                eventArgs.fp10ShowAllBricks = Resources.Load<GameObject>(friendPoint10ShowAllBricksResourcesPath);
            }

            yield return 1;

            eventArgs.brick = Resources.Load<GameObject>(brickResourcesPath);
            eventArgs.brickMeshes = Resources.Load<LDBrickMeshes>(brickMeshResourcesPath);

            yield return 1;

            eventArgs.bgLight = Resources.Load<GameObject>(turnTableBaseLightResourcesPath);
            eventArgs.bgParticle = Resources.Load<GameObject>(turnTableBGParticleResourcesPath);
            eventArgs.diamondMergedEffect = Resources.Load<GameObject>(diamondMergedEffectResourcesPath);

            yield return 1;

            eventArgs.card = Resources.Load<LDCard>(cardResourcesPath);
            // Index 0 stays null and indices 1 to 9 hold effects. AcquireEffect and ReleaseEffect
            // index the pools built from this array by (int)LuckyDrawBrickType and reject 0.
            eventArgs.brickEffects = new GameObject[10];
            eventArgs.brickEffects[1] = Resources.Load<GameObject>(waterEffectResourcesPath);
            eventArgs.brickEffects[2] = Resources.Load<GameObject>(fireEffectResourcesPath);
            eventArgs.brickEffects[3] = Resources.Load<GameObject>(windEffectResourcesPath);
            eventArgs.brickEffects[4] = Resources.Load<GameObject>(thunderEffectResourcesPath);
            eventArgs.brickEffects[5] = Resources.Load<GameObject>(brozneEffectResourcesPath);
            eventArgs.brickEffects[6] = Resources.Load<GameObject>(silverEffectResourcesPath);
            eventArgs.brickEffects[7] = Resources.Load<GameObject>(goldEffectResourcesPath);
            eventArgs.brickEffects[8] = Resources.Load<GameObject>(diamondEffectResourcesPath);
            eventArgs.brickEffects[9] = Resources.Load<GameObject>(catEffectResourcesPath);

            yield return 1;

            // Trails load only for these two types, which costs one extra frame.
            if (type == LuckyDrawType.FriendPoint || type == LuckyDrawType.Item)
            {
                eventArgs.friendPointTrails = Resources.Load<LuckyDrawFriendPointTrail>(friendPointTrailsResourcesPath);
                yield return 1;
            }

            eventArgs.screenWhiteEffect = Resources.Load<GameObject>(screenWhiteEffectResourcesPath);
            eventArgs.cardGlow = Resources.Load<GameObject>(cardGlowResourcesPath);
            eventArgs.brickMaterial = Resources.Load<Material>(brickMaterialResourcesPath);
            eventArgs.brickMaterialMinus = Resources.Load<Material>(brickMaterialMinusResourcesPath);
            eventArgs.brickAlphaMaterial = Resources.Load<Material>(brickAlphaMaterialResourcesPath);

            yield return 1;

            // The flag and the result are set together before the callback runs, so isLoaded is
            // already true inside onLoadFinish.
            _isLoaded = true;
            _loadedResources = eventArgs;

            if (onLoadFinish != null)
            {
                onLoadFinish(_loadedResources);
            }
            yield break;
        }

        /// <summary>
        /// 創建方塊池, 方塊池中的方塊用以讓玩家抽取
        /// </summary>
        /// <param name="physic"></param>
        /// <param name="brickController"></param>
        public void CreateBrickPool(LuckyDrawPhysic physic, LuckyDrawBrickController brickController)
        {
            // Reads _loadedResources, so the load must have finished. The pool is given this
            // transform as its parent.
            _brickPool = new LuckyDrawBrickPool(numOfBrickInPool, _loadedResources.brick.GetComponent<LDBrick>(), _loadedResources.brickMeshes, physic, brickController, transform);
            // All numOfBrickInPool bricks are acquired once and then released, so they are
            // requested before any draw needs them; _poolActiveBrick starts empty.
            for (int i = 0; i < numOfBrickInPool; i++)
            {
                _brickPool.AcquireObject();
            }
            _brickPool.ReleaseAllObjects();
            _poolActiveBrick = new List<LDBrick>();
        }

        /// <summary>
        /// 將方塊池銷毀
        /// </summary>
        public void DestroyBrickPool()
        {
            // Must follow CreateBrickPool. Both fields are null afterwards, so the brick Acquire
            // and Release calls fail until the pool is created again.
            _brickPool.CleanUp();
            _brickPool = null;
            _poolActiveBrick.Clear();
            _poolActiveBrick = null;
        }

        /// <summary>
        /// 創建特效池, 每種方塊對應一個特效池
        /// </summary>
        public void CreateEffectPool()
        {
            int poolSize = 3;
            _effectPool = new MGameObjectPool[loadedResources.brickEffects.Length];
            // Starts at 1 to match the null slot 0 in brickEffects. A missing effect is only
            // logged, and its pool is still built with a null prefab.
            for (int i = 1; i < _effectPool.Length; i++)
            {
                if (loadedResources.brickEffects[i] == null)
                {
                    UnityEngine.Debug.Log("loadedResources.brickEffects[" + i + "] is missing");
                }
                poolSize = 3;
                // Slot 5 gets five pre-made objects instead of three.
                if (i == 5)
                {
                    poolSize = 5;
                }
                _effectPool[i] = new MGameObjectPool(poolSize, loadedResources.brickEffects[i], transform);
                for (int j = 0; j < poolSize; j++)
                {
                    // Each object is acquired and activated, then all are released, so every
                    // pooled effect has been created and shown once before use.
                    _effectPool[i].AcquireObject().SetActive(true);
                }
                _effectPool[i].ReleaseAllObjects();
            }
        }

        /// <summary>
        /// 將特效池銷毀
        /// </summary>
        public void DestoryEffectPool()
        {
            // Uses the same 1-based range as CreateEffectPool; if that was never called,
            // _effectPool is null and reading Length throws.
            for (int i = 1; i < _effectPool.Length; i++)
            {
                _effectPool[i].CleanUp();
                _effectPool[i] = null;
            }
            _effectPool = null;
        }

        /// <summary>
        /// Only detaches loaded objects from their parents and drops the references; Destroy is not
        /// called. _brickPool is set to null here without CleanUp, so DestroyBrickPool only works
        /// if it runs before this method.
        /// </summary>
        public void UnloadResources(bool isUnloadImmediately = true)
        {
            if (_loadedResources == null)
            {
                return;
            }

            if (_loadedResources.background != null)
            {
                // Setting parent to null moves the transform to the scene root.
                _loadedResources.background.transform.parent = null;
                _loadedResources.background = null;
            }

            if (_loadedResources.turnTable != null)
            {
                _loadedResources.turnTable.transform.parent = null;
                _loadedResources.turnTable = null;
            }

            if (_loadedResources.cameraContainer != null)
            {
                _loadedResources.cameraContainer.transform.parent = null;
                _loadedResources.cameraContainer = null;
            }

            if (_loadedResources.brick != null)
            {
                _loadedResources.brick.transform.parent = null;
                _loadedResources.brick = null;
            }

            if (_loadedResources.brickMeshes != null)
            {
                _loadedResources.brickMeshes = null;
            }

            if (_loadedResources.bgLight != null)
            {
                _loadedResources.bgLight.transform.parent = null;
                _loadedResources.bgLight = null;
            }

            if (_loadedResources.bgParticle != null)
            {
                _loadedResources.bgParticle.transform.parent = null;
                _loadedResources.bgParticle = null;
            }

            if (_loadedResources.diamondShowAllBricks != null)
            {
                _loadedResources.diamondShowAllBricks.transform.parent = null;
                _loadedResources.diamondShowAllBricks = null;
            }

            if (_loadedResources.fpShowAllBricks != null)
            {
                _loadedResources.fpShowAllBricks.transform.parent = null;
                _loadedResources.fpShowAllBricks = null;
            }

            if (_loadedResources.fp10ShowAllBricks != null)
            {
                _loadedResources.fp10ShowAllBricks.transform.parent = null;
                _loadedResources.fp10ShowAllBricks = null;
            }

            if (_loadedResources.brickEffects != null)
            {
                _loadedResources.brickEffects = null;
            }

            if (_loadedResources.diamondMergedEffect != null)
            {
                _loadedResources.diamondMergedEffect.transform.parent = null;
                _loadedResources.diamondMergedEffect = null;
            }

            if (_loadedResources.card != null)
            {
                _loadedResources.card.transform.parent = null;
                _loadedResources.card = null;
            }

            if (_loadedResources.screenWhiteEffect != null)
            {
                _loadedResources.screenWhiteEffect.transform.parent = null;
                _loadedResources.screenWhiteEffect = null;
            }

            if (_loadedResources.cardGlow != null)
            {
                _loadedResources.cardGlow.transform.parent = null;
                _loadedResources.cardGlow = null;
            }

            if (_loadedResources.brickMaterial != null)
            {
                _loadedResources.brickMaterial = null;
            }

            if (_loadedResources.brickAlphaMaterial != null)
            {
                _loadedResources.brickAlphaMaterial = null;
            }

            if (_loadedResources.friendPointTrails != null)
            {
                _loadedResources.friendPointTrails = null;
            }

            _brickPool = null;
            _loadedResources = null;

            // Resetting both flags lets LoadResources start a new load.
            _isLoaded = false;
            _isRequestedLoad = false;
        }

        #region method

        /// <summary>
        /// Every acquired brick is also tracked in ActiveBrickInPool until it is released.
        /// </summary>
        public LDBrick AcquireBrick()
        {
            LDBrick brick = _brickPool.AcquireObject();
            _poolActiveBrick.Add(brick);
            return brick;
        }

        public void ReleaseBrick(LDBrick brick)
        {
            // Removes the brick from the tracking list first; a brick that is not in the list is
            // still passed to the pool.
            _poolActiveBrick.Remove(brick);
            _brickPool.ReleaseObject(brick);
        }

        public void ReleaseAllBrick()
        {
            _brickPool.ReleaseAllObjects();
            _poolActiveBrick.Clear();
        }

        public GameObject AcquireEffect(LuckyDrawBrickType type)
        {
            int index = (int)type;
            // Type value 0 and values past the array have no pool, so callers get null and must
            // check for it.
            if (index <= 0 || index >= _effectPool.Length)
            {
                return null;
            }
            return _effectPool[index].AcquireObject();
        }

        public void ReleaseEffect(LuckyDrawBrickType type, GameObject effect)
        {
            int index = (int)type;
            if (index <= 0 || index >= _effectPool.Length)
            {
                // Out-of-range types are ignored without any error.
                return;
            }
            _effectPool[index].ReleaseObject(effect);
        }

        public void ReleaseAllEffect()
        {
            // Skips slot 0, which never gets a pool.
            for (int i = 1; i < _effectPool.Length; i++)
            {
                _effectPool[i].ReleaseAllObjects();
            }
        }

        #endregion
    }
}

/*
 * Keeps a tower of physics blocks in order, drawing each block from a reusable pool and later
 * handing it back. The nested pool handler fills the pool once and records every block that is out
 * of it. The outer handler keeps the blocks in bottom-to-top order in a list whose positions must
 * match each block's Index field, and it tells the merge group handler about every add, swap,
 * change and removal. Per-frame Update returns blocks flagged needDestroy to the pool, tracks
 * frames with no pending removals, drops new blocks and removes blocks that leave the screen. Init
 * must run before any block is generated, and OnDestroy ends the handler's use.
 */
using UnityEngine;
using System.Collections.Generic;
using FSTower.Blocks;

namespace FSTower
{
    public class FSTowerBlockHandler
    {
        /// <summary>
        /// Wraps the shared block pool. Every block that GetBlock hands out stays in
        /// activeTowerBlocks until ReturnBlock takes it back, so the list always names the blocks
        /// currently out of the pool.
        /// </summary>
        protected class BlockPoolHandler
        {
            private FSTowerController _tower;

            private B2Shape _blockShape;

            private List<FSTowerBlock> _activeTowerBlocks;

            /// <summary>
            /// Creates the tower resource from the controller's BlockPoolStorage the first time it
            /// is read, so the pool exists however early it is first used. Later reads reuse the
            /// same resource.
            /// </summary>
            private BlockPool _towerBlocksPool
            {
                get
                {
                    if (TowerResources.GetResource() == null)
                    {
                        TowerResources.CreateResource(_tower.BlockPoolStorage);
                    }
                    return TowerResources.GetResource().blockPool;
                }
            }

            public List<FSTowerBlock> activeTowerBlocks { get { return _activeTowerBlocks; } }

            public BlockPoolHandler(FSTowerController tower)
            {
                _tower = tower;

                _activeTowerBlocks = new List<FSTowerBlock>();
            }

            /// <summary>
            /// Builds the one collision shape that every block shares before filling the pool.
            /// InitBlocks needs _blockShape to be set first.
            /// </summary>
            public void Init()
            {
                _blockShape = new B2Shape(1, 0.871f, 0.1196f);
                _blockShape.AddShape(BoxShape.Create(1, new Vector2(1.1f, 0.38536587f)));
                InitBlocks();
            }

            /// <summary>
            /// Turns a pooled Block into the requested type and activates it. It depends on
            /// InitBlocks having linked block.towerBlock for every pooled object.
            /// </summary>
            public FSTowerBlock GetBlock(BlockType type)
            {
                Block result = _towerBlocksPool.AcquireObject();
                result.ToBlockType(type);
                FSTowerBlock towerBlock = result.towerBlock;
                _activeTowerBlocks.Add(towerBlock);
                towerBlock.isInPool = false;
                result.gameObject.SetActive(true);
                return towerBlock;
            }

            /// <summary>
            /// A null block is ignored. The base object is deactivated and released only when both
            /// it and its GameObject still exist, so a block whose GameObject was already destroyed
            /// is dropped from the active list but not released again.
            /// </summary>
            public void ReturnBlock(FSTowerBlock block)
            {
                if (block == null)
                {
                    return;
                }

                block.ResetBlock();
                block.isInPool = true;
                _activeTowerBlocks.Remove(block);
                if (block.baseBlock != null && block.baseBlock.gameObject != null)
                {
                    block.baseBlock.gameObject.SetActive(false);
                    _towerBlocksPool.ReleaseObject(block.baseBlock);
                }
            }

            /// <summary>
            /// Takes all blockPoolCapacity objects out of the pool at once. Each one gets its
            /// transform reset and an FSTowerBlock component attached and linked both ways, and
            /// then all are released together. As a result, every later AcquireObject returns a
            /// block that is already prepared.
            /// </summary>
            private void InitBlocks()
            {
                var pool = _towerBlocksPool;

                int poolCapa = TowerResources.GetResource().blockPoolCapacity;
                for (int i = 0; i < poolCapa; i++)
                {
                    Block block = pool.AcquireObject();
                    Transform trans = block.transform;
                    trans.localPosition = default(Vector3);
                    trans.localEulerAngles = default(Vector3);
                    trans.localScale = new Vector3(1f, 1f, 1f);
                    FSTowerBlock towerBlock = block.gameObject.AddComponent<FSTowerBlock>();
                    towerBlock.Init(block, _blockShape);
                    towerBlock.isInPool = true;
                    block.towerBlock = towerBlock;
                }

                pool.ReleaseAllObjects();
            }

            /// <summary>
            /// Tear-down runs in two stages. It first returns every active block, always taking
            /// index 0 because ReturnBlock shrinks the list. It then acquires each pooled object,
            /// resets its transform, unlinks and destroys its FSTowerBlock component, and releases
            /// them all.
            /// </summary>
            public void DestoryBlocks()
            {
                if (_activeTowerBlocks != null)
                {
                    while (_activeTowerBlocks.Count > 0)
                    {
                        ReturnBlock(_activeTowerBlocks[0]);
                    }
                }

                var pool = _towerBlocksPool;
                if (pool != null)
                {
                    int poolCapa = 0;
                    if (TowerResources.GetResource() != null)
                    {
                        poolCapa = TowerResources.GetResource().blockPoolCapacity;
                    }
                    // When no resource exists, poolCapa stays 0 and no component is destroyed.
                    for (int i = 0; i < poolCapa; i++)
                    {
                        Block block = pool.AcquireObject();
                        if (block == null)
                        {
                            continue;
                        }

                        Transform trans = block.transform;
                        trans.localPosition = default(Vector3);
                        trans.localEulerAngles = default(Vector3);
                        trans.localScale = new Vector3(1f, 1f, 1f);

                        var towerBlock = block.towerBlock;
                        block.towerBlock = null;
                        if (towerBlock != null)
                        {
                            GameObject.Destroy(towerBlock);
                        }
                    }
                    pool.ReleaseAllObjects();
                }
            }
        }

        private FSTowerController _tower;

        private BlockPoolHandler _pool;

        internal AntiCheatTools.ProtectedTypes.intProtected storedHealButNotShowedCount = 0;

        private GameObject activeBlockTransform;

        private float spawnBlockY;

        /// <summary>
        /// Initial velocity given to a block created by ChangeBlock: 0.8 units per second straight
        /// down.
        /// </summary>
        private Vector2 changeBlock_startSpeed = new Vector2(0f, -0.8f);

        /// <summary>
        /// Scratch list filled and emptied within a single HandleRemoveBlock call.
        /// </summary>
        private List<FSTowerBlock> _removeBlocks;

        /// <summary>
        /// Blocks in tower order. Each block's Index must equal its position here, because
        /// SwapBlock, _SwapBlock and ChangeBlock read Index as a list position.
        /// </summary>
        private List<FSTowerBlock> _orderedTowerBlocks;

        /// <summary>
        /// Blocks taken out of the ordered list but not yet returned to the pool.
        /// HandlePrepareRemoveBlock uses whether it is empty to track its event.
        /// </summary>
        private List<FSTowerBlock> _prepareRemoveBlocks;

        private List<int> _storedHealLevels;

        private float outsideLeft;

        private float outsideRight;

        /// <summary>
        /// Event ids use -1 to mean none registered.
        /// </summary>
        private int spawnEventId = -1;

        private int initDropEventId = -1;

        private int prepareRemoveEventId = -1;

        private bool isDropBlock = false;

        public List<FSTowerBlock> PoolActiveBlocks { get { return _pool.activeTowerBlocks; } }

        public List<int> storedHealLevelList { get { return _storedHealLevels; } }

        public List<FSTowerBlock> towerBlocks { get { return _orderedTowerBlocks; } } 

        /// <summary>
        /// Works out the world x of the left and right viewport edges at the block holder's depth,
        /// and does this only once. Later camera moves do not change outsideLeft or outsideRight.
        /// </summary>
        public FSTowerBlockHandler(FSTowerController t)
        {
            _tower = t;
            _pool = new BlockPoolHandler(t);
            _orderedTowerBlocks = new List<FSTowerBlock>();
            _removeBlocks = new List<FSTowerBlock>();
            _prepareRemoveBlocks = new List<FSTowerBlock>();
            _storedHealLevels = new List<int>();

            outsideLeft = t.towerCamera.ViewportToWorldPoint(new Vector3(0f, 0.5f, t.goBlockHolder.transform.position.z - t.towerCamera.transform.position.z)).x;
            outsideRight = t.towerCamera.ViewportToWorldPoint(new Vector3(1f, 0.5f, t.goBlockHolder.transform.position.z - t.towerCamera.transform.position.z)).x;
        }

        /// <summary>
        /// Must run before any drop or change, because GenBlockFromPool parents new blocks under
        /// abt and HandleDropBlock spawns them at y or higher.
        /// </summary>
        public void Init(GameObject abt, float y)
        {
            activeBlockTransform = abt;
            spawnBlockY = y;

            _pool.Init();
        }

        /// <summary>
        /// Adding the same block twice does not duplicate it or notify the merge group again. It
        /// only renumbers every block, so index always holds the block's current position.
        /// </summary>
        public void AddBlockToList(FSTowerBlock block, out int index)
        {
            if (!_orderedTowerBlocks.Contains(block))
            {
                _orderedTowerBlocks.Add(block);

                _tower.blockMergeHandler.groupHandle.OnAddBlock(block);
            }

            _orderedTowerBlocks.ForEach((b, i) => { b.Index = i; } );
            index = block.Index;
        }

        /// <summary>
        /// Sets needDestroy, so the next Update's HandleRemoveBlock returns the block to the pool.
        /// It queues the block whether or not it was in the ordered list, then renumbers the blocks
        /// left.
        /// </summary>
        public void RemoveBlockFromList(FSTowerBlock block)
        {
            block.needDestroy = true;
            _orderedTowerBlocks.Remove(block);
            if (!_prepareRemoveBlocks.Contains(block))
            {
                _prepareRemoveBlocks.Add(block);
            }
            _orderedTowerBlocks.ForEach((b, i) => { b.Index = i; } );
        }

        /// <summary>
        /// Unlike RemoveBlockFromList, this does not set needDestroy. A block not in the ordered
        /// list is neither queued nor renumbered, but the merge group is still told when a merge
        /// handler exists.
        /// </summary>
        public void ReadyToRemove(FSTowerBlock block, bool isMarge = true, bool isRemoveOnly = false)
        {
            if (_orderedTowerBlocks.Contains(block))
            {
                _orderedTowerBlocks.Remove(block);
                if (!_prepareRemoveBlocks.Contains(block))
                {
                    _prepareRemoveBlocks.Add(block);
                }
                _orderedTowerBlocks.ForEach((b, i) => { b.Index = i; } );
            }
            if (_tower.blockMergeHandler != null)
            {
                _tower.blockMergeHandler.groupHandle.OnRemoveBlock(block);
            }
        }

        /// <summary>
        /// Swaps several blocks while physics is stopped. properties must be at least as long as
        /// blocks, matched by position. A block whose type already matches is updated in place.
        /// Otherwise a pooled replacement takes its position and its old Index, and the list is
        /// renumbered after each replacement, so the Index read for the next block is already
        /// current. Physics is restarted through GameTools.DoAction with the transform animation
        /// time.
        /// </summary>
        public void ChangeBlocksNoPhysics(FSTowerBlock[] blocks, TowerBlockProperty[] properties, bool isSlow = false)
        {
            int rplsLen = blocks.Length;

            Phy.StopPhysics();

            // Every block in the tower is made static here, not only the ones being changed, so
            // nothing moves while list slots are replaced.
            _orderedTowerBlocks.ForEach((b, i) => { b.IsEnablePhysics = false; b.body.Awake = false; } );

            for (int i = 0; i < rplsLen; i++)
            {
                // Read before removal. The old block keeps this Index after leaving the list, so
                // inserting the new block here puts it exactly where the old one stood.
                var index = blocks[i].Index;
                if (blocks[i].property.type == properties[i].type)
                {
                    blocks[i].UpdateFromProperty(properties[i]);
                }
                else
                {
                    var pos = blocks[i].Position2D;
                    if (_orderedTowerBlocks.Contains(blocks[i]))
                    {
                        _orderedTowerBlocks.Remove(blocks[i]);
                        if (!_prepareRemoveBlocks.Contains(blocks[i]))
                        {
                            _prepareRemoveBlocks.Add(blocks[i]);
                        }
                    }

                    blocks[i].OnChangeBlockRemove(isSlow);
                    FSTowerBlock n = GenBlockFromPool(properties[i].type, pos);
                    n.UpdateFromProperty(properties[i]);
                    n.DisableDrag();
                    n.body.ResetPhysics(false);

                    n.body.Awake = false;
                    _orderedTowerBlocks.Insert(index, n);
                    n.OnChangeBlockCreate(false, isSlow);

                    _tower.blockMergeHandler.groupHandle.OnChangeBlock(blocks[i], n);

                    _orderedTowerBlocks.ForEach((b, ii) => { b.Index = ii; } );
                }
            }

            GameTools.DoAction(
                () => { 
                    _orderedTowerBlocks.ForEach((b, i) => { b.IsEnablePhysics = true; b.body.ResetPhysics(false); } );
                    Phy.StartPhysics();
                }, AnimationTime.TowerBlockTransformTime);

            // Heal counts are recalculated right away, while the blocks still have physics
            // disabled.
            _tower.blockDropHandler.CalculateHealCount();
        }

        /// <summary>
        /// Replaces one block with a pooled block of the property's type at the same list position
        /// and world position. The new block starts with a downward velocity.
        /// </summary>
        public void ChangeBlock(FSTowerBlock block, TowerBlockProperty property)
        {
            Phy.StopPhysics();
            FSTowerBlock newBlock;
            int foundIndex = block.Index;
            var pos = block.Position2D;
            if (_orderedTowerBlocks.Contains(block))
            {
                _orderedTowerBlocks.Remove(block);
                if (!_prepareRemoveBlocks.Contains(block))
                {
                    _prepareRemoveBlocks.Add(block);
                }
            }

            block.OnChangeBlockRemove(false);
            newBlock = GenBlockFromPool(property.type, pos);
            newBlock.UpdateFromProperty(property);
            newBlock.DisableDrag();
            newBlock.body.ResetPhysics(false);
            newBlock.body.LinearVelocity = changeBlock_startSpeed;
            newBlock.OnChangeBlockCreate(true, false);

            _orderedTowerBlocks.Insert(foundIndex, newBlock);

            _tower.blockMergeHandler.groupHandle.OnChangeBlock(block, newBlock);

            Phy.StartPhysics();

            // Renumbering must come before the Falling pass below. The removed block keeps its old
            // Index, equal to foundIndex, so the new block and every block above it are told to
            // fall. For example, replacing the block at index 4 of 8 makes indices 4 to 7 fall.
            _orderedTowerBlocks.ForEach((b, i) => { b.Index = i; b.WakeUp(); } );

            _tower.blockDropHandler.CalculateHealCount();

            _orderedTowerBlocks.ForEach((b, i) => { if (i >= block.Index) { b.Falling(false); } });
        }

        /// <summary>
        /// Batch version that leaves physics running. Blocks the merge group does not contain are
        /// skipped. The list is renumbered only once, at the end, so each insert uses the Index
        /// that was current when the loop reached that block.
        /// </summary>
        public void ChangeBlock(FSTowerBlock[] blocks, TowerBlockProperty[] properties)
        {
            {
                int rplsLen = blocks.Length;
                for (int i = 0; i < rplsLen; i++)
                {
                    FSTowerBlock newBlock;
                    int foundIndex = blocks[i].Index;
                    if (!_tower.blockMergeHandler.groupHandle.ContainsTowerBlock(blocks[i]))
                    {
                        continue;
                    }
                    if (blocks[i].property.type == properties[i].type)
                    {
                        blocks[i].UpdateFromProperty(properties[i]);
                    }
                    else
                    {
                        var pos = blocks[i].Position2D;
                        if (_orderedTowerBlocks.Contains(blocks[i]))
                        {
                            _orderedTowerBlocks.Remove(blocks[i]);
                            if (!_prepareRemoveBlocks.Contains(blocks[i]))
                            {
                                _prepareRemoveBlocks.Add(blocks[i]);
                            }
                        }

                        blocks[i].OnChangeBlockRemove(false);
                        newBlock = GenBlockFromPool(properties[i].type, pos);
                        newBlock.UpdateFromProperty(properties[i]);
                        // 防止改变的块 移动到末尾了
                        newBlock.Index = blocks[i].Index;
                        newBlock.DisableDrag();
                        newBlock.body.ResetPhysics(false);
                        _orderedTowerBlocks.Insert(foundIndex, newBlock);
                        newBlock.body.LinearVelocity = changeBlock_startSpeed;
                        newBlock.OnChangeBlockCreate(true, false);

                        _tower.blockMergeHandler.groupHandle.OnChangeBlock(blocks[i], newBlock);
                    }
                }
            }

            _tower.blockDropHandler.CalculateHealCount();

            // From the first given block's Index upward, blocks are woken and told to fall. blocks
            // must therefore be non-empty, or blocks[0] throws.
            _orderedTowerBlocks.ForEach((b, i) => { b.Index = i; b.WakeUp(); if (i >= blocks[0].Index) { b.Falling(false); } });
        }

        /// <summary>
        /// Moves blockA to blockB's slot by swapping it with its neighbour one step at a time, so
        /// the blocks between them each shift one slot back toward idxA. For example, with A at 2
        /// and B at 5, A swaps with the blocks at 3, 4 and 5, and those three end at 2, 3 and 4.
        /// Physics is disabled during the walk, and only IsEnablePhysics is restored afterwards.
        /// </summary>
        public void SwapBlock(FSTowerBlock blockA, FSTowerBlock blockB)
        {
            int idxA = blockA.Index;
            int idxB = blockB.Index;
            if (idxB == idxA)
            {
                return;
            }
            int delta = idxB > idxA ? 1 : -1;

            _orderedTowerBlocks.ForEach((b, i) => { b.IsEnablePhysics = false; b.body.Awake = false; } );

            while (idxA != idxB)
            {
                _SwapBlock(blockA, _orderedTowerBlocks[idxA + delta]);
                idxA += delta;
            }

            _orderedTowerBlocks.ForEach((b, i) => { b.Index = i; b.IsEnablePhysics = true; } );
        }

        /// <summary>
        /// Exchanges two blocks' list slots, Index values, positions and rotations. The blocks'
        /// Index fields must match their list slots when this is called.
        /// </summary>
        private void _SwapBlock(FSTowerBlock blockA, FSTowerBlock blockB)
        {
            int leftIdx = blockA.Index;
            int rightIdx = blockB.Index;

            _orderedTowerBlocks[leftIdx] = blockB;
            _orderedTowerBlocks[rightIdx] = blockA;

            blockA.Index = rightIdx;
            blockB.Index = leftIdx;

            var leftPos = blockA.Position2D;
            var leftDegree = blockA.Degree;
            var rightPos = blockB.Position2D;
            var rightDegree = blockB.Degree;
            blockA.Position2D = rightPos;
            blockA.Degree = rightDegree;
            blockB.Position2D = leftPos;
            blockB.Degree = leftDegree;

            _tower.blockMergeHandler.groupHandle.OnSwapBlock(blockA, blockB);
        }

        // Get The Very-Height One
        private FSTowerBlock GetTheHighestBlock()
        {
            if (_orderedTowerBlocks.Count < 1)
            {
                return null;
            }

            if (_orderedTowerBlocks.Count == 1)
            {
                return _orderedTowerBlocks[0];
            }

            FSTowerBlock highest = _orderedTowerBlocks[0];
            for (int i = 1, count = _orderedTowerBlocks.Count; i < count; i++)
            {
                if (highest.Position2D.y < _orderedTowerBlocks[i].Position2D.y)
                {
                    highest = _orderedTowerBlocks[i];
                }
            }

            return highest;
        }

        /// <summary>
        /// The order matters. Returning needDestroy blocks to the pool also takes them off the
        /// prepare-remove list, so HandlePrepareRemoveBlock sees the trimmed list in the same
        /// frame.
        /// </summary>
        public void Update()
        {
            BlockModel.globalStatus.Update();
            HandleRemoveBlock();
            HandlePrepareRemoveBlock();

            HandleDropBlock();
            HandleOutsideScreenBlock();
        }

        public void StartDropBlocks()
        {
            isDropBlock = true;
        }

        public void StopDropBlocks()
        {
            isDropBlock = false;
        }

        /// <summary>
        /// While removals are pending, any TowerNoBlockRemove event is dropped. On each Update with
        /// none pending, the event is created with count 1 or its count is raised by one, so count
        /// holds the number of consecutive such frames.
        /// </summary>
        private void HandlePrepareRemoveBlock()
        {
            if (_prepareRemoveBlocks.Count > 0)
            {
                if (prepareRemoveEventId != -1)
                {
                    _tower.RemoveTowerEvent(prepareRemoveEventId);
                    prepareRemoveEventId = -1;
                }
            }
            else
            {
                if (prepareRemoveEventId == -1)
                {
                    prepareRemoveEventId = _tower.AddTowerEvent(TowerEventType.TowerNoBlockRemove, 1);
                }
                else
                {
                    TowerEvent temp_event = _tower.GetTowerEvent(prepareRemoveEventId);
                    temp_event.count++;
                    _tower.UpdateTowerEvent(temp_event);
                }
            }
        }

        /// <summary>
        /// Reading this property can register an InitDrop event as a side effect. It is true only
        /// with fewer than 13 ordered blocks and either more than 2 blocks still to drop or fewer
        /// tower blocks than blockOnSceneCount. For example, 12 blocks with blockNeedToDrop of 3
        /// gives true, and 13 blocks always gives false.
        /// </summary>
        public bool ShouldSpawningBlock
        {
            get
            {
                bool result = false;
                int orderCount = _orderedTowerBlocks.Count;
                if (orderCount < 13)
                {
                    if ((int)_tower.blockDropHandler.blockNeedToDrop > 2)
                    {
                        result = true;
                    }
                    else
                    {
                        if (_tower.towerBlocks.Count < (int)_tower.blockDropHandler.blockOnSceneCount)
                        {
                            result = true;
                        }
                    }
                }

                if (result)
                {
                    AddInitDropEvent();
                }
                return result;
            }
        }

        /// <summary>
        /// A forced call always registers an event and overwrites the stored id. An unforced call
        /// registers one only when the id is -1 and the tower is empty.
        /// </summary>
        public void AddInitDropEvent(bool isForce = false)
        {
            if (isForce)
            {
                initDropEventId = _tower.AddTowerEvent(TowerEventType.InitDrop, this);
            }
            else
            {
                if (initDropEventId == -1)
                {
                    if (_orderedTowerBlocks.Count == 0)
                    {
                        initDropEventId = _tower.AddTowerEvent(TowerEventType.InitDrop, this);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the id to -999 rather than -1, so later unforced AddInitDropEvent calls do not
        /// register again. Only a forced call does.
        /// </summary>
        public void RemoveInitDropEvent()
        {
            if (initDropEventId != -1)
            {
                _tower.RemoveTowerEvent(initDropEventId);
                initDropEventId = -999;
            }
        }

        /// <summary>
        /// Does nothing until StartDropBlocks has been called. A normal drop needs
        /// ShouldSpawningBlock, and also needs canDropBlock or preload; restore bypasses both
        /// checks.
        /// </summary>
        public void HandleDropBlock(bool preload = false, bool restore = false)
        {
            if (!isDropBlock)
            {
                return;
            }
            bool should = ShouldSpawningBlock;
            if (should || restore)
            {
                if (_tower.blockDropHandler.canDropBlock || preload || restore)
                {
                    if (FSTowerController.GetInstance().readyForRealDrop)
                    {
                        Application.targetFrameRate = 60;
                        FSTowerController.GetInstance().readyForRealDrop = false;
                    }

                    // At most one block drops per call, and none once 13 are stacked. For example,
                    // with 10 blocks and blockNeedToDrop of 4, the count becomes min(4, 3) = 3 and
                    // is then capped to 1. With restore, every remaining block drops in this call.
                    int remainingCount = 13 - towerBlocks.Count;
                    int bottomWillDrop = (int)_tower.blockDropHandler.blockNeedToDrop < remainingCount ? (int)_tower.blockDropHandler.blockNeedToDrop : remainingCount;
                    bottomWillDrop = 1 < bottomWillDrop ? 1 : bottomWillDrop;
                    if (restore)
                    {
                        bottomWillDrop = (int)_tower.blockDropHandler.blockNeedToDrop;
                    }
                    for (int i = 0; i < bottomWillDrop; i++)
                    {
                        bool realDrop;
                        if (!restore)
                        {
                            // A drop is counted as real only when no InitDrop event is pending.
                            realDrop = !_tower.ContainsTowerEvent(TowerEventType.InitDrop);
                        }
                        else
                        {
                            realDrop = false;
                        }
                        TowerBlockProperty bp;
                        if (preload)
                        {
                            bp = TowerBlockProperty.CreateFromType(BlockType.Fire);
                        }
                        else
                        {
                            bp = _tower.blockDropHandler.GetNextDrop(realDrop, restore);
                        }
                        if (bp != null || preload)
                        {
                            if (preload || restore)
                            {
                                // blockNeedToDrop is decremented here only for preload and restore
                                // drops. A normal drop goes through GetNextDrop and does not
                                // decrement it in this method.
                                _tower.blockDropHandler.blockNeedToDrop--;
                            }
                            FSTowerBlock b = GenBlockFromPool(bp.type);
                            b.UpdateFromProperty(bp);
                            float x = 0;
                            float y = 0;
                            if (!restore)
                            {
                                FSTowerBlock highest = GetTheHighestBlock();
                                if (highest != null)
                                {
                                    // The spawn height is the higher of spawnBlockY and the
                                    // highest block plus 0.5780488. For example, a top block at y
                                    // 3.0 with spawnBlockY 2.0 gives 3.5780488.
                                    y = Mathf.Max(highest.Position2D.y + 0.5780488f, spawnBlockY);
                                }
                                else
                                {
                                    y = spawnBlockY;
                                }
                                // x is the mean x of the blocks LastThree returns. When it returns
                                // none, the divisor becomes 1 and x stays 0.
                                FSTowerBlock[] findBuff = FSTowerSettings.LastThree(_orderedTowerBlocks);
                                findBuff.ForEach(buffBlock => x += buffBlock.Position2D.x);
                                x /= findBuff.Length <= 0 ? 1 : findBuff.Length;
                            }
                            b.Position2D = new Vector2(x, y);
                            b.EnableDrag();
                            int index = -1;
                            AddBlockToList(b, out index);
                            b.Index = index;
                            b.Falling(false, true);
                            b.IsEnablePhysics = true;
                        }
                    }
                    // canDropBlock is cleared after each drop, so the next normal drop waits until
                    // it is set again.
                    _tower.blockDropHandler.canDropBlock = false;
                }
            }
            if (restore)
            {
                CenterBlocksImmediate();
            }
        }

        /// <summary>
        /// Blocks to return are first collected into _removeBlocks, because ReturnBlock removes
        /// each one from activeTowerBlocks. Removing them during the first loop would skip the
        /// entry after each one removed.
        /// </summary>
        private void HandleRemoveBlock()
        {
            for (int i = 0; i < _pool.activeTowerBlocks.Count; i++)
            {
                if (_pool.activeTowerBlocks[i].needDestroy)
                {
                    _removeBlocks.Add(_pool.activeTowerBlocks[i]);
                }
            }
            for (int i = 0; i < _removeBlocks.Count; i++)
            {
                if (_prepareRemoveBlocks.Contains(_removeBlocks[i]))
                {
                    _prepareRemoveBlocks.Remove(_removeBlocks[i]);
                }
                _tower.RemoveTowerEvent(_removeBlocks[i].currentEventId);
                _pool.ReturnBlock(_removeBlocks[i]);
            }
            if (_removeBlocks.Count > 0)
            {
                _removeBlocks.Clear();
            }
        }

        /// <summary>
        /// Skipped while the tower is building. A block is removed when it lies entirely past an
        /// edge by the margin r. For example, with outsideRight 3.0, a block at x 3.6 has 3.6 -
        /// 0.55 = 3.05 &gt; 3.0 and is removed. Blocks already marked isGoingToRemove are left
        /// alone.
        /// </summary>
        private void HandleOutsideScreenBlock()
        {
            if (_tower.building)
            {
                return;
            }
            FSTowerBlock block;
            Vector2 pos;
            float r = 0.55f;
            for (int i = 0; i < _orderedTowerBlocks.Count; i++)
            {
                block = _orderedTowerBlocks[i];
                pos = block.Position2D;
                if (block.isGoingToRemove)
                {
                    continue;
                }

                if (pos.x + r < outsideLeft || pos.x - r > outsideRight)
                {
                    block.OnBlockRemove(false, true, true);
                }
            }
        }

        public void StoreHealLevel(int healLevel)
        {
        }

        public void ClearAllHeal()
        {
        }

        /// <summary>
        /// Places every block at x 0 with zero rotation, stacked purely by Index, so Index must be
        /// current. Each step is 0.38536587 × 1.05 ≈ 0.4046. Index 0 lands at about 0.2023 and
        /// index 2 at about 1.0116.
        /// </summary>
        public void CenterBlocksImmediate()
        {
            _orderedTowerBlocks.ForEach((b, i) => {
                b.body.ResetPhysics(false);
                b.Degree = 0;
                b.Position2D = new Vector2(0f, (b.Index + 0.5f) * 0.38536587f * 1.05f);
            } );
        }

        private FSTowerBlock GenBlockFromPool(BlockType type)
        {
            return GenBlockFromPool(type, new Vector2(0, 0));
        }

        /// <summary>
        /// Every pooled block comes out parented under the active block transform, with gravity
        /// scale 1 and the tower's no-alpha materials. This is why Init must have set
        /// activeBlockTransform before this is called.
        /// </summary>
        private FSTowerBlock GenBlockFromPool(BlockType type, Vector2 pos, float degree = 0, float scale = 1)
        {
            FSTowerBlock newObj = _pool.GetBlock(type);

            GameTools.AddExistingObjChild(activeBlockTransform, newObj.gameObject);

            newObj.Position2D = pos;
            newObj.Degree = degree;
            newObj.ModelScale = scale;

            newObj.body.GravityScale = 1;

            newObj.baseBlock.ChangeMaterial(Tower.GetInstance().towerMatNoAlpha, Tower.GetInstance().towerMatSNoAlpha);
            return newObj;
        }

        /// <summary>
        /// Returns and destroys all pooled blocks, then clears the lists and sets them to null.
        /// After this, Update, drops and changes would find null lists, so the handler must not be
        /// used again.
        /// </summary>
        public void OnDestroy()
        {
            if (_pool != null)
            {
                _pool.DestoryBlocks();
            }
            _pool = null;

            if (_prepareRemoveBlocks != null)
            {
                _prepareRemoveBlocks.Clear();
            }
            _prepareRemoveBlocks = null;

            if (_removeBlocks != null)
            {
                _removeBlocks.Clear();
            }
            _removeBlocks = null;
            if (_orderedTowerBlocks != null)
            {
                _orderedTowerBlocks.Clear();
            }
            _orderedTowerBlocks = null;
            if (_storedHealLevels != null)
            {
                _storedHealLevels.Clear();
            }
            _storedHealLevels = null;
        }
    }
}

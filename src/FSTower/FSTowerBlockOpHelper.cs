/*
 * Runs block-level operations on the tower that FSTowerController hands it in its constructor:
 * counting blocks of a type, setting merge flags, converting blocks to other types, consuming
 * blocks, and throttling the landing sound. The ChangeBlock overloads funnel into the array-based
 * overload, which builds new properties, plays an effect per block, then hands off to the tower's
 * blockHandler. The consume methods scan _tower.towerBlocks and treat BlockType.Good and
 * BlockType.Bad as groups defined in FSTowerSettings rather than single types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FSTower.Effect;
using UnityEngine;

namespace FSTower
{
    public class FSTowerBlockOpHelper
    {
        /// <summary>
        /// Owning tower whose block lists, handlers and preload state every method here reads; set
        /// once in the constructor.
        /// </summary>
        private FSTowerController _tower;
        /// <summary>
        /// Level time of the last landing sound played; starts at 0, so landing sounds in the first
        /// 0.1 s after level load are dropped.
        /// </summary>
        private float _lastonGroundSfxTime;
        /// <summary>
        /// Alternates between 0 and 1 to choose which of the two landing clips plays next.
        /// </summary>
        private int brickOnGroundSfxSwitch;

        internal FSTowerBlockOpHelper(FSTowerController tower)
        {
            this._tower = tower;
            this._lastonGroundSfxTime = 0f;
        }

        /// <summary>
        /// 获得某种类型的方块的数量
        /// </summary>
        public int GetNumberOfBlockType(BlockType type)
        {
            List<TowerBlockProperty> blocks;

            // 如果当前在塔里没有方块，就取方块库存里的方块
            int count1 = _tower.blockDropHandler.insertDropList.Count;
            // The stock list is used only when the tower is empty and the insert drop list holds
            // exactly blockOnSceneCount entries; otherwise the count comes from the blocks on the
            // tower.
            if (_tower.blockHandler.towerBlocks.Count == 0 && count1 == (int)_tower.blockDropHandler.blockOnSceneCount)
            {
                blocks = new List<TowerBlockProperty>();
                for(int i=0; i<(int)_tower.blockDropHandler.blockOnSceneCount; ++i)
                {
                    if (i >= _tower.blockDropHandler.insertDropList.Count)
                    { 
                        i = _tower.blockDropHandler.insertDropList.Count;
                    }
                    else
                    {
                        blocks.Add(_tower.blockDropHandler.insertDropList[i]);
                    }
                }
            }
            else
            {
                blocks = _tower.towerBlocks.Select((tb, i) => tb.property).ToList();
            }

            int count = 0;
            // Adds one for each block that FSTowerSettings.IsBlockType accepts for the requested
            // type, so the result is 0 for an empty list.
            blocks.ForEach((b,i) =>
            {
                count = FSTowerSettings.IsBlockType(b, type) ? ++count : count;
            }); 
            return count;
        }

        /// <summary>
        /// 使某方块可合并
        /// </summary>
        public void MakeBrickMergable(FSTowerBlock block, MergableType type)
        {
            block.mergableType = type;
        }

        /// <summary>
        /// 使某一列表的方块可合并
        /// </summary>
        public void MakeBrickMergable(List<FSTowerBlock> blocks, MergableType type)
        {
            blocks.ForEach((b,i) =>
            {
                MakeBrickMergable(b, type);
            });
        }

        /// <summary>
        /// 重置塔上所有的方块允许合并
        /// </summary>
        public void ResetBrickMergable()
        {
            // Marks every block on the tower as MergableType.Mergable, undoing any earlier
            // per-block restriction.
            MakeBrickMergable(_tower.towerBlocks, MergableType.Mergable);
        }

        /// <summary>
        /// 改变某种类型的方块类型
        /// </summary>
        public void ChangeBlock(BlockType fromType, BlockType toType, bool usePhysic=false)
        {
            ChangeBlock(new BlockType[]{fromType}, toType, usePhysic);
        }

        /// <summary>
        /// 改变某些类型的方块类型
        /// </summary>
        public void ChangeBlock(BlockType[] fromTypes, BlockType toType, bool usePhysic=false)
        {
            var fromBlocks = new List<FSTowerBlock>();
            // Each tower block is compared with every requested type and added to the list on each
            // match.
            _tower.towerBlocks.ForEach((block, i) =>
            {
                fromTypes.ForEach((fromType, j) =>
                {
                    if (block.property.type == fromType) 
                    {
                        fromBlocks.Add(block);
                    }
                });
            });
            ChangeBlock(fromBlocks.ToArray(), toType, usePhysic);
        }

        /// <summary>
        /// 改变塔上的某方块为指定类型
        /// </summary>
        public void ChangeBlock(FSTowerBlock[] fromBlocks, BlockType toType, bool usePhysic=false)
        {
            // Every block gets the same target type; isMarked and healLevel are passed as null so
            // those fields keep the defaults from TowerBlockProperty.CreateFromType.
            BlockType[] toTypes = new BlockType[fromBlocks.Length];
            for (int i = 0; i < fromBlocks.Length; i++)
            {
                toTypes[i] = toType;
            }
            ChangeBlock(fromBlocks, toTypes, null, null, usePhysic);
        }

        /// <summary>
        /// 改变塔上的某方块为指定类型及属性
        /// 此属性只包括type, isMarked, healLevel
        /// </summary>
        public void ChangeBlock(FSTowerBlock[] fromBlocks, TowerBlockProperty toType, bool usePhysic=false)
        {
            // Spreads the single template property into parallel arrays so the indexed overload
            // applies the same type, isMarked and healLevel to every block; other fields of the
            // template are not copied.
            var toTypes = new BlockType[fromBlocks.Length];
            for (int i = 0; i < fromBlocks.Length; i++)
            {
                toTypes[i] = toType.type;
            }

            var isMarked = new bool[fromBlocks.Length];
            for (int i=0; i<fromBlocks.Length; i++)
            {
                isMarked[i] = toType.isMarked;
            }

            var healLevel = new int[fromBlocks.Length];
            for (int i = 0; i < fromBlocks.Length; i++)
            {
                healLevel[i] = toType.healLevel;
            }
            ChangeBlock(fromBlocks, toTypes, isMarked, healLevel, usePhysic);
        }

        /// <summary>
        /// 改变塔上的某方块为指定类型及属性
        /// </summary>
        /// <param name="isMarked">如果为null, 则不赋值，否则按index赋值</param>
        /// <param name="healLevel">如果为null, 则不赋值,否则按index赋值</param>
        /// <param name="usePhysic">是否使用复杂的物理效果来改变方块</param>
        public void ChangeBlock(FSTowerBlock[] fromBlocks, BlockType[] toTypes, bool[] isMarked=null, int[] healLevel=null, bool usePhysic=false)
        {
            // fromBlocks[i] is paired with toTypes[i], so fromBlocks must be at least as long as
            // toTypes, and any non-null isMarked or healLevel array must be too.
            var toPorperties = new TowerBlockProperty[toTypes.Length];
            for(int i=0; i < toPorperties.Length; i++)
            {
                toPorperties[i] = TowerBlockProperty.CreateFromType(toTypes[i]);
                if (isMarked != null)
                {
                    toPorperties[i].isMarked = isMarked[i];
                }

                if (healLevel != null)
                {
                    toPorperties[i].healLevel = healLevel[i];
                }

                // A ChangeToCopperEffect obtained from the Bronze merge effect is played at each
                // block's current position before the change is applied.
                var effect = TowerResources.GetResource().AcquireMergeEffect(BlockType.Bronze).gameObject.GetComponent<ChangeToCopperEffect>();
                effect.Play(fromBlocks[i].transform.position);
            }

            // usePhysic picks between blockHandler.ChangeBlock and ChangeBlocksNoPhysics; both
            // receive the same blocks and new properties.
            if (usePhysic)
            {
                _tower.blockHandler.ChangeBlock(fromBlocks, toPorperties);
            }
            else
            {
                _tower.blockHandler.ChangeBlocksNoPhysics(fromBlocks, toPorperties, false);
            }
        }

        /// <summary>
        /// 消耗掉一定数量的方块，如果方块数量不够指定数量，则什么都不做
        /// </summary>
        public bool ConsumeBlock(BlockType type, int num, bool isExp=false)
        {
            var blockType = type;
            FSTowerBlock block;

            var candidates = new List<FSTowerBlock>();

            // Scans from index 0 upward and stops as soon as num matches are found, so the first
            // num matching blocks in list order are chosen.
            for (int i=0; i < _tower.towerBlocks.Count; i++)
            {
                block = _tower.towerBlocks[i];

                if (blockType == BlockType.Good)
                {
                    if (FSTowerSettings.GOOD_BLOCK_DEFINE.Contains(block.property.type))
                    {
                        candidates.Add(block);

                        if (candidates.Count == num)
                        {
                            break;
                        }
                    }
                }
                else if (blockType == BlockType.Bad)
                {
                    if (FSTowerSettings.BAD_BLOCK_DEFINE.Contains(block.property.type))
                    {
                        candidates.Add(block);

                        if (candidates.Count == num)
                        {
                            break;
                        }
                    }
                }
                else if (block.property.type == blockType)
                {
                    candidates.Add(block);

                    if (candidates.Count == num)
                    {
                        break;
                    }
                }   
            }
            
            // All or nothing: with num 3 and only 2 matches on the tower, nothing is removed and
            // false is returned. With num 0, any match pushes the count past 0, so true comes back
            // only when no block matches, and nothing is removed.
            if (candidates.Count == num)
            {
                // Collection finishes before any OnBlockRemove call, so the scan indexes the list
                // before any removal runs; each removed block also shows the consume effect at its
                // position.
                candidates.ForEach((b, i) =>
                {
                    b.OnBlockRemove(false, false, true);
                    SkillEffectController.GetInstance().ShowConsumeBlock(b.transform.position, isExp);
                });
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 消耗掉塔上指定类型的所有方块
        /// </summary>
        public void ConsumeAllBlocks(BlockType type, bool isExp=false)
        {
            var blockType = type;
            FSTowerBlock block;

            var candidates = new List<FSTowerBlock>();

            // Same matching rules as ConsumeBlock but with no count limit; an empty match leaves
            // the tower untouched.
            for (int i = 0; i < _tower.towerBlocks.Count; i++)
            {
                block = _tower.towerBlocks[i];

                if (blockType == BlockType.Good)
                {
                    if (FSTowerSettings.GOOD_BLOCK_DEFINE.Contains(block.property.type))
                    {
                        candidates.Add(block);
                    }
                }
                else if (blockType == BlockType.Bad)
                {
                    if (FSTowerSettings.BAD_BLOCK_DEFINE.Contains(block.property.type))
                    {
                        candidates.Add(block);
                    }
                }
                else if (block.property.type == blockType)
                {
                    candidates.Add(block);
                }
            }

            candidates.ForEach((b, i) =>
            {
                b.OnBlockRemove(false, false, true);
                SkillEffectController.GetInstance().ShowConsumeBlock(b.transform.position, isExp);
            });
        }

        /// <summary>
        /// 播放方块落地声音
        /// </summary>
        public void PlayBrickOnGroundSFX()
        {
            // Calls closer than 0.1 s apart are dropped, so blocks landing together produce one
            // sound.
            if (Time.timeSinceLevelLoad - _lastonGroundSfxTime < 0.1f)
            {
                return;
            }

            // The timestamp is updated only after the preload check, so calls made while
            // preloading neither play nor delay the next sound.
            if (_tower.isPreloading())
            {
                return;
            }

            this._lastonGroundSfxTime = Time.timeSinceLevelLoad;

            if (brickOnGroundSfxSwitch == 0) 
            {
                AudioManager.GetInstance().PlaySfx(SFXBattle.BrickOnGround1);
            }
            else
            {
                AudioManager.GetInstance().PlaySfx(SFXBattle.BrickOnGround2);
            }

            // Calls at 0.20 s, 0.25 s and 0.32 s play BrickOnGround1, drop the second, then play
            // BrickOnGround2.
            brickOnGroundSfxSwitch = (brickOnGroundSfxSwitch + 1) % 2;
        }
    }
}

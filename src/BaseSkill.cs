/*
 * Base class for battle skills: virtual hooks, one per battle phase, that BaseSkillManager calls,
 * plus protected helpers that read and change the block tower through the FSTowerController
 * singleton. The hooks are empty by default, and the four that return WaitForSeconds give back the
 * shared CoroutineReturnHelper.shortWait0002. The helpers count blocks in towerBlocks and consume
 * or convert them through blockOpHelper. They also adjust generation chances or queue inserted
 * blocks through blockDropHandler, and they draw random choices from the Rand.SKILL stream.
 */
using FSTower;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BaseSkill
{
    /// <summary>
    /// Default lifetime. The manager's RemoveSkills decrements turns once per round end and drops a
    /// skill only once it falls below zero, so a skill left at 999999 needs 1,000,000 round ends to
    /// expire.
    /// </summary>
    public const int MAX_TURNS = 999999;

    public int id;

    /// <summary>
    /// Round ends remaining before removal: 0 means the skill is removed at the next round end, and
    /// 1 means after two.
    /// </summary>
    public int turns = MAX_TURNS;

    public virtual void OnEnter()
    {
    }

    public virtual void OnExit()
    {
    }

    public virtual void OnUpdate()
    {
    }

    public virtual void OnNextWave()
    {
    }

    public virtual void OnStartRound()
    {
    }

    /// <summary>
    /// A coroutine caller can yield what these hooks return; the default is the shared short wait.
    /// </summary>
    public virtual WaitForSeconds OnEnemyFirstStrike()
    {
        return CoroutineReturnHelper.shortWait0002;
    }

    public virtual WaitForSeconds OnEnemySkillStart()
    {
        return CoroutineReturnHelper.shortWait0002;
    }

    public virtual void OnEnemySkillEnd()
    {
    }

    public virtual WaitForSeconds OnEnemySkillTower()
    {
        return CoroutineReturnHelper.shortWait0002;
    }

    public virtual void OnWaitDrag()
    {
    }

    public virtual void OnEndRound()
    {
    }

    public virtual void OnStartDrag()
    {
    }

    public virtual void OnEndDrag()
    {
    }

    public virtual void OnStartFever()
    {
    }

    public virtual void OnEndFever()
    {
    }

    public virtual void OnStartTowerStable()
    {
    }

    public virtual void OnEndTowerStable()
    {
    }

    public virtual void OnStartFeverSkill()
    {
    }

    public virtual void OnEndFeverSkill()
    {
    }

    public virtual void OnStartPlayerAttack()
    {
    }

    public virtual void OnEndPlayerAttack()
    {
    }

    public virtual void OnStartFollowUpAttack()
    {
    }

    public virtual void OnEndFollowUpAttack()
    {
    }

    public virtual WaitForSeconds OnStartCounterAttack()
    {
        return CoroutineReturnHelper.shortWait0002;
    }

    public virtual void OnEndCounterAttack()
    {
    }

    public virtual void OnStartEnemyAttack()
    {
    }

    public virtual void OnEndEnemyAttack()
    {
    }

    public virtual void OnAttackBonus()
    {
    }

    /// <summary>
    /// Counts tower blocks of exactly this type and reports whether there are at least count of
    /// them, so a count of 0 or below is always true. Example: for tower A,B,A and count 2 of A,
    /// num is 2, giving true.
    /// </summary>
    protected bool _ContainsBlocks(BlockType type, int count)
    {
        int num = 0;
        for (int i = 0; i < BaseSingleton<FSTowerController>.GetInstance().towerBlocks.Count; i++)
        {
            if (BaseSingleton<FSTowerController>.GetInstance().towerBlocks[i].property.type == type)
            {
                num++;
            }
        }
        return count <= num;
    }

    /// <summary>
    /// Same test over several types: a block counts once if its type appears anywhere in the list,
    /// so a repeated list entry does not double-count.
    /// </summary>
    protected bool _ContainsBlocks(List<BlockType> type, int count)
    {
        int num = 0;
        for (int i = 0; i < BaseSingleton<FSTowerController>.GetInstance().towerBlocks.Count; i++)
        {
            if (type.Contains(BaseSingleton<FSTowerController>.GetInstance().towerBlocks[i].property.type))
            {
                num++;
            }
        }
        return count <= num;
    }

    protected void _ConsumeBlocks(BlockType type, int count, bool isExp = false)
    {
        BaseSingleton<FSTowerController>.GetInstance().blockOpHelper.ConsumeBlock(type, count, isExp);
    }

    /// <summary>
    /// Removes up to count blocks one at a time, each of a randomly picked listed type that is
    /// still present. When none of the listed types remain, an iteration removes nothing, so fewer
    /// than count blocks may go.
    /// </summary>
    protected void _ConsumeBlocks(List<BlockType> type, int count, bool isExp = false)
    {
        for (int i = 0; i < count; i++)
        {
            if (!_ContainsBlocks(type, 1))
            {
                continue;
            }
            BlockType blockType;
            // Redraws until the picked type has a block; the loop ends because the check above
            // found at least one listed type present.
            do
            {
                blockType = type[Rand.Range(0, type.Count, Rand.SKILL)];
            }
            while (!_ContainsBlocks(blockType, 1));
            BaseSingleton<FSTowerController>.GetInstance().blockOpHelper.ConsumeBlock(blockType, 1, isExp);
        }
    }

    protected void _ConsumeAllBlocks(BlockType type, bool isExp = false)
    {
        BaseSingleton<FSTowerController>.GetInstance().blockOpHelper.ConsumeAllBlocks(type, isExp);
    }

    /// <summary>
    /// Clears each listed type in turn through ConsumeAllBlocks.
    /// </summary>
    protected void _ConsumeAllBlocks(List<BlockType> type, bool isExp = false)
    {
        for (int i = 0; i < type.Count; i++)
        {
            BaseSingleton<FSTowerController>.GetInstance().blockOpHelper.ConsumeAllBlocks(type[i], isExp);
        }
    }

    /// <summary>
    /// Converts blocks of the given types to toType and then plays the conversion sound, as the
    /// block-instance overload below also does.
    /// </summary>
    protected void _ConvertBlocks(List<BlockType> fromType, BlockType toType)
    {
        BaseSingleton<FSTowerController>.GetInstance().blockOpHelper.ChangeBlock(fromType.ToArray(), toType);
        BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.ConvertBlockSkill);
    }

    protected void _ConvertBlocks(List<FSTowerBlock> fromType, BlockType toType)
    {
        BaseSingleton<FSTowerController>.GetInstance().blockOpHelper.ChangeBlock(fromType.ToArray(), toType);
        BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.ConvertBlockSkill);
    }

    /// <summary>
    /// Rerolls every non-upgraded block to a random type from toType, with a separate draw per
    /// block, so converted blocks can differ from each other; upgraded blocks keep their type.
    /// </summary>
    protected void _ConvertBlocks(List<BlockType> toType)
    {
        List<FSTowerBlock> list = new List<FSTowerBlock>();
        for (int i = 0; i < BaseSingleton<FSTowerController>.GetInstance().towerBlocks.Count; i++)
        {
            if (!FSTowerSettings.IsUpgradedBlock(BaseSingleton<FSTowerController>.GetInstance().towerBlocks[i]))
            {
                list.Add(BaseSingleton<FSTowerController>.GetInstance().towerBlocks[i]);
            }
        }
        List<BlockType> list2 = new List<BlockType>();
        for (int j = 0; j < list.Count; j++)
        {
            list2.Add(toType[Rand.Range(0, toType.Count, Rand.SKILL)]);
        }
        // Both arrays are built in the same order and with the same length, so block i becomes
        // type i.
        BaseSingleton<FSTowerController>.GetInstance().blockOpHelper.ChangeBlock(list.ToArray(), list2.ToArray());
        BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.ConvertBlockSkill);
    }

    protected void _IncBlocksAppearChance(BlockType type, float incChance)
    {
        BaseSingleton<FSTowerController>.GetInstance().blockDropHandler.IncGenBlockChance(type, incChance);
    }

    protected void _DecBlocksAppearChance(BlockType type, float incChance)
    {
        BaseSingleton<FSTowerController>.GetInstance().blockDropHandler.DecGenBlockChance(type, incChance);
    }

    protected void _SetBlocksAppearChance(BlockType type, float setChance)
    {
        BaseSingleton<FSTowerController>.GetInstance().blockDropHandler.SetGenBlockChance(type, setChance);
    }

    /// <summary>
    /// Sums the per-type counts; unlike _ContainsBlocks, a type listed twice is counted twice.
    /// Example: list A,A with three A blocks in the tower gives 6.
    /// </summary>
    protected int _GetNumberOfBlockType(List<BlockType> blockType)
    {
        int num = 0;
        for (int i = 0; i < blockType.Count; i++)
        {
            num += BaseSingleton<FSTowerController>.GetInstance().blockOpHelper.GetNumberOfBlockType(blockType[i]);
        }
        return num;
    }

    protected int _GetNumberOfBlockType(BlockType blockType)
    {
        int numberOfBlockType = BaseSingleton<FSTowerController>.GetInstance().blockOpHelper.GetNumberOfBlockType(blockType);
        return numberOfBlockType;
    }

    /// <summary>
    /// Queues a block of this type through the drop handler, passing the heal-drop flag along.
    /// </summary>
    protected void _InsertBrick(BlockType type, bool isDropHeal = false)
    {
        BaseSingleton<FSTowerController>.GetInstance().blockDropHandler.AddInsertDrop(type, 0, isDropHeal);
    }
}

/*
 * During the enemy skill-tower step, shows the subtitle and, halfway through it, lowers every
 * upgraded tower block by _downgrade steps of BlockType. A target that falls below Sword gets a
 * random type instead. All changes go to ChangeBlock in one call.
 */
using System.Collections.Generic;
using System.Linq;
using FSTower;
using UnityEngine;

public class ES_DowngradeBrick : BaseEnemySkill
{
    private int _downgrade;

    public ES_DowngradeBrick(int downgrade, bool isFirstStrike = false)
    {
        _downgrade = downgrade;
        if (!isFirstStrike)
        {
            turns = MAX_TURNS;
        }
        else
        {
            turns = 0;
        }
    }

    public override WaitForSeconds OnEnemySkillTower()
    {
        BlockType targetBrick;
        bool isStepped = false;
        if (turns >= 0 && turns < MAX_TURNS)
        {
            if (owner.IsPerformActionEnemySkill)
            {
                BaseSingleton<Battle2DGui>.GetInstance().ShowEnemySkillSubtitle(owner);
                GameTools.DoAction(() =>
                {
                    #region 将一定数量的提升颜色变为低一级提升颜色
                    if (BaseSingleton<FSTowerController>.GetInstance().towerBlocks.Count > 0)
                    {
                        List<FSTowerBlock> madaAry =
                            BaseSingleton<FSTowerController>.GetInstance()
                                .towerBlocks.Where(b => FSTowerSettings.IsUpgradedBlock(b.property)).ToList();
                        // targetAry is built in the same order as madaAry, so each block pairs
                        // with its target by index.
                        List<BlockType> targetAry = new List<BlockType>();
                        for (int i = 0; i < madaAry.Count; i++)
                        {
                            // Enum arithmetic subtracts _downgrade from the block's type value, so
                            // a downgrade of 1 moves each block to the type one below it.
                            targetBrick = madaAry[i].property.type - _downgrade;
                            if (targetBrick < BlockType.Sword)
                            {
                                // A random BlockType from Rand.Range(0, 4) replaces an
                                // out-of-range result, drawn separately for each such block.
                                targetBrick = (BlockType) Rand.Range(0, 4, Rand.SKILL);
                            }
                            targetAry.Add(targetBrick);
                        }

                        if (targetAry.Count > 0)
                        {
                            BaseSingleton<FSTowerController>.GetInstance()
                                .blockOpHelper.ChangeBlock(madaAry.ToArray(), targetAry.ToArray());
                        }
                    }
                    #endregion
                }, AnimationTime.EnemySkillSubtitleDuration / 2f);
                // Set as soon as the change is scheduled, even if no upgraded block exists when it
                // runs.
                isStepped = true;
            }

            if (isStepped)
            {
                return CoroutineReturnHelper.shortWaitESSD;
            }
            return CoroutineReturnHelper.shortWait0001;
        }

        return CoroutineReturnHelper.shortWait0001;
    }
}

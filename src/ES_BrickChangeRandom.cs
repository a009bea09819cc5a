/*
 * On an enemy skill-tower step, turns one randomly chosen Normal-status tower block that is not
 * already of the configured type into that type. The turns window, from 0 up to but not including
 * MAX_TURNS, gates the effect, and the constructor decides whether the skill starts inside it.
 */
using System.Collections.Generic;
using System.Linq;
using FSTower;
using UnityEngine;

public class ES_BrickChangeRandom : BaseEnemySkill
{
    private BlockType _toType;

    public ES_BrickChangeRandom(BlockType type, bool isFirstStrike = false)
    {
        _toType = type;

        // A first-strike skill starts at 0, inside the window checked in OnEnemySkillTower, while
        // MAX_TURNS keeps the check false until turns changes.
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
        if (turns >= 0 && turns < MAX_TURNS)
        {
            if (owner.IsPerformActionEnemySkill)
            {
                #region 将随机一般消颜色变为特定颜色
                if (BaseSingleton<FSTowerController>.GetInstance().towerBlocks.Count > 0)
                {
                    // Blocks already of _toType are left out, so a chosen block always changes; if
                    // none qualify, nothing happens.
                    List<FSTowerBlock> madaAry = BaseSingleton<FSTowerController>.GetInstance().towerBlocks
                        .Where(b => b.property.status == BlockStatus.Normal && b.property.type != _toType).ToList();
                    if (madaAry.Count > 0)
                    {
                        int idx = Rand.Range(0, madaAry.Count - 1, 1);
                        BaseSingleton<FSTowerController>.GetInstance().blockOpHelper.ChangeBlock(new[] { madaAry[idx] }, _toType, false);
                    }
                }

                #endregion
            }
        }

        // The same short wait is returned whether or not a block changed.
        return CoroutineReturnHelper.shortWait0100;
    }

}

/*
 * During the enemy skill-tower step, consumes tower blocks of the listed types. The amount is
 * bounded by how many blocks of the counted types are on the tower and by a maximum. The subtitle
 * is shown first, and the consumption runs halfway through its duration.
 */
using System.Collections.Generic;
using System.Linq;
using FSTower;
using UnityEngine;

public class ES_ConsumeBrickByBrickAmount : BaseEnemySkill
{
    private List<BlockType> _blockType;
    private List<BlockType> _countType;
    private int _maxAmount;

    public ES_ConsumeBrickByBrickAmount(List<BlockType> blockType, List<BlockType> countType, int maxAmount, bool isFirstStrike = false)
    {
        _blockType = blockType;
        _countType = countType;
        _maxAmount = maxAmount;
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
        int willChange;
        bool isStepped = false;
        if (turns >= 0 && turns < MAX_TURNS)
        {
            if (owner.IsPerformActionEnemySkill)
            {
                #region 消除任意颜色的方块
                List<FSTowerBlock> madaAry = BaseSingleton<FSTowerController>.GetInstance().towerBlocks
                    .Where(b => FSTowerSettings.IsBlockType(b.baseBlock.blockType, _countType)).ToList();
                if (madaAry.Count > 0)
                {
                    BaseSingleton<Battle2DGui>.GetInstance().ShowEnemySkillSubtitle(owner, 0f);

                    // Example: 7 counted blocks with _maxAmount 5 give 5, and 3 counted blocks
                    // give 3. The count uses _countType, while the consumption uses _blockType.
                    willChange = Mathf.Min(madaAry.Count, _maxAmount);
                    GameTools.DoAction(() =>
                    {
                        _ConsumeBlocks(_blockType, willChange, false);
                    }, AnimationTime.EnemySkillSubtitleDuration / 2f);

                    isStepped = true;
                }

                #endregion
            }

            // The subtitle-length wait is returned only when consumption was scheduled; otherwise
            // the short wait is returned.
            if (isStepped)
            {
                return CoroutineReturnHelper.shortWaitESSD;
            }

            return CoroutineReturnHelper.shortWait0001;
        }


        return CoroutineReturnHelper.shortWait0001;
    }
}

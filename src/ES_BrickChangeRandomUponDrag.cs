/*
 * Pairs two hooks. When the player starts dragging, one random convertible tower block not of the
 * target type is changed into it. When the enemy attacks, the number of blocks of that type then
 * on the tower shapes the attack. Depending on the reaction type, that number sets a fixed damage,
 * a damage scaled by team max HP, or a hit count; None leaves the default single hit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FSTower;
using UnityEngine;

public class ES_BrickChangeRandomUponDrag : BaseEnemySkill
{
    private BlockType _toType;
    private EnemySkillReactionType _reactionType;
    private float _reactionMagnitude;

    public ES_BrickChangeRandomUponDrag(BlockType type, EnemySkillReactionType reactionType = EnemySkillReactionType.None, float reactionMagnitude = 0f)
    {
        _toType = type;
        _reactionType = reactionType;
        _reactionMagnitude = reactionMagnitude;
    }

    public override void OnStartDrag()
    {
        if (BaseSingleton<FSTowerController>.GetInstance().towerBlocks.Count > 0)
        {
            List<FSTowerBlock> madaAry =
                BaseSingleton<FSTowerController>.GetInstance()
                .towerBlocks.Where(b => !FSTowerSettings.IsBlockType(b, _toType) 
                    && b.isConvertable).ToList();

            if (madaAry.Count > 0)
            {
                int idx = Rand.Range(0, madaAry.Count - 1, Rand.SKILL);
                BaseSingleton<FSTowerController>.GetInstance()
                    .blockOpHelper.ChangeBlock(new[] {madaAry[idx]}, _toType, true);
            }
        }
    }

    public override void OnStartEnemyAttack()
    {
        int numChanged = 0;
        if (owner.IsPerformActionEnemyAttack)
        {
            // Defaults are reset on each attack so an earlier reaction cannot carry over; with no
            // blocks counted, FixedDamage and HpRatio keep these values.
            owner.MultiHit = 1;
            owner.FixedDamage = 0;
            // Counts every block of _toType on the tower, not only those this skill changed.
            numChanged = BaseSingleton<FSTowerController>.GetInstance().blockOpHelper.GetNumberOfBlockType(_toType);
            switch (_reactionType)
            {
                case EnemySkillReactionType.FixedDamage:
                    if (numChanged > 0)
                    {
                        owner.FixedDamage = (int)_reactionMagnitude;
                    }

                    break;
                case EnemySkillReactionType.HpRatio:
                    if (numChanged > 0)
                    {
                        // Example: max HP 5000, 3 blocks and magnitude 0.05 give 750; the Min caps
                        // the result at the team's max HP.
                        owner.FixedDamage = Mathf.Min(BaseSingleton<TeamController>.GetInstance().TeamMaxHp, GameMaths.RoundUp(BaseSingleton<TeamController>.GetInstance().TeamMaxHp * numChanged * _reactionMagnitude));
                    }

                    break;
                case EnemySkillReactionType.MultiHit:
                    // The magnitude is truncated to int: 3 blocks with magnitude 2 give 7 hits,
                    // and 0 blocks give 1.
                    owner.MultiHit = numChanged * ((int)_reactionMagnitude) + 1;
                    break;
            }
        }
    }
}

/*
 * Reduces ordinary damage to the owner by _magnitude for each tower block of the listed types.
 * Counts are summed per list entry, so a duplicated type counts twice. Fixed and Gravity attacks
 * are unaffected.
 */
using System.Collections.Generic;
using FSTower;

public class ES_DefenseUpByBrickAmount : BaseEnemySkill
{
    private List<BlockType> _blockType;
    private float _magnitude;

    public ES_DefenseUpByBrickAmount(List<BlockType> blockType, float magnitude)
    {
        _blockType = blockType;
        _magnitude = magnitude;
    }

    public override int OnEnemyDefense(int teammateIdx, AttributeType attackAttribute, AttackAmount attackAmount, int damage, 
        SpecialAttackType specialAttackType, AttackType attackType)
    {
        if (attackType == AttackType.Fixed || attackType == AttackType.Gravity)
        {
            return damage;
        }

        int totalBlock = 0;
        for (int i = 0; i < _blockType.Count; i++)
        {
            totalBlock += BaseSingleton<FSTowerController>.GetInstance().blockOpHelper.GetNumberOfBlockType(_blockType[i]);
        }

        // The reduction caps at 100%: with magnitude 0.1, 4 blocks turn 1000 into 600, and 10 or
        // more blocks turn it into 0.
        return GameMaths.RoundUp(damage * (1 - UnityEngine.Mathf.Min(1, totalBlock * _magnitude)));
    }
}

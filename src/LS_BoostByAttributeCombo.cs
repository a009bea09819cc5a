/*
 * Raises attack for teammates of one attribute as qualifying assignments add up within one drag.
 * OnStartDrag resets their factor to 1 and the count to 0. Each assignment of at least three main
 * blocks that matches the attribute adds one to the count. Once the count reaches combo, the
 * factor becomes attackFactor plus step for each extra count, up to attackFactorMax.
 */
using UnityEngine;
using ProtectedTypes = AntiCheatTools.ProtectedTypes;

public class LS_BoostByAttributeCombo : BaseLeaderSkill
{
    private AttributeType _attribute;

    /// <summary>
    /// Number of qualifying assignments since the last drag start.
    /// </summary>
    private ProtectedTypes.intProtected _currentCombo;

    private ProtectedTypes.intProtected _combo;
    private ProtectedTypes.floatProtected _attackFactor;
    private ProtectedTypes.floatProtected _attackFactorMax;
    private ProtectedTypes.floatProtected _attackFactorStep;

    public LS_BoostByAttributeCombo(AttributeType attribute, int combo, float attackFactor, float attackFactorMax, float attackFactorStep)
    {

        _attribute = attribute;
        _combo = new ProtectedTypes.intProtected(combo);
        _attackFactor = new ProtectedTypes.floatProtected(attackFactor);
        _attackFactorMax = new ProtectedTypes.floatProtected(attackFactorMax);
        _attackFactorStep = new ProtectedTypes.floatProtected(attackFactorStep);
    }

    public override void OnEnter()
    {
        AttackController.GetInstance().AssignBlockEvent += OnAssignBlock;
    }

    public override void OnExit()
    {
        AttackController.GetInstance().AssignBlockEvent -= OnAssignBlock;
    }

    public override void OnStartDrag()
    {
        for (int i = 0; i < 6; i++)
        {
            TeammateData teammate = TeamController.GetInstance().GetTeammate(i);
            if (teammate != null)
            {
                if (teammate.Attribute == _attribute)
                {
                    if (teamMemberType == 0)
                        GlobalStatus.BaseCharAttackRatioFactorFromLeader[i] = 1f;
                    else if (teamMemberType == TeamMemberType.Ally)
                        GlobalStatus.BaseCharAttackRatioFactorFromPartner[i] = 1f;
                }
            }
        }

        // Resetting the count here limits each combo to a single drag.
        _currentCombo = 0;
    }

    private void OnAssignBlock(object sender, AssignBlockEventArgs e)
    {
        // Assignments of fewer than three main blocks neither count nor change factors. When the
        // skill's attribute is Nihility, every larger assignment counts whatever its block type.
        if (e.mainBlockCount < 3)
            return;

        // 判断屬性
        if (GameUtils.BlockTypeToAttributeType(e.mainBlockType, true)
            .Exists(ele => ele.attributeType == _attribute) ||
            _attribute == AttributeType.Nihility)
        {
            _currentCombo += 1;

            // 判断本回合攻击次数
            if (_currentCombo >= _combo)
            {
                // For example, with combo 3, attackFactor 2, step 0.5 and max 3.5, counts 1 and 2
                // leave the factor at the drag-start value of 1. Count 3 gives 2, count 4 gives
                // 2.5, and counts of 6 or more give 3.5.
                float finalFactor = Mathf.Min(_attackFactorMax, _attackFactor + (_currentCombo - _combo) * _attackFactorStep);

                for (int i = 0; i < 6; i++)
                {
                    TeammateData teammate = TeamController.GetInstance().GetTeammate(i);
                    if (teammate != null)
                    {
                        if (teammate.Attribute == _attribute)
                        {
                            if (teamMemberType == 0)
                                GlobalStatus.BaseCharAttackRatioFactorFromLeader[i] = finalFactor;
                            else if (teamMemberType == TeamMemberType.Ally)
                                GlobalStatus.BaseCharAttackRatioFactorFromPartner[i] = finalFactor;
                        }
                    }
                }
            }
        }
    }
}

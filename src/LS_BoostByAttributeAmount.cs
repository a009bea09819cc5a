/*
 * Gives teammates of one attribute an attack factor that grows with the size of a matching block
 * assignment. Each drag start resets their factor to 1. Each assignment event with at least amount
 * main blocks of that attribute raises the factor, up to attackFactorMax.
 */
using UnityEngine;
using ProtectedTypes = AntiCheatTools.ProtectedTypes;

public class LS_BoostByAttributeAmount : BaseLeaderSkill
{
    private AttributeType _attribute;

    private ProtectedTypes.intProtected _amount;
    private ProtectedTypes.floatProtected _attackFactor;
    private ProtectedTypes.floatProtected _attackFactorMax;
    private ProtectedTypes.floatProtected _attackFactorStep;

    public LS_BoostByAttributeAmount(AttributeType attribute, int amount, float attackFactor, float attackFactorMax, float attackFactorStep)
    {

        _attribute = attribute;
        _amount = new ProtectedTypes.intProtected(amount);
        _attackFactor = new ProtectedTypes.floatProtected(attackFactor);
        _attackFactorMax = new ProtectedTypes.floatProtected(attackFactorMax);
        _attackFactorStep = new ProtectedTypes.floatProtected(attackFactorStep);
    }

    /// <summary>
    /// OnExit must remove this same handler, or assignment events would keep changing factors after
    /// the skill leaves.
    /// </summary>
    public override void OnEnter()
    {
        AttackController.GetInstance().AssignBlockEvent += OnAssignBlock;
    }

    public override void OnExit()
    {
        AttackController.GetInstance().AssignBlockEvent -= OnAssignBlock;
    }

    /// <summary>
    /// Resetting to 1 stops a boost from the last drag from carrying into this one. Only the zero
    /// and Ally types write.
    /// </summary>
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
    }


    /// <summary>
    /// Each qualifying assignment overwrites the factor, so within a drag the last qualifying event
    /// wins, not the largest.
    /// </summary>
    private void OnAssignBlock(object sender, AssignBlockEventArgs e)
    {
        if (e.mainBlockCount < _amount)
            return;

        if (GameUtils.BlockTypeToAttributeType(e.mainBlockType, false).Exists(ele => ele.attributeType == _attribute))
        {
            // For example, with amount 5, attackFactor 2, step 0.25 and max 3, a 7-block
            // assignment gives min(3, 2 + 2 × 0.25) = 2.5. An assignment of 9 or more blocks
            // reaches the cap of 3.
            float finalFactor = Mathf.Min(_attackFactorMax, _attackFactor + (e.mainBlockCount - _amount) * _attackFactorStep);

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

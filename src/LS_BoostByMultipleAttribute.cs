/*
 * Gives the team an HP factor and, within a drag, an attack factor that depends on how many
 * distinct listed attributes have been matched. OnEnter and OnExit manage the block assignment
 * handler. OnStartDrag clears the matched set and resets the factor to 1. Each assignment of three
 * or more blocks records any newly matched attributes, and once the required amount is reached the
 * factor is rewritten from the count.
 */
using System.Collections.Generic;
using UnityEngine;
using ProtectedTypes = AntiCheatTools.ProtectedTypes;

public class LS_BoostByMultipleAttribute : BaseLeaderSkill
{
    private List<AttributeType> _attribute;
    private ProtectedTypes.floatProtected _hpFactor;
    private ProtectedTypes.floatProtected _attackFactor;
    private ProtectedTypes.floatProtected _attackFactorMax;
    private ProtectedTypes.floatProtected _attackFactorStep;
    private ProtectedTypes.intProtected _amount;
    /// <summary>
    /// Attributes matched during the current drag. The list is used as a set, so each attribute
    /// counts once per drag.
    /// </summary>
    private List<AttributeType> _merged = new List<AttributeType>();

    public LS_BoostByMultipleAttribute(List<AttributeType> attribute, float hpFactor, float attackFactor, float attackFactorMax, float attackFactorStep, int amount)
    {
        _attribute = attribute;
        _hpFactor = hpFactor;
        _attackFactor = attackFactor;
        _attackFactorMax = attackFactorMax;
        _attackFactorStep = attackFactorStep;
        _amount = amount;
    }

    public override void SetStat()
    {
        for (int i = 0; i < 6; i++)
        {
            if (TeamController.GetInstance().GetTeammate(i) != null)
            {
                // Any member type other than 0 writes the partner array here.
                if (teamMemberType == 0) GlobalStatus.CharHpRatioFactorFromLeader[i] = _hpFactor;
                else GlobalStatus.CharHpRatioFactorFromPartner[i] = _hpFactor;
            }
        }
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
        _merged.Clear();
        _SetFactor(1f);
    }

    private void OnAssignBlock(object sender, AssignBlockEventArgs e)
    {
        // Assignments of fewer than three blocks count toward no attribute.
        if (e.mainBlockCount < 3)
            return;

        for (int i = 0; i < _attribute.Count; i++)
        {
            AttributeType attribute = _attribute[i];
            if (!_merged.Contains(attribute) &&
                GameUtils.BlockTypeToAttributeType(e.mainBlockType, false).Exists(ele => ele.attributeType == attribute))
            {
                _merged.Add(attribute);
            }
        }
        if (_merged.Count >= _amount)
        {
            // Example with amount 2, attack 1.5, step 0.25 and max 2: two matched attributes give
            // 1.5, three give 1.75, and four give min(2, 2.0) = 2. Below the amount the factor
            // stays at the 1 set when the drag started.
            _SetFactor(Mathf.Min(_attackFactorMax, _attackFactor + (_merged.Count - _amount) * _attackFactorStep));
        }
    }

    private void _SetFactor(float factor)
    {
        for (int i = 0; i < 6; i++)
        {
            if (TeamController.GetInstance().GetTeammate(i) != null)
            {
                if (teamMemberType == 0) GlobalStatus.BaseCharAttackRatioFactorFromLeader[i] = factor;
                else if (teamMemberType == TeamMemberType.Ally) GlobalStatus.BaseCharAttackRatioFactorFromPartner[i] = factor;
            }
        }
    }
}

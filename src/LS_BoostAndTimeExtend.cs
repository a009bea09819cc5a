/*
 * Extends drag time and applies a flat attack factor. Entering adds extendTime as bonus drag time
 * and to the limit. Exiting removes the same amounts. Both then re-initialise the current drag
 * time so the change applies. At each drag start, attackFactor is written for every occupied slot.
 */
using ProtectedTypes = AntiCheatTools.ProtectedTypes;

public class LS_BoostAndTimeExtend : BaseLeaderSkill
{
    private ProtectedTypes.floatProtected _extendTime;
    private ProtectedTypes.floatProtected _attackFactor;

    public LS_BoostAndTimeExtend(float extendTime, float attackFactor)
    {
        _extendTime = new ProtectedTypes.floatProtected(extendTime);
        _attackFactor = new ProtectedTypes.floatProtected(attackFactor);
    }

    public override void OnEnter()
    {
        RoundTimeController.GetInstance().SetBonusDragTime(_extendTime);
        RoundTimeController.GetInstance().AddLimit(_extendTime);
        RoundTimeController.GetInstance().InitCurrentDragTime();
    }

    public override void OnExit()
    {
        RoundTimeController.GetInstance().ClearBonusDragTime(_extendTime);
        RoundTimeController.GetInstance().ReduceLimit(_extendTime);
        RoundTimeController.GetInstance().InitCurrentDragTime();
    }

    /// <summary>
    /// Applies to every occupied slot whatever its attribute. The zero type writes the Leader array
    /// and Ally writes the Partner array. Any other type writes nothing.
    /// </summary>
    public override void OnStartDrag()
    {
        for (int i = 0; i < 6; i++)
        {
            TeammateData teammate = TeamController.GetInstance().GetTeammate(i);
            if (teammate != null)
            {
                if (teamMemberType == 0)
                {
                    GlobalStatus.BaseCharAttackRatioFactorFromLeader[i] = _attackFactor;

                }
                else if (teamMemberType == TeamMemberType.Ally)
                {
                    GlobalStatus.BaseCharAttackRatioFactorFromPartner[i] = _attackFactor;
                }
            }
        }
    }
}

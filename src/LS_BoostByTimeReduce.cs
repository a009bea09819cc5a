/*
 * Leader skill that rescales drag time while it is active and gives every occupied slot a flat
 * attack factor at each drag start.
 */
using AntiCheatTools.ProtectedTypes;

public class LS_BoostByTimeReduce : BaseLeaderSkill
{
    floatProtected _reduceFactor;
    floatProtected _attackFactor;

    public LS_BoostByTimeReduce(float reduceFactor, float attackFactor)
    {
        _reduceFactor = reduceFactor;
        _attackFactor = attackFactor;
    }

    public override void OnEnter()
    {
        // The drag-time multiplier is changed first, and the current drag time is then
        // re-initialised from it.
        RoundTimeController.GetInstance().SetMultiplyDragTime(1 - _reduceFactor);
        RoundTimeController.GetInstance().InitCurrentDragTime();
    }

    public override void OnExit()
    {
        // Exit uses the reciprocal of the enter factor: a reduceFactor of 0.2 gives 0.8 on enter
        // and 1.25 on exit, and 0.8 × 1.25 = 1.
        RoundTimeController.GetInstance().SetMultiplyDragTime(1 / (1 - _reduceFactor));
        RoundTimeController.GetInstance().InitCurrentDragTime();
    }

    public override void OnStartDrag()
    {
        for (int i = 0; i < 6; i++)
        {
            TeammateData tm = TeamController.GetInstance().GetTeammate(i);
            if (tm != null)
            {
                if (teamMemberType == TeamMemberType.FullPlayerLeader) GlobalStatus.BaseCharAttackRatioFactorFromLeader[i] = _attackFactor;
                else if (teamMemberType == TeamMemberType.Ally) GlobalStatus.BaseCharAttackRatioFactorFromPartner[i] = _attackFactor;
            }
        }
    }
}

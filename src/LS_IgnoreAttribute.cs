/*
 * Leader skill that sets the team controller's ignoreAttribute flag when constructed. At each drag
 * start it gives every occupied slot a flat attack factor in the leader or partner table.
 */
using AntiCheatTools.ProtectedTypes;

public class LS_IgnoreAttribute : BaseLeaderSkill
{
    floatProtected _attackFactor;

    public LS_IgnoreAttribute(float attackFactor)
    {
        _attackFactor = attackFactor;

        TeamController.GetInstance().ignoreAttribute = true;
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

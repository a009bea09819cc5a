/*
 * Leader skill that, when follow-up attacks start and the team has merged this turn, assigns one
 * follow-up attack from the leader's or the ally's slot.
 */
using AntiCheatTools.ProtectedTypes;

public class LS_FollowUpAttack : BaseLeaderSkill
{
    floatProtected _factor;
    AttackType _attackType;
    floatProtected _hpCondition;

    public LS_FollowUpAttack(float factor, AttackType attackType, float hpCondition = 0)
    {
        _factor = factor;
        _attackType = attackType;
        _hpCondition = hpCondition;

        // The flag is set in the constructor rather than in OnEnter, so creating the skill is
        // enough to set it.
        TeamController.GetInstance().containFollowUpAttack = true;
    }

    public override void OnStartFollowUpAttack()
    {
        TeammateData data;
        if (teamMemberType == TeamMemberType.FullPlayerLeader)
        {
            // Slot 0 is used for the player's leader; every other member type reads slot 5.
            data = TeamController.GetInstance().GetTeammate(0);
        }
        else
        {
            data = TeamController.GetInstance().GetTeammate(5);
        }

        if (TeamController.GetInstance().HasMerge)
        {
            AttackController.GetInstance().AssignFollowUpAttack(data, AttackAmount.Multitude, _attackType, _factor, _hpCondition);
        }

        base.OnStartFollowUpAttack();
    }
}

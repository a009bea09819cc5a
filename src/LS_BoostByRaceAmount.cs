/*
 * Leader skill that runs at drag start. It counts the teammates of the stored race across the six
 * slots, then gives every occupied slot an attack factor of 1 plus that count times the per-member
 * bonus. The factor goes to the leader or partner table, chosen by teamMemberType.
 */
using AntiCheatTools.ProtectedTypes;


public class LS_BoostByRaceAmount : BaseLeaderSkill
{
    RacialType _race;
    floatProtected _attackFactor;

    public LS_BoostByRaceAmount(RacialType race, float attackFactor)
    {
        _race = race;
        _attackFactor = attackFactor;
    }

    public override void OnStartDrag()
    {
        int count = 0;
        for (int i = 0; i < 6; i++)
        {
            TeammateData tm = TeamController.GetInstance().GetTeammate(i);
            if (tm != null && tm.Race == _race) count++;
        }

        for (int i = 0; i < 6; i++)
        {
            TeammateData tm = TeamController.GetInstance().GetTeammate(i);
            if (tm != null)
            {
                // For example, three matching teammates with a bonus of 0.2 give 1 + 3 × 0.2 =
                // 1.6, and teammates of other races receive the same value.
                if (teamMemberType == TeamMemberType.FullPlayerLeader) GlobalStatus.BaseCharAttackRatioFactorFromLeader[i] = 1 + (count * _attackFactor);
                else if (teamMemberType == TeamMemberType.Ally) GlobalStatus.BaseCharAttackRatioFactorFromPartner[i] = 1 + (count * _attackFactor);
            }
        }
    }
}

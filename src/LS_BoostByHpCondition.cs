/*
 * At the start of each drag, sets one attack factor for every occupied team slot: the configured
 * factor when the team's HP ratio passes the threshold test, otherwise 1.
 */
using AntiCheatTools.ProtectedTypes;

public class LS_BoostByHpCondition : BaseLeaderSkill
{
    floatProtected _hpRatio;
    bool _isAbove;
    floatProtected _attackFactor;

    public LS_BoostByHpCondition(float hpRatio, bool isAbove, float attackFactor)
    {
        _hpRatio = hpRatio;
        _isAbove = isAbove;
        _attackFactor = attackFactor;
    }

    public override void OnStartDrag()
    {
        // The float cast makes this a fractional division: 300 of 1000 HP gives 0.3. That passes a
        // 0.5 threshold only when _isAbove is false, and both bounds are inclusive.
        float ratio = (float)TeamController.GetInstance().Hp / TeamController.GetInstance().TeamMaxHp;
        float factor = (_isAbove ? ratio >= _hpRatio : ratio <= _hpRatio) ? (float)_attackFactor : 1f;
        for (int i = 0; i < 6; i++)
        {
            TeammateData tm = TeamController.GetInstance().GetTeammate(i);
            if (tm != null)
            {
                if (teamMemberType == TeamMemberType.FullPlayerLeader) GlobalStatus.BaseCharAttackRatioFactorFromLeader[i] = factor;
                else if (teamMemberType == TeamMemberType.Ally) GlobalStatus.BaseCharAttackRatioFactorFromPartner[i] = factor;
            }
        }
    }
}

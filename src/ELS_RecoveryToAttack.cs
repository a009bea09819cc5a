/*
 * On activation, sets a recovery-to-attack factor on teammates of the listed races; on
 * deactivation, resets it to zero. Both passes walk team slots 0 through 5 and skip empty slots.
 */
using System;
using System.Collections.Generic;
using FSTower;

public class ELS_RecoveryToAttack : BaseEliminateSkill
{
    private List<RacialType> _race;
    private AntiCheatTools.ProtectedTypes.floatProtected _factor;

    public ELS_RecoveryToAttack(List<RacialType> race, float factor)
    {
        _race = race;
        _factor = factor;
        eliminateSkillType = 1;
        eliminateSkillIcon = 1;
        eliminateSkillBonus = 2;
    }

    public override void ActivateSkill()
    {
        base.ActivateSkill();

        for (int i = 0; i < 6; i++)
        {
            TeammateData teammate = BaseSingleton<TeamController>.GetInstance().GetTeammate(i);

            if (teammate != null && _race.Contains(teammate.Race))
            {
                teammate.RecoveryToAttack = _factor;
            }
        }
    }

    public override void DeactivateSkill(bool isDisableEffect = true)
    {
        base.DeactivateSkill(true);

        for (int i = 0; i < 6; i++)
        {
            TeammateData teammate = BaseSingleton<TeamController>.GetInstance().GetTeammate(i);

            if (teammate != null && _race.Contains(teammate.Race))
            {
                // Resets to 0 instead of restoring an earlier value, so a factor set elsewhere on
                // the same teammate is also cleared.
                teammate.RecoveryToAttack = 0;
            }
        }
    }
}

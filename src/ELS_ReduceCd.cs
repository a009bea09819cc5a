/*
 * Triggers on a merge credited to this skill outside Fever when the tower's chain count exactly
 * equals the configured chain. It then cuts the cooldown of every teammate of the listed races by
 * a fixed amount. The constructor attaches the handler and the finalizer detaches it.
 */
using System;
using System.Collections.Generic;
using FSTower;

public class ELS_ReduceCd : BaseEliminateSkill
{
    private List<RacialType> _race;
    private AntiCheatTools.ProtectedTypes.intProtected _chain;
    private AntiCheatTools.ProtectedTypes.intProtected _reduceCd;
		
    public ELS_ReduceCd(List<RacialType> race, int chain, int reduceCd)
    {
        _race = race;
        _chain = chain;
        _reduceCd = reduceCd;
        eliminateSkillType = 4;
        eliminateSkillIcon = 4;
        eliminateSkillBonus = 0;

        FSTowerController.GetInstance().MergeFinishEvent += _MergeFinish;
    }

    ~ELS_ReduceCd()
    {
        FSTowerController.GetInstance().MergeFinishEvent -= _MergeFinish;
    }

    private void _MergeFinish(object sender, MergeFinishEventArgs e)
    {
        if (e.eliminateSkillUnderEffect == this &&
            BaseSingleton<BattleController>.GetInstance().state != BattleState.Fever&&
            FSTowerController.GetInstance().stat.chainCount == _chain)
        {
            // Walks team slots 0 through 5, skipping empty slots and races not in the list.
            for (int i = 0; i < 6; i++)
            {
                TeammateData teammate = BaseSingleton<TeamController>.GetInstance().GetTeammate(i);

                if (teammate != null && _race.Contains(teammate.Race))
                {
                    BaseSingleton<TeamController>.GetInstance().ReduceTeammateCd(teammate, _reduceCd);
                }
            }
        }
    }
}

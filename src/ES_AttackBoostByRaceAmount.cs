/*
 * Multiplies the owning enemy's attack once for each distinct race among the six team slots, and
 * only before isEnemySkillInit is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class ES_AttackBoostByRaceAmount : BaseEnemySkill
{
    private float _factor;

    public ES_AttackBoostByRaceAmount(float factor)
    {
        _factor = factor;
    }

    public override BattleEnemy OnUpdateEnemyData()
    {
        if (!isEnemySkillInit)
        {
            List<RacialType> hasRace = new List<RacialType>();
            for (int i = 0; i < 6; i++)
            {
                TeammateData teammate = BaseSingleton<TeamController>.GetInstance().GetTeammate(i);
                if (teammate != null)
                {
                    if (!hasRace.Contains(teammate.Race))
                    {
                        hasRace.Add(teammate.Race);
                    }
                }
            }
            // Several teammates of one race count once. Three races with factor 1.2 take Atk 100
            // through 120 and 144 to about 172.8 before rounding.
            for (int i = 0; i < hasRace.Count; i++)
            {
                owner.Atk = GameMaths.RoundUp(owner.Atk * _factor);
            }
        }

        return base.OnUpdateEnemyData();
    }
}

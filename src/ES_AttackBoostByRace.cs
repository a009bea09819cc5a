/*
 * Raises the owning enemy's attack once for each qualifying teammate, and only before
 * isEnemySkillInit is set. Each of the six team slots is checked. A filled slot qualifies when its
 * race is in _race, or, with _isExclude, when its race is not in it. Each qualifying teammate
 * multiplies Atk again, so the boosts compound.
 */
using System.Collections.Generic;
using UnityEngine;

public class ES_AttackBoostByRace : BaseEnemySkill
{
    private List<RacialType> _race;
    private float _factor;
    private bool _isExclude;

    public ES_AttackBoostByRace(List<RacialType> race, float factor, bool isExclude = false)
    {
        _race = race;
        _factor = factor;
        _isExclude = isExclude;
    }

    public override BattleEnemy OnUpdateEnemyData()
    {
        if (!isEnemySkillInit)
        {
            for (int i = 0; i < 6; i++)
            {
                TeammateData teammate = BaseSingleton<TeamController>.GetInstance().GetTeammate(i);
                if (teammate != null)
                {
                    if (_isExclude)
                    {
                        bool isExcluded = false;
                        for (int j = 0; j < _race.Count; j++)
                        {
                            if (teammate.Race == _race[j])
                            {
                                isExcluded = true;
                                break;
                            }
                        }
                        if (!isExcluded)
                        {
                            // Boosts compound per teammate: factor 1.5 with two qualifying
                            // teammates takes Atk 100 to 150, then to 225.
                            owner.Atk = GameMaths.RoundUp(owner.Atk * _factor);
                        }
                    }
                    else if (_race.Contains(teammate.Race))
                    {
                        owner.Atk = GameMaths.RoundUp(owner.Atk * _factor);
                    }
                }
            }
        }

        return base.OnUpdateEnemyData();
    }
}

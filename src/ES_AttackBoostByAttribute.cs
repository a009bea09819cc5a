/*
 * Multiplies the owner's attack by the factor once for each filled teammate slot among the first
 * six. A teammate counts when its attribute is in the list, or when it is absent from the list if
 * exclude is set. Any list match ends the inner search.
 */
using System.Collections.Generic;

public class ES_AttackBoostByAttribute : BaseEnemySkill {
    List<AttributeType> _attribute;
    float _factor;
    bool _isExclude;

    public ES_AttackBoostByAttribute(List<AttributeType> attribute, float factor, bool isExclude = false) {
        _attribute = attribute;
        _factor = factor;
        _isExclude = isExclude;
    }

    public override BattleEnemy OnUpdateEnemyData() {
        // The stored flag skips the boost, so attack does not compound across calls.
        if(!isEnemySkillInit) {
            for(int i = 0; i < 6; ++i) {
                TeammateData data = BaseSingleton<TeamController>.GetInstance().GetTeammate(i);
                if(data != null) {
                    if(_isExclude) {
                        bool found = false;
                        for(int j = 0; j < _attribute.Count; ++j) {
                            if(data.Attribute == _attribute[j]) {
                                found = true;
                                break;
                            }
                        }

                        if(!found) {
                            // The boost is applied per teammate, so with Atk 100, a factor of 1.5
                            // and two matches, attack goes 100 → 150 → 225.
                            owner.Atk = GameMaths.RoundUp(owner.Atk * _factor);
                        }
                    } else if(_attribute.Contains(data.Attribute)) {
                        owner.Atk = GameMaths.RoundUp(owner.Atk * _factor);
                    }
                }
            }
        }
        // Base sets the flag and saves it.
        return base.OnUpdateEnemyData();
    }
}

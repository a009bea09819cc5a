/*
 * Scales incoming damage by _factor for attacks whose attribute is in _attribute, or, with
 * _isExclude, for every attribute not in it. IgnoreAttribute attacks pass through unchanged.
 */
using System.Collections.Generic;

public class ES_AttributeReduceShield : BaseEnemySkill
{
    private List<AttributeType> _attribute;
    private float _factor;
    private bool _isExclude;

    public ES_AttributeReduceShield(List<AttributeType> attribute, float factor, bool isExclude = false)
    {
        _attribute = attribute;
        _factor = factor;
        _isExclude = isExclude;
    }
    public override int OnEnemyDefense(int teammateIdx, AttributeType attackAttribute, AttackAmount attackAmount, int damage, SpecialAttackType specialAttackType, AttackType attackType)
    {
        if (attackType != AttackType.IgnoreAttribute)
        {
            if (_isExclude)
            {
                bool exclude = false;
                for (int i = 0; i < _attribute.Count; i++)
                {
                    if (attackAttribute == _attribute[i])
                    {
                        exclude = true;
                        break;
                    }
                }
                if (!exclude)
                {
                    // With factor 0.5, a hit of 301 damage becomes 150.5 before GameMaths.RoundUp.
                    damage = GameMaths.RoundUp(damage * _factor);
                }
            }
            else if (_attribute.Contains(attackAttribute))
            {
                damage = GameMaths.RoundUp(damage * _factor);
            }
        }


        return damage;
    }
}

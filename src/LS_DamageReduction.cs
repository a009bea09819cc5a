/*
 * Leader skill that, while subscribed to the start-of-hit event, multiplies the enemy controller's
 * DamageReduce for hits of listed attributes. The cut can be limited to HP above or below a ratio,
 * and can optionally be scaled by current HP.
 */
using AntiCheatTools.ProtectedTypes;

using System.Collections.Generic;

using UnityEngine;

public class LS_DamageReduction : BaseLeaderSkill
{
    List<AttributeType> _attribute;
    floatProtected _factor;
    floatProtected _hpCondition;
    bool _isAbove;
    bool _isDynamic;

    public LS_DamageReduction(List<AttributeType> attribute, float factor, float hpCondition = 0, bool isAbove = true, bool isDynamic = false)
    {
        _attribute = attribute;
        // Stored as the remaining fraction: a factor of 0.4 becomes a 0.6 multiplier.
        _factor = 1 - factor;
        _hpCondition = hpCondition;
        _isAbove = isAbove;
        _isDynamic = isDynamic;
    }

    public override void OnEnter()
    {
        EnemyAttackController.GetInstance().StartEnemyHitEvent += _EnemyHit;
    }

    public override void OnExit()
    {
        EnemyAttackController.GetInstance().StartEnemyHitEvent -= _EnemyHit;
    }

    void _EnemyHit(object sender, EnemyHitEventArgs e)
    {
        float damageReduce = _factor;
        if (_attribute.Contains(e.attribute))
        {
            // With isAbove the team's HP ratio must be at least hpCondition; otherwise it must be
            // below it. The default condition of 0 with isAbove passes whenever the ratio is
            // non-negative.
            if (_isAbove && TeamController.GetInstance().Hp / (float)TeamController.GetInstance().TeamMaxHp < _hpCondition) return;
            else if (!_isAbove && TeamController.GetInstance().Hp / (float)TeamController.GetInstance().TeamMaxHp >= _hpCondition) return;

            // Dynamic mode scales the cut by the HP ratio cubed: a factor of 0.4 at half HP gives
            // 1 − 0.4 × 0.125 = 0.95. The full 0.6 applies only at full HP.
            if (_isDynamic)
                damageReduce = 1 - (1 - _factor) * Mathf.Pow(TeamController.GetInstance().Hp / (float)TeamController.GetInstance().TeamMaxHp, 3);
            else
                damageReduce = _factor;

            EnemyAttackController.GetInstance().DamageReduce *= damageReduce;
        }
    }
}

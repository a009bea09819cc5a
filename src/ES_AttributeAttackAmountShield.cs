/*
 * Lets damage through only when the player's attacks this round used at least _amount distinct
 * attributes; otherwise each hit deals 1. OnStartPlayerAttack gathers the attributes from the
 * attack controller's attack data, and OnStartRound clears them. OnEnemyDefense compares the count
 * with _amount and sets isHit so that OnEnemyHit can show the blocked text.
 */
using System.Collections.Generic;

public class ES_AttributeAttackAmountShield : BaseEnemySkill
{
    /// <summary>
    /// Holds the distinct attack attributes seen this round, leaving out None and Heal.
    /// </summary>
    private List<AttributeType> _attributeType = new List<AttributeType>();
    private int _amount;

    private bool isHit;
    private ShieldEffect effect;

    public ES_AttributeAttackAmountShield(int amount)
    {
        _amount = amount;
    }

    public override void OnEnter()
    {
        effect = SkillEffectController.GetInstance().CreateShieldEffect();

        base.OnEnter();
    }

    public override void OnExit()
    {
        effect.DestoryEffect();
        effect = null;

        base.OnExit();
    }

    public override void OnStartDrag()
    {
        effect.StartOpenShield(owner.enemyData, false);
    }

    public override void OnEndDrag()
    {
        effect.CloseShield();
    }

    public override void OnStartFever()
    {
        effect.StartOpenShield(owner.enemyData, false);

        base.OnStartFever();
    }

    public override void OnStartRound()
    {
        isHit = false;
        _attributeType.Clear();

        base.OnStartRound();
    }

    public override void OnStartPlayerAttack()
    {
        var enumerator = BaseSingleton<AttackController>.GetInstance().attackDataDic.GetEnumerator();
        while (enumerator.MoveNext())
        {
            // None and Heal never count toward the threshold, and an attribute repeated across
            // attacks counts once.
            if (enumerator.Current.Value.attackAttribute != AttributeType.None && enumerator.Current.Value.attackAttribute != AttributeType.Heal)
            {
                if (!_attributeType.Contains(enumerator.Current.Value.attackAttribute))
                {
                    _attributeType.Add(enumerator.Current.Value.attackAttribute);
                }
            }
        }
    }

    public override int OnEnemyDefense(int teammateIdx, AttributeType attackAttribute, AttackAmount attackAmount, int damage, SpecialAttackType specialAttackType, AttackType attackType)
    {
        // No attack type bypasses this check. With _amount 3, attacks of only two attributes deal
        // 1 per hit.
        if (_attributeType.Count >= _amount)
        {
            isHit = true;
            return damage;
        }
        else
        {
            isHit = false;
            return 1;
        }
    }

    public override void OnEnemyHit()
    {
        if (!isHit)
        {
            effect.ShowText(owner.PositionIndex, LM.Text("LABEL_SHIELD_DEFENSE", TranslationTable.MCSV), true, true);
        }
    }
}

/*
 * Makes the owner take 1 damage per hit until, within a round, the player has cleared enough
 * blocks of one type in groups of three or more. OnAssignBlock counts those blocks and updates or
 * closes the shield display. OnEnemyDefense compares the count with _amount, and OnStartRound
 * resets it. The handler is subscribed on construction and removed in OnExit, and the effect
 * exists from OnEnter to OnExit.
 */
using UnityEngine;

public class ES_AttributeAmountShield : BaseEnemySkill
{
    private BlockType _type;
    private int _amount;
    /// <summary>
    /// Counts the blocks of _type cleared this round in groups of at least three.
    /// </summary>
    private int _dissolvedAmount;

    /// <summary>
    /// OnEnemyDefense sets this flag and OnEnemyHit reads it to decide whether to show the blocked
    /// text.
    /// </summary>
    private bool isHit;
    private ShieldEffect effect;

    public ES_AttributeAmountShield(BlockType type, int amount)
    {
        _type = type;
        _amount = amount;

        BaseSingleton<AttackController>.GetInstance().AssignBlockEvent += OnAssignBlock;
    }

    public override void OnEnter()
    {
        effect = SkillEffectController.GetInstance().CreateShieldEffect();

        base.OnEnter();
    }

    public override void OnExit()
    {
        BaseSingleton<AttackController>.GetInstance().AssignBlockEvent -= OnAssignBlock;

        effect.DestoryEffect();
        effect = null;

        base.OnExit();
    }

    public override void OnStartRound()
    {
        _dissolvedAmount = 0;
        isHit = false;

        base.OnStartRound();
    }

    public override void OnStartDrag()
    {
        effect.StartOpenShield(owner.enemyData, _type, false);
    }

    public override void OnEndDrag()
    {
        effect.CloseShield();
    }

    public override void OnStartFever()
    {
        effect.StartOpenShield(owner.enemyData, _type, false);

        base.OnStartFever();
    }

    private void OnAssignBlock(object sender, AssignBlockEventArgs e)
    {
        if (e.mainBlockCount >= 3 && e.mainBlockType == _type)
        {
            _dissolvedAmount += e.mainBlockCount;

            // With _amount 10, groups of 4 and 5 leave 1, which shows after 0.3 s. A further group
            // of 3 makes the count -2 and closes the shield.
            int count = _amount - _dissolvedAmount;
            if (count <= 0)
            {
                effect.CloseShield();
            }
            else
            {
                GameTools.DoAction(() =>
                {
                    // count is a local, so the delayed text shows the value from this call.
                    effect.UpdateText(count.ToString(), true, _type);
                }, 0.3f);
            }
        }
    }

    public override int OnEnemyDefense(int teammateIdx, AttributeType attackAttribute, AttackAmount attackAmount, int damage, SpecialAttackType specialAttackType, AttackType attackType)
    {
        // Gravity and Fixed attacks always deal full damage, whether or not the shield is still
        // up.
        if (attackType == AttackType.Gravity ||
            attackType == AttackType.Fixed)
        {
            isHit = true;
            return damage;
        }

        if (_dissolvedAmount >= _amount)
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

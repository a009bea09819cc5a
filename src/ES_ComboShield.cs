/*
 * Combo-count shield for the owner enemy. While turns is non-negative, an ordinary attack made
 * with fewer combos than the target deals 1, or returns the damage negated when absorbing is on.
 * Without _allowAbove, combos above the target are blocked the same way. Whether the requirement
 * was met is kept for OnStartEnemyAttack, which can turn the enemy's attack into one hit per
 * combo, and isHit drives the shield text in OnEnemyHit.
 */
using UnityEngine;

public class ES_ComboShield : BaseEnemySkill
{
    private int _targetCombo;
    private bool _allowAbove;
    private bool _isAbsorb;
    private bool _isMultiHit;

    private bool _meetRequirement;
    private bool isHit;
    private ShieldEffect effect;

    private int maxCombo;

    /// <summary>
    /// turn defaults to 999999, which keeps the shield active in OnEnemyDefense unless turns
    /// becomes negative.
    /// </summary>
    public ES_ComboShield(int targetCombo, bool allowAbove = true, bool isAbsorb = false, int turn = 999999, bool isMultiHit = false)
    {
        _targetCombo = targetCombo;
        _allowAbove = allowAbove;
        _isAbsorb = isAbsorb;
        turns = turn;
        _isMultiHit = isMultiHit;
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

    public override void OnStartRound()
    {
        isHit = false;
        base.OnStartRound();
    }

    public override void OnStartDrag()
    {
        maxCombo = 0;
        effect.StartOpenShield(owner.enemyData, false);
    }

    public override void OnEndDrag()
    {
        if(RoundTimeController.GetInstance().CurrentDragTime <= 0)
        {
            effect.CloseShield();
        }
    }

    public override void OnStartFever()
    {
        effect.StartOpenShield(owner.enemyData, false);
        base.OnStartFever();
    }

    public override int OnEnemyDefense(int teammateIdx, AttributeType attackAttribute, 
        AttackAmount attackAmount, int damage, SpecialAttackType specialAttackType, AttackType attackType)
    {
        if (turns >= 0)
        {
            // Fixed and Gravity attacks bypass the combo check and leave _meetRequirement
            // unchanged.
            if (attackType == AttackType.Fixed || attackType == AttackType.Gravity)
            {
                isHit = true;
                return damage;
            }

            if(AddressProtectedManager.GetInstance().GetData().ComboCount < _targetCombo)
            {
                _meetRequirement = false;
                if (_isAbsorb)
                {
                    isHit = false;
                    return -damage;
                }

                isHit = false;
                return 1;
            }

            // This is set before the above-target check, so a combo above the target counts as
            // meeting the requirement even when that attack is then blocked.
            _meetRequirement = true;
            if (_allowAbove)
            {
                isHit = true;
                return damage;
            }

            if (AddressProtectedManager.GetInstance().GetData().ComboCount > _targetCombo)
            {
                if (_isAbsorb)
                {
                    isHit = false;
                    return -damage;
                }

                isHit = false;
                return 1;
            }

            isHit = true;
            return damage;
        }

        // Once turns is negative the shield no longer applies and every attack passes.
        isHit = true;
        return damage;
    }

    public override void OnStartEnemyAttack()
    {
        if(!_meetRequirement && _isMultiHit)
        {
            // _meetRequirement keeps its value from the last OnEnemyDefense that reached the combo
            // check, and is false before any. Example: 4 combos give 4 hits, and 0 combos give 1.
            owner.MultiHit = Mathf.Max(1, AddressProtectedManager.GetInstance().GetData().ComboCount);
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

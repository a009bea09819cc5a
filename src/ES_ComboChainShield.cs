/*
 * Shields the owner enemy so that ordinary attacks deal only 1 damage unless the highest combo
 * chain reported by AddressProtectedManager reaches a threshold, or, without _allowAbove, equals
 * it exactly. The shield effect is created on enter and destroyed on exit. It is opened at each
 * drag or fever start and closed once drag time has run out. OnEnemyDefense records in isHit
 * whether the hit got through, and OnEnemyHit shows the shield text when it did not.
 */
using UnityEngine;

public class ES_ComboChainShield : BaseEnemySkill
{
    private int _targeComboChainCount;
    private bool _allowAbove;
    
    private bool isHit;
    private ShieldEffect effect;

    private int _maxComboChain;

    private bool isUpdate;

    public ES_ComboChainShield(int targeComboChainCount, bool allowAbove = true)
    {
        _targeComboChainCount = targeComboChainCount;
        _allowAbove = allowAbove;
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
        _maxComboChain = 0;
        effect.StartOpenShield(owner.enemyData, false);
    }

    public override void OnEndDrag()
    {
        if (RoundTimeController.GetInstance().CurrentDragTime <= 0)
        {
            effect.CloseShield();
        }
    }

    public override void OnStartFever()
    {
        effect.StartOpenShield(owner.enemyData, false);
        base.OnStartFever();
    }

    public override void OnStartRound()
    {
        isHit = false;
        base.OnStartRound();
    }

    public override int OnEnemyDefense(int teammateIdx, AttributeType attackAttribute, AttackAmount attackAmount,
        int damage, SpecialAttackType specialAttackType, AttackType attackType)
    {
        // Fixed and Gravity attacks always pass through the shield at full damage.
        if(attackType == AttackType.Fixed || attackType == AttackType.Gravity)
        {
            isHit = true;
            return damage;
        }

        // Example with target 3 and _allowAbove false: a chain of 2 or 4 returns 1 and a chain of
        // 3 returns full damage; with _allowAbove true, 4 passes as well.
        if (AddressProtectedManager.GetInstance().GetData().MaxComboChainCount < _targeComboChainCount)
        {
            isHit = false;
            return 1;
        }

        if (_allowAbove)
        {
            isHit = true;
            return damage;
        }

        if (AddressProtectedManager.GetInstance().GetData().MaxComboChainCount > _targeComboChainCount)
        {
            isHit = false;
            return 1;
        }

        isHit = true;
        return damage;
    }

    public override void OnEnemyHit()
    {
        if (!isHit)
        {
            effect.ShowText(owner.PositionIndex, LM.Text("LABEL_SHIELD_DEFENSE", TranslationTable.MCSV), true, true);
        }
    }
}

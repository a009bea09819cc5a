/*
 * Leader skill that turns a lethal hit into one that leaves 1 HP, provided the team's HP is at
 * least the given fraction of max and isResurrectionOccur is still false. It can also
 * counter-attack with the overflow damage.
 */
using AntiCheatTools.ProtectedTypes;

public class LS_SelfResurrection : BaseLeaderSkill
{
    floatProtected _factor;
    AttributeType _element;

    public LS_SelfResurrection(float factor, AttributeType counterAttackElement = AttributeType.None)
    {
        _factor = factor;
        _element = counterAttackElement;
    }

    public override int SelfResurrection(int damage, BattleEnemy enemy)
    {
        if (!TeamController.GetInstance().isResurrectionOccur && TeamController.GetInstance().Hp - damage <= 0 &&
            TeamController.GetInstance().Hp >= TeamController.GetInstance().TeamMaxHp * _factor)
        {
            if (_element != AttributeType.None)
            {
                AttackController.GetInstance().CounterAttackAnimation(enemy, _element, damage - (TeamController.GetInstance().Hp - 1));
            }
            // For example, with HP 800 of 1000, a factor of 0.5 and a 1200-point hit, the counter
            // receives 1200 − 799 = 401 and the damage becomes 799.
            damage = TeamController.GetInstance().Hp - 1;
            TeamController.GetInstance().isResurrectionOccur = true;
        }
        return damage;
    }
}

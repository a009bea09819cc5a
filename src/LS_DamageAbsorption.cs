/*
 * Leader skill that, while subscribed between OnEnter and OnExit, handles the end of each enemy
 * hit. It passes damage times the factor to the team as absorbed damage; for example, 0.1 of a
 * 500-point hit gives 50.
 */
using AntiCheatTools.ProtectedTypes;

public class LS_DamageAbsorption : BaseLeaderSkill
{
    floatProtected _factor;

    public LS_DamageAbsorption(float factor)
    {
        _factor = factor;
    }

    public override void OnEnter()
    {
        EnemyAttackController.GetInstance().EndEnemyHitEvent += _EnemyHit;
    }

    public override void OnExit()
    {
        EnemyAttackController.GetInstance().EndEnemyHitEvent -= _EnemyHit;
    }

    void _EnemyHit(object sender, EnemyHitEventArgs e)
    {
        TeamController.GetInstance().AssignAbsorbDamage(e.damage * _factor);
    }
}

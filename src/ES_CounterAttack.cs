/*
 * Counterattacks the team for HP the owner enemy has lost. HP is snapshotted when the player
 * attack starts and again when the follow-up attack starts. OnStartCounterAttack then schedules up
 * to two hits: one for the loss between the two snapshots and one for the loss since the follow-up
 * snapshot, each scaled by _factor. Each hit is a callback handed to ShowEnemyAttackEffect after a
 * delay, and it computes its damage, including the team's defense reductions, at the time it runs.
 */
using UnityEngine;

public class ES_CounterAttack : BaseEnemySkill
{
    private float _factor;
    private int _oldHpBeforePlayerAttack;
    private int _oldHpBeforeFollowUpAttack;
    public ES_CounterAttack(float factor)
    {
        _factor = factor;
    }

    public override void OnStartPlayerAttack()
    {
        // Snapshots are overwritten each time and are compared only in OnStartCounterAttack.
        _oldHpBeforePlayerAttack = owner.Hp;
    }

    public override void OnStartFollowUpAttack()
    {
        _oldHpBeforeFollowUpAttack = owner.Hp;
    }

    public override WaitForSeconds OnStartCounterAttack()
    {
        int actionPerformed = 0;
        if (!owner.IsDead)
        {
            // The loss during the player attack is the HP drop between the two snapshots; no hit
            // is scheduled when HP did not fall.
            if (_oldHpBeforeFollowUpAttack < _oldHpBeforePlayerAttack)
            {
                SimpleCallback attackCallback = new SimpleCallback(() =>
                {
                    // Example: HP 1000 before the player attack, 700 before the follow-up and
                    // _factor 0.5 give 150, rounded up.
                    int damageConstant = GameMaths.RoundUp((_oldHpBeforePlayerAttack - _oldHpBeforeFollowUpAttack) * _factor);
                    // DamageReduce is rebuilt for each hit. The eliminate-skill buff is in percent
                    // and divided by 100, while the fever buff is used as a fraction: 20 and 0.1
                    // with a buff factor of 1 give 0.8 × 0.9 = 0.72.
                    BaseSingleton<EnemyAttackController>.GetInstance().DamageReduce = 1 - BaseSingleton<EliminateSkillManager>.GetInstance().GetDefenseBuff() / 100f;
                    BaseSingleton<EnemyAttackController>.GetInstance().DamageReduce *= 1 - BaseSingleton<FeverSkillManager>.GetInstance().GetDefenseBuff();
                    BaseSingleton<EnemyAttackController>.GetInstance().DamageReduce *= BaseSingleton<PlayerBuffManager>.GetInstance().GetDefenseBuffFactor();
                    
                    EnemyHitEventArgs args = new EnemyHitEventArgs();
                    args.attribute = owner.Attribute;
                    args.damage = damageConstant;
                    // Listeners get the damage before defense is applied; args.damage is
                    // overwritten with the final value before OnEndEnemyHit.
                    BaseSingleton<EnemyAttackController>.GetInstance().OnStartEnemyHit(args);
                    
                    // Enemies flagged to ignore defense-up skip both the reduction and the
                    // SelfResurrection adjustment.
                    if (!BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic[owner.PositionIndex].isIgnoreDefenseUp)
                    {
                        // Continuing the example, 150 × 0.72 = 108.
                        damageConstant = GameMaths.RoundUp(damageConstant * BaseSingleton<EnemyAttackController>.GetInstance().DamageReduce);
                        damageConstant = BaseSingleton<LeaderSkillManager>.GetInstance().SelfResurrection(damageConstant, owner);
                    }

                    // Every counter hit deals at least 1 damage.
                    damageConstant = System.Math.Max(1, damageConstant);
                    BaseSingleton<TeamController>.GetInstance().Hp -= damageConstant;
                    args.damage = damageConstant;
                    BaseSingleton<EnemyAttackController>.GetInstance().OnEndEnemyHit(args);

                    BattleStatController.RecordPlayerDamageTaken(damageConstant);
                    
                    BaseSingleton<TeamController>.GetInstance().UpdatePlayerHpUi(-damageConstant, true);
                });
                GameTools.DoAction(() =>
                {
                    BaseSingleton<EnemyAttackController>.GetInstance().ShowEnemyAttackEffect(owner, attackCallback);
                }, AnimationTime.CounterAttackStartDelay);
                actionPerformed++;
            }

            // This covers the loss during the follow-up attack; the callback reads owner.Hp again
            // when it runs, not when it is scheduled.
            if (owner.Hp < _oldHpBeforeFollowUpAttack)
            {
                SimpleCallback attackCallback = new SimpleCallback(() =>
                {
                    int damageConstant = GameMaths.RoundUp((_oldHpBeforeFollowUpAttack - owner.Hp) * _factor);
                    BaseSingleton<EnemyAttackController>.GetInstance().DamageReduce = 1 - BaseSingleton<EliminateSkillManager>.GetInstance().GetDefenseBuff() / 100f;
                    BaseSingleton<EnemyAttackController>.GetInstance().DamageReduce *= 1 - BaseSingleton<FeverSkillManager>.GetInstance().GetDefenseBuff();
                    BaseSingleton<EnemyAttackController>.GetInstance().DamageReduce *= BaseSingleton<PlayerBuffManager>.GetInstance().GetDefenseBuffFactor();
                    
                    EnemyHitEventArgs args = new EnemyHitEventArgs();
                    args.attribute = owner.Attribute;
                    args.damage = damageConstant;
                    BaseSingleton<EnemyAttackController>.GetInstance().OnStartEnemyHit(args);
                    
                    if (!BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic[owner.PositionIndex].isIgnoreDefenseUp)
                    {
                        damageConstant = GameMaths.RoundUp(damageConstant * BaseSingleton<EnemyAttackController>.GetInstance().DamageReduce);
                        damageConstant = BaseSingleton<LeaderSkillManager>.GetInstance().SelfResurrection(damageConstant, owner);
                    }

                    damageConstant = System.Math.Max(1, damageConstant);
                    BaseSingleton<TeamController>.GetInstance().Hp -= damageConstant;
                    args.damage = damageConstant;
                    BaseSingleton<EnemyAttackController>.GetInstance().OnEndEnemyHit(args);

                    BattleStatController.RecordPlayerDamageTaken(damageConstant);
                    
                    BaseSingleton<TeamController>.GetInstance().UpdatePlayerHpUi(-damageConstant, true);
                });
                // When the first hit was scheduled, this hit waits an extra multi-hit interval so
                // the two play one after the other.
                float delay = 0;
                if (actionPerformed == 0)
                {
                    delay = AnimationTime.CounterAttackStartDelay;
                }
                else
                {
                    delay = AnimationTime.CounterAttackStartDelay + AnimationTime.EnemyMultiHitInterval;
                }
                GameTools.DoAction(() => 
                {
                    BaseSingleton<EnemyAttackController>.GetInstance().ShowEnemyAttackEffect(owner, attackCallback);
                }, delay);
                actionPerformed++;
            }

            if (actionPerformed == 0)
            {
                return CoroutineReturnHelper.shortWait0001;
            }

            // Any scheduled hit makes the coroutine wait the counterattack delay; otherwise the
            // short wait is returned.
            return new WaitForSeconds(AnimationTime.CounterAttackDelay);
        }
        return CoroutineReturnHelper.shortWait0001;
    }
}

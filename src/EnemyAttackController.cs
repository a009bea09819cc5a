/*
 * Runs the enemy side of a battle turn as a coroutine. It counts enemy cooldowns down, and each
 * living enemy whose cooldown reached zero strikes the team once per hit. Control then returns to
 * the battle controller after a delay. Enemy data and the live enemy dictionary are read from the
 * battle and enemy controllers on each access rather than stored here. Each hit's damage is built
 * from the attack buff, the defense buffs, bonus damage and fixed damage, and start and end events
 * announce it. attackCount and attackLength are shared between the round coroutine and
 * EndEnemyRound, which uses them to choose the closing delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class EnemyAttackController : BaseStageController<EnemyAttackController> {
    /**data**/
    public List<EnemyData> enemyDataList {
        // Read from the current wave on every access, so it reflects whichever wave is active at
        // the time.
        get { return BaseSingleton<BattleController>.GetInstance().currentWaveData.enemyDataList; }
    }

    /// <summary>
    /// Keyed by position index; the round code looks enemies up with PositionIndex and
    /// PositionIndex + 1.
    /// </summary>
    public Dictionary<int, BattleEnemy> battleEnemyList {
        get { return BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic; }
    }

    // ReduceDefBuff
    public float DamageReduce {
        get {
            return _damageReduce;
        }
        set {
            _damageReduce = value;
        }
    }

    /**event**/
    public event EventHandler<EnemyHitEventArgs> StartEnemyHitEvent;

    public event EventHandler<EnemyHitEventArgs> EndEnemyHitEvent;

    /**function - Base**/

    private int attackCount;
    private int attackLength;

    private float _damageReduce;

    /// <summary>
    /// Calls both entry points in their inert forms: StartEnemyRound returns at once when
    /// preloading, and IsEnemyAttack on an empty list returns an empty list without touching any
    /// cooldown.
    /// </summary>
    public override void OnPreLoad() {
        StartEnemyRound(true);
        IsEnemyAttack(new List<BattleEnemy>(), true);
    }

    public override void OnInit() {
    }

    public override void OnEnter() {
    }

    /**function - Wave**/

    /// <summary>
    /// Starts the enemy round.
    /// </summary>
    /// <param name="preload">If set to <c>true</c> preload.</param>
    public void StartEnemyRound(bool preload = false) {
        // With preload set, no coroutine starts and no cooldown changes.
        if (preload) {
            return;
        }

        StartCoroutine(_EnemyRoundProccess());
    }

    private IEnumerator _EnemyRoundProccess() {
        List<BattleEnemy> shouldAttackEnemyList;

        this.attackLength = 0;
        this.attackCount = 0;

        // Only this first check decrements cooldowns, so each enemy ticks down once per round;
        // dead enemies are filtered out first, so they neither tick nor attack.
        shouldAttackEnemyList = IsEnemyAttack(FilterDeadEnemy(battleEnemyList.ValueToList()), true);

        while (shouldAttackEnemyList.Count > 0) {
            foreach (BattleEnemy re in shouldAttackEnemyList) {
                // check if should call a new enemy
                if (re.SkillId == 10) {
                    // which would only appear in parent in new ver.
                    if (re.enemyData.Type == EnemyType.Parent) {
                        // When the slot after a skill-10 parent holds a dead enemy, the slot is
                        // refilled: the old entry is removed from the dictionary, a copy of its
                        // data is spawned after a fifth of the spawn duration, and execAfter,
                        // which sets up that slot's UI, is handed to _SpawnEnemy.
                        if (BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic[re.PositionIndex + 1].IsDead == true) {
                            BattleEnemy newEnemy = BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic[re.PositionIndex + 1];

                            newEnemy.Hp = newEnemy.MaxHp;
                            EnemyData enemyData = new EnemyData(newEnemy.enemyData);

                            BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic.Remove(re.PositionIndex + 1);
                            
                            GameObject.Destroy(newEnemy);

                            SimpleCallback execAfter = GameTools.CreateCallback(() => {
                                    BaseSingleton<Battle2DGui>.GetInstance().InitEnemyUi(BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic[re.PositionIndex + 1]);
                            });

                            yield return new WaitForSeconds(AnimationTime.SpawnEnemyDuration/5);
                            StartCoroutine(BaseSingleton<BattleEnemyController>.GetInstance()._SpawnEnemy(enemyData, false, null, execAfter));
                        }
                        }
                } else {
                    // Only enemies not using skill 10 add to the planned hit count, but every
                    // enemy in the list still runs the hit loop below.
                    attackLength += re.MultiHit;
                }

                for (int hit = 0; hit < re.MultiHit; hit++) {
                    // Worked example: Atk 100 with an attack factor of 1.5 gives 150. An eliminate
                    // defense of 20 gives a multiplier of 0.8, a fever defense of 0.25 brings it
                    // to 0.6, and a player factor of 1 keeps it at 0.6. Bonus 10 makes 160, which
                    // is reduced and rounded up to 96, and fixed damage 5 gives 101 taken by the
                    // team.
                    int damage;

                    // Atk buff
                    damage = GameMaths.RoundUp(re.Atk * BaseSingleton<EnemyBuffManager>.GetInstance().GetAttackBuffFactor(re.PositionIndex));

                    // def buff
                    _damageReduce = 1 - (BaseSingleton<EliminateSkillManager>.GetInstance().GetDefenseBuff() / 100f);
                    // The eliminate-skill buff is a percentage (divided by 100) while the fever
                    // buff is used as a fraction; the three factors multiply, so stacked defenses
                    // shrink damage multiplicatively.
                    _damageReduce *= 1 - BaseSingleton<FeverSkillManager>.GetInstance().GetDefenseBuff();
                    _damageReduce *= BaseSingleton<PlayerBuffManager>.GetInstance().GetDefenseBuffFactor();

                    EnemyHitEventArgs e = new EnemyHitEventArgs();
                    e.attribute = re.Attribute;
                    e.damage = damage;

                    // Handlers see the buffed attack before bonus and reduction. The local damage
                    // is not read back from e, so a handler's change to e.damage does not alter
                    // this hit.
                    OnStartEnemyHit(e);

                    damage += re.BonusDamage;

                    // add isIgnoreDefenseUp
                    if (BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic[re.PositionIndex].isIgnoreDefenseUp == false) {
                        // Enemies flagged isIgnoreDefenseUp skip the defense multiplier and both
                        // SelfResurrection adjustments; the fixed damage below is added in either
                        // case, after any reduction.
                        damage = GameMaths.RoundUp(damage * _damageReduce);

                        // check if give resurrect damage
                        damage = BaseSingleton<LeaderSkillManager>.GetInstance().SelfResurrection(damage, re);

                        // check if give resurrect damage
                        damage = BaseSingleton<PlayerBuffManager>.GetInstance().SelfResurrection(damage, re);
                    }

                    damage += re.FixedDamage;

                    BaseSingleton<TeamController>.GetInstance().Hp -= damage;
                    // e.damage is overwritten with the final value, so end-event handlers see what
                    // the team actually lost.
                    e.damage = damage;

                    OnEndEnemyHit(e);

                    // Resetting the cooldown after each hit lets the re-check below, which does
                    // not decrement, drop this enemy when its NormalCd is above zero.
                    re.currentCd = re.NormalCd;
                    BaseSingleton<Battle2DGui>.GetInstance().UpdateEnemyCd(re.PositionIndex, re.currentCd);

                    attackCount++;

                    BattleStatController.RecordEnemyAttackCount();
                    BattleStatController.RecordPlayerDamageTaken(damage);

                    BaseSingleton<TeamController>.GetInstance().UpdatePlayerHpUi(-damage, true, true);
                }
            }

            // update enemy list
            // update again, because there may be new enemy which do not attack previous turn
            shouldAttackEnemyList = IsEnemyAttack(FilterDeadEnemy(battleEnemyList.ValueToList()), false);
        }

        // Reached once a check finds no more attackers; the HP bar fade is started alongside and
        // is not awaited.
        StartCoroutine(BaseSingleton<TeamController>.GetInstance()._UpdatePlayerHpUiFade());

        EndEnemyRound();
    }

    /// <summary>
    /// Ends the enemy round.
    /// </summary>
    public void EndEnemyRound() {
        // With planned hits, a dead team ends the attack at once and a living one after the attack
        // delay. With none, because no enemy attacked or only skill-10 enemies acted, the wave
        // delay is used. If fewer hits were dealt than planned, nothing is scheduled.
        if (attackLength > 0) {
            // add additional wait time for multiHit
            if (attackCount >= attackLength) {
                if (BaseSingleton<TeamController>.GetInstance().Hp <= 0) {
                    BaseSingleton<BattleController>.GetInstance().FinishEnemyAttack();
                } else {
                    GameTools.DoAction(() => {
                        BaseSingleton<BattleController>.GetInstance().FinishEnemyAttack();
                    }, AnimationTime.EndEnemyAttackDurationHaveAttack);
                }
            }
        } else {
            GameTools.DoAction(() => {
                BaseSingleton<BattleController>.GetInstance().FinishEnemyAttack();
            }, AnimationTime.EndWaveDuation);
        }
    }

    public virtual void OnStartEnemyHit(EnemyHitEventArgs e) {
        EventHandler<EnemyHitEventArgs> handler = this.StartEnemyHitEvent;
        if (handler != null) {
            handler(this, e);
        }
    }

    /// <summary>
    /// Returns the damage as it stands after handlers ran; the round coroutine does not use this
    /// value.
    /// </summary>
    public virtual int OnEndEnemyHit(EnemyHitEventArgs e) {
        EventHandler<EnemyHitEventArgs> handler = this.EndEnemyHitEvent;
        if (handler != null) {
            handler(this, e);
        }

        return e.damage;
    }

    /// <summary>
    /// Filters the dead enemy.
    /// </summary>
    /// <returns>The dead enemy.</returns>
    /// <param name="eList">E list.</param>
    public List<BattleEnemy> FilterDeadEnemy(List<BattleEnemy> eList) {
        // Removes entries in place and steps i back so the element shifted into slot i is checked
        // too; for example, [alive, dead, dead] removes index 1 twice. The list passed in is
        // itself changed and returned.
        for (int i = 0; i < eList.Count; i++) {
            if (eList[i].IsDead == true) {
                eList.RemoveAt(i);
                i--;
            }
        }

        return eList;
    }

    /**function - Skill **/

    // <summary>
    /// Determines if any one is enemy attack
    /// </summary>
    /// <returns><c>true</c> if this instance is enemy attack the specified enemyList isUpdate; otherwise, <c>false</c>.</returns>
    /// <param name="enemyList">Enemy list.</param>
    /// <param name="isUpdate">If set to <c>true</c> is update.</param>
    public List<BattleEnemy> IsEnemyAttack(List<BattleEnemy> enemyList, bool isUpdate) {
        // With isUpdate, each enemy's cooldown drops by one and its UI is refreshed before the
        // test, so an enemy at 1 becomes 0 and is returned. Without it, cooldowns are only read.
        List<BattleEnemy> eList = new List<BattleEnemy>();

        for (int i = 0, length = enemyList.Count; i < length; i++) {
            // should update cd
            if (isUpdate == true) {
                enemyList[i].currentCd--;
                BaseSingleton<Battle2DGui>.GetInstance().UpdateEnemyCd(enemyList[i].PositionIndex, enemyList[i].currentCd);
                enemyList[i].UpdateEnemyTargetUi();
            }

            if (enemyList[i].currentCd <= 0) {
                eList.Add(enemyList[i]);
                }
        }

        return eList;
    }

    public bool IsContainEnemyAttack(List<BattleEnemy> enemyList) {
        for (int i = 0, length = enemyList.Count; i < length; i++) {
            // A cooldown of 1 or less means the next decrementing check in IsEnemyAttack will
            // bring it to zero or below.
            if (enemyList[i].currentCd <= 1) {
                return true;
            }
        }

        return false;
    }

    // <summary>
    /// Do enemy attack animation
    /// </summary>
    /// <param name="enemy">Enemy.</param>
    public void DoEnemyAttackAnimationWithCutScene(BattleEnemy enemy, Action<BattleEnemy> endCallback = null) {
    }

    /// <summary>
    /// Do enemy attack animation
    /// </summary>
    /// <param name="enemy">Enemy.</param>
    public void DoEnemyAttackAnimation(BattleEnemy enemy, Action<BattleEnemy> endCallback = null) {
        // The end callback is wrapped so it receives the enemy; hit effects start only when
        // BattleEnemyController's attack callback fires.
        SimpleCallback cb = GameTools.CreateCallback(() => {
            DoEnemyAttackAnimationEnd(enemy, endCallback);
        });

        BaseSingleton<BattleEnemyController>.GetInstance().EnemyAttack(enemy.PositionIndex, GameTools.CreateCallback(() => {
            StartCoroutine(_ShowEnemyAttackEffect(enemy, cb));
        }));
    }

    IEnumerator _ShowEnemyAttackEffect(BattleEnemy enemy, SimpleCallback callback) {
        // Shows one effect per hit, EnemyMultiHitInterval apart, handing the same callback to
        // every effect; the wait also follows the last hit, and a MultiHit of zero shows nothing.
        for (int i = 0; i < enemy.MultiHit; i++) {
            BaseSingleton<Battle2DGui>.GetInstance().ShowEnemyAttackEffect(enemy.PositionIndex, enemy.Attribute, enemy.size , callback);
            yield return new WaitForSeconds(AnimationTime.EnemyMultiHitInterval);
        }
    }

    public void DoEnemyAttackAnimationEnd(BattleEnemy e, Action<BattleEnemy> callback = null) {
        if (callback != null) {
            callback(e);
        }
    }

    /// <summary>
    /// Starts the hit effects directly, without the enemy attack step that DoEnemyAttackAnimation
    /// runs first.
    /// </summary>
    public void ShowEnemyAttackEffect(BattleEnemy enemy, SimpleCallback callback) {
        StartCoroutine(_ShowEnemyAttackEffect(enemy, callback));
    }
}

/*
 * Implements a set of enemy battle skills, each a BaseEnemySkill subclass that overrides some of
 * the battle hooks: first strike, skill start, round start, enemy attack start, damage defense,
 * per-wave enemy data update, drag wait, and enter/exit. Most shared state lives in singletons
 * reached through BaseSingleton<T>.GetInstance(), such as TeamController for team HP and
 * teammates, Battle2DGui for subtitles and icons, and FSTowerController for blocks. The visible
 * skills follow a common pattern. They show the owner's skill subtitle at once and schedule the
 * real effect with GameTools.DoAction at half the subtitle duration. They then return a
 * WaitForSeconds so the calling coroutine waits for the effect, or a very short wait when nothing
 * fires. Many hooks are gated by the inherited turns counter, compared against 0 or MAX_TURNS.
 */
using FSTower;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 戰鬥開始時，敵人先攻擊一次。
/// </summary>
public class ES_FirstStrike : BaseEnemySkill
{
    /// <summary>
    /// A positive value replaces the owner's Atk as the hit and skips every defense reduction. Zero
    /// or a negative value uses owner.Atk with the reductions applied.
    /// </summary>
    private int fixedDamage;

    /// <summary>
    /// 初始化 <see cref="ES_FirstStrike"/> 類別的新執行個體。
    /// </summary>
    /// <param name="fixedDamage">固定傷害。（0 表示使用敵人攻擊力）</param>
    public ES_FirstStrike(int fixedDamage = 0)
    {
        this.fixedDamage = fixedDamage;
        // Starting at 0 lets the turns >= 0 gate in OnEnemyFirstStrike pass unless turns is
        // lowered before that hook runs.
        turns = 0;
    }

    /// <summary>
    /// 戰鬥中。敵人第一次攻擊。
    /// </summary>
    public override WaitForSeconds OnEnemyFirstStrike()
    {
        // When turns is negative nothing is shown or scheduled, and the caller gets only the short
        // wait.
        if (turns >= 0)
        {
            if (owner != null)
            {
                // The subtitle appears at time 0. The attack itself is scheduled below for the
                // middle of the subtitle.
                BaseSingleton<Battle2DGui>.GetInstance().ShowEnemySkillSubtitle(owner, 0f);
            }

            // The whole attack, including the animation that triggers attackImpulse, starts after
            // half of EnemySkillSubtitleDuration.
            GameTools.DoAction(() =>
            {
                // 敵人攻擊
                Action<BattleEnemy> attackImpulse = delegate(BattleEnemy re)
                {
                    // The closure receives the attacking BattleEnemy from DoEnemyAttackAnimation.
                    // It computes the damage, applies it to team HP, and reports it through the
                    // start/end hit events, stats and HP UI.
                    int damage = 0;
                    EnemyHitEventArgs e = new EnemyHitEventArgs();
                    // Fixed damage bypasses the reduction factor, the isIgnoreDefenseUp check and
                    // the SelfResurrection pass. It goes straight to team HP.
                    if (fixedDamage > 0)
                    {
                        damage = fixedDamage;
                        e.attribute = re.Attribute;
                        e.damage = damage;
                        BaseSingleton<EnemyAttackController>.GetInstance().OnStartEnemyHit(e);
                    }
                    else
                    {
                        damage = owner.Atk;
                        // The Eliminate buff is read as a percent and divided by 100, while the
                        // Fever buff is used as a fraction. For example, Eliminate 20 gives 0.8, a
                        // Fever 0.1 multiplies it to 0.72, and a PlayerBuff factor of 1.0 leaves
                        // 0.72.
                        float _damageReduce = 1.0f - BaseSingleton<EliminateSkillManager>.GetInstance().GetDefenseBuff() / 100.0f;
                        _damageReduce *= 1 - BaseSingleton<FeverSkillManager>.GetInstance().GetDefenseBuff();
                        _damageReduce *= BaseSingleton<PlayerBuffManager>.GetInstance().GetDefenseBuffFactor();
                        e.attribute = re.Attribute;
                        e.damage = damage;
                        // OnStartEnemyHit receives the unreduced Atk. The reduced value is written
                        // back into e.damage before OnEndEnemyHit, so the two events can see
                        // different amounts.
                        BaseSingleton<EnemyAttackController>.GetInstance().OnStartEnemyHit(e);
                        // The lookup uses re.PositionIndex in waveEnemyDic, where
                        // ES_IgnoreDefenseUp sets the flag. When the flag is set, raw Atk hits the
                        // team. Otherwise, for example, Atk 333 × 0.72 = 239.76 rounds up to 240
                        // before SelfResurrection may change it.
                        if (!BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic[re.PositionIndex].isIgnoreDefenseUp)
                        {
                            damage = GameMaths.RoundUp(damage * _damageReduce);
                            // SelfResurrection's return value replaces damage, so whatever it
                            // yields is what the team loses and what gets recorded.
                            damage = BaseSingleton<LeaderSkillManager>.GetInstance().SelfResurrection(damage, re);
                        }
                    }

                    // Team HP is reduced directly here, not through TeamDamage as ES_Poison does.
                    BaseSingleton<TeamController>.GetInstance().Hp -= damage;
                    e.damage = damage;
                    BaseSingleton<EnemyAttackController>.GetInstance().OnEndEnemyHit(e);

                    BattleStatController.RecordPlayerDamageTaken(damage);

                    // The UI is given the negative of the final damage, matching the HP change
                    // made above.
                    BaseSingleton<TeamController>.GetInstance().UpdatePlayerHpUi(-damage, true, true, true, 1f);
                };

                // The animation controller owns the timing of the hit and invokes attackImpulse
                // with the attacking enemy.
                BaseSingleton<EnemyAttackController>.GetInstance().DoEnemyAttackAnimation(owner, attackImpulse);
            }, AnimationTime.EnemySkillSubtitleDuration / 2);

            // The caller waits half the subtitle plus EnemyAttackStartTime, which covers the
            // delayed start of the attack animation scheduled above.
            return new WaitForSeconds(AnimationTime.EnemySkillSubtitleDuration / 2 + AnimationTime.EnemyAttackStartTime);
        }

        return CoroutineReturnHelper.shortWait0001;
    }
}

/// <summary>
/// 基於隊伍總生命值，計算敵方固定傷害。
/// </summary>
public class ES_FixedDamage : BaseEnemySkill
{
    /// <summary>
    /// A fraction of TeamMaxHp. For example, 0.2 means one fifth of the team's maximum HP.
    /// </summary>
    private float _factor;

    /// <summary>
    /// 初始化 <see cref="ES_FixedDamage"/> 類別的新執行個體。
    /// </summary>
    /// <param name="factor">基於隊伍總生命值的百分比。</param>
    public ES_FixedDamage(float factor)
    {
        _factor = factor;
    }

    /// <summary>
    /// 戰鬥中。回合開始。
    /// </summary>
    public override void OnStartRound()
    {
        // Recomputed at every round start, so it follows the current TeamMaxHp. For example, 3333
        // × 0.15 = 499.95 rounds up to 500.
        owner.FixedDamage = GameMaths.RoundUp(BaseSingleton<TeamController>.GetInstance().TeamMaxHp * _factor);
    }
}

/// <summary>
/// 依消除數量，計算敵方固定傷害。
/// </summary>
public partial class ES_FixedDamageByBrickAmount : BaseEnemySkill
{
    /// <summary>
    /// The block types counted. A type listed twice is counted twice by _AddFixedDamage.
    /// </summary>
    private List<BlockType> _blockType;
    /// <summary>
    /// The fraction of TeamMaxHp added per counted block.
    /// </summary>
    private float _factor;
    /// <summary>
    /// The upper bound of num × _factor, also as a fraction of TeamMaxHp. It is applied before
    /// multiplying by TeamMaxHp.
    /// </summary>
    private float _max;
    /// <summary>
    /// When true, the counted blocks are consumed and the damage accumulates across activations
    /// instead of being replaced.
    /// </summary>
    private bool _isAbsorb;

    /// <summary>
    /// 初始化 <see cref="ES_FixedDamageByBrickAmount"/> 類別的新執行個體。
    /// </summary>
    /// <param name="blockType">磚塊類型。</param>
    /// <param name="factor">基於隊伍總生命值的百分比。</param>
    /// <param name="max">傷害上限。（基於隊伍總生命值的百分比）</param>
    /// <param name="isAbsorb">是否吸收效果。</param>
    /// <param name="isFirstStrike">是否在第一次攻擊時計算。</param>
    public ES_FixedDamageByBrickAmount(List<BlockType> blockType, float factor, float max, bool isAbsorb = false, bool isFirstStrike = false)
    {
        _blockType = blockType;
        _factor = factor;
        _max = max;
        _isAbsorb = isAbsorb;

        // With isFirstStrike false, turns starts at MAX_TURNS, which fails the turns < MAX_TURNS
        // check in OnEnemySkillTower until turns is changed. With true, turns starts at 0 and the
        // skill is active at once.
        if (!isFirstStrike)
        {
            turns = MAX_TURNS;
        }
        else
        {
            turns = 0;
        }
    }

    /// <summary>
    /// 戰鬥中。消除塔行為。
    /// </summary>
    public override WaitForSeconds OnEnemySkillTower()
    {
        bool flag = false;

        // The skill acts only while 0 <= turns < MAX_TURNS.
        if ((turns >= 0) && (turns < MAX_TURNS))
        {
            // Even inside the active window, nothing happens unless the owner's
            // IsPerformActionEnemySkill is set. In that case the short wait is returned.
            if (owner.IsPerformActionEnemySkill)
            {
                BaseSingleton<Battle2DGui>.GetInstance().ShowEnemySkillSubtitle(owner, 0f);

                // Damage is computed before the delayed consumption below, so the count includes
                // the blocks about to be absorbed.
                _AddFixedDamage();

                if (_isAbsorb)
                {
                    // Block removal waits for half the subtitle so it lines up with the subtitle's
                    // midpoint.
                    GameTools.DoAction(() =>
                    {
                        _ConsumeAllBlocks(_blockType, false);
                    }, AnimationTime.EnemySkillSubtitleDuration / 2);
                }

                flag = true;
            }

            if (flag)
            {
                // The longer wait is returned only when the skill fired this call, giving the
                // subtitle time to play.
                return CoroutineReturnHelper.shortWaitESSD;
            }

            return CoroutineReturnHelper.shortWait0001;
        }

        return CoroutineReturnHelper.shortWait0001;
    }

    /// <summary>
    /// Sums the counts of all listed block types, caps num × _factor at _max, then scales by
    /// TeamMaxHp. For example, 7 blocks × 0.05 = 0.35 is capped to 0.3, and 0.3 × 4000 = 1200.
    /// </summary>
    private void _AddFixedDamage()
    {
        int num = 0;
        for (int i = 0; i < _blockType.Count; i++)
        {
            num += _GetNumberOfBlockType(_blockType[i]);
        }

        int amount = GameMaths.RoundUp(Mathf.Min(num * _factor, _max)
            * BaseSingleton<TeamController>.GetInstance().TeamMaxHp);

        // In absorb mode each activation adds to FixedDamage. Two activations of 1200 leave 2400.
        // Otherwise the last computed amount overwrites it.
        if (_isAbsorb)
        {
            owner.FixedDamage += amount;
        }
        else
        {
            owner.FixedDamage = amount;
        }
    }
}
    
/// <summary>
/// 回復隊伍生命值。
/// </summary>
public class ES_Heal : BaseEnemySkill
{
    /// <summary>
    /// A flat HP amount passed to TeamController.RestoreHp.
    /// </summary>
    private int _amount;
    /// <summary>
    /// Selects which single hook heals. True uses OnEnemyFirstStrike, false uses OnEnemySkillStart.
    /// </summary>
    private bool _isFirstStrike;
    private bool _isCheckedOnce;

    /// <summary>
    /// 初始化 <see cref="ES_Heal"/> 類別的新執行個體。
    /// </summary>
    /// <param name="amount">回復量。</param>
    /// <param name="isFirstStrike">是否在第一次攻擊時觸發。</param>
    public ES_Heal(int amount, bool isFirstStrike = false)
    {
        _amount = amount;
        _isFirstStrike = isFirstStrike;
        // Only the first-strike variant sets turns to 0. The other variant keeps whatever turns
        // value the base class starts with.
        if (isFirstStrike)
        {
            turns = 0;
        }
    }

    /// <summary>
    /// 戰鬥中。敵人第一次攻擊。
    /// </summary>
    public override WaitForSeconds OnEnemyFirstStrike()
    {
        bool flag = false;

        if (turns >= 0)
        {
            // Because this branch and the one in OnEnemySkillStart test opposite values of
            // _isFirstStrike, one instance heals from at most one of the two hooks.
            if (_isFirstStrike)
            {
                BaseSingleton<Battle2DGui>.GetInstance().ShowEnemySkillSubtitle(owner, 0f);

                GameTools.DoAction(() =>
                {
                    // The heal is delayed to half the subtitle, so it lands midway through the
                    // subtitle that was just shown.
                    BaseSingleton<TeamController>.GetInstance().RestoreHp(_amount, true, 0f);
                }, AnimationTime.EnemySkillSubtitleDuration / 2);
                flag = true;
            }

            if (flag)
            {
                return CoroutineReturnHelper.shortWaitESSD;
            }

            return CoroutineReturnHelper.shortWait0001;
        }

        return CoroutineReturnHelper.shortWait0001;
    }

    /// <summary>
    /// 戰鬥中。敵人開始發動技能。
    /// </summary>
    /// <returns>The enemy skill start.</returns>
    public override WaitForSeconds OnEnemySkillStart()
    {
        bool flag = false;

        if (turns >= 0)
        {
            // The skill-start variant may fire on every skill start while turns stays
            // non-negative, unlike the first-strike hook.
            if (!_isFirstStrike)
            {
                BaseSingleton<Battle2DGui>.GetInstance().ShowEnemySkillSubtitle(owner, 0f);

                GameTools.DoAction(() =>
                {
                    BaseSingleton<TeamController>.GetInstance().RestoreHp(_amount, true, 0f);
                }, AnimationTime.EnemySkillSubtitleDuration / 2);
                flag = true;
            }

            if (flag)
            {
                return CoroutineReturnHelper.shortWaitESSD;
            }

            return CoroutineReturnHelper.shortWait0001;
        }

        return CoroutineReturnHelper.shortWait0001;
    }
}

/// <summary>
/// 依機率隱藏磚塊。
/// </summary>
public class ES_HideBlock : BaseEnemySkill
{
    /// <summary>
    /// The probability passed to the tower controller when the event is registered.
    /// </summary>
    private float _chance;
    /// <summary>
    /// The handle returned by AddTowerEvent. OnExit passes it back to remove the same event, so
    /// OnEnter must run first.
    /// </summary>
    private int eventId;

    /// <summary>
    /// 初始化 <see cref="ES_HideBlock"/> 類別的新執行個體。
    /// </summary>
    /// <param name="chance">機率。</param>
    public ES_HideBlock(float chance)
    {
        _chance = chance;
    }

    /// <summary>
    /// 進入戰鬥。
    /// </summary>
    public override void OnEnter()
    {
        // Block hiding is not done here. The skill registers a tower event of type ES_HideBlock
        // with the chance, and the tower controller acts on it.
        eventId = BaseSingleton<FSTowerController>.GetInstance().AddTowerEvent(
            TowerEventType.ES_HideBlock, _chance);

        base.OnEnter();
    }

    /// <summary>
    /// 離開戰鬥。
    /// </summary>
    public override void OnExit()
    {
        // Removes the event before base cleanup, so no hidden-block event outlives the battle.
        BaseSingleton<FSTowerController>.GetInstance().RemoveTowerEvent(eventId);
        base.OnExit();
    }
}


/// <summary>
/// 依屬性，調整敵人生命值。
/// </summary>
public class ES_HpBoostByAttribute : BaseEnemySkill
{
    /// <summary>
    /// The attributes checked. Their meaning depends on _isExclude.
    /// </summary>
    private List<AttributeType> _attribute;
    /// <summary>
    /// The multiplier applied to MaxHp once per qualifying teammate, so the multiplications
    /// compound.
    /// </summary>
    private float _factor;
    /// <summary>
    /// When true, teammates whose attribute is not in the list qualify. When false, only those
    /// whose attribute is in the list qualify.
    /// </summary>
    private bool _isExclude;

    /// <summary>
    /// 初始化 <see cref="ES_HpBoostByAttribute"/> 類別的新執行個體。
    /// </summary>
    /// <param name="attribute">屬性。</param>
    /// <param name="factor">效果倍率。</param>
    /// <param name="isExclude">是否為黑名單。</param>
    public ES_HpBoostByAttribute(List<AttributeType> attribute, float factor, bool isExclude = false)
    {
        _attribute = attribute;
        _factor = factor;
        _isExclude = isExclude;
    }

    /// <summary>
    /// 每波更新敵人資料。
    /// </summary>
    /// <returns>敵人資料。</returns>
    public override BattleEnemy OnUpdateEnemyData()
    {
        // The boost runs only while isEnemySkillInit is false. This method does not set that flag,
        // so repeated calls before it is set would compound again.
        if (!isEnemySkillInit)
        {
            // 黑名單
            if (_isExclude)
            {
                // All six team slots are scanned and empty (null) slots are skipped.
                for (int i = 0; i < 6; i++)
                {
                    TeammateData teammate = BaseSingleton<TeamController>.GetInstance().GetTeammate(i);
                    if (teammate != null)
                    {
                        bool flag = false;

                        // A linear scan that marks the teammate as matching. Any match excludes it
                        // from the boost.
                        for (int j = 0; j < _attribute.Count; j++)
                        {
                            if (teammate.Attribute == _attribute[j])
                            {
                                flag = true;
                                break;
                            }
                        }

                        if (!flag)
                        {
                            // Each qualifying teammate multiplies the current MaxHp, rounded up.
                            // With factor 1.5 and three qualifiers: 1000 → 1500 → 2250 → 3375.
                            owner.MaxHp = GameMaths.RoundUp(owner.MaxHp * _factor);
                            // Current HP is refilled to the new MaxHp after every step, so the
                            // enemy always starts at full boosted HP.
                            owner.Hp = owner.MaxHp;
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < 6; i++)
                {
                    TeammateData teammate = BaseSingleton<TeamController>.GetInstance().GetTeammate(i);
                    if (teammate != null)
                    {
                        // In the include case a teammate qualifies when its attribute appears in
                        // the list. Duplicate teammates of that attribute each count.
                        if (_attribute.Contains(teammate.Attribute))
                        {
                            owner.MaxHp = GameMaths.RoundUp(owner.MaxHp * _factor);
                            owner.Hp = owner.MaxHp;
                        }
                    }
                }
            }
        }

        return base.OnUpdateEnemyData();
    }
}

/// <summary>
/// 依不重複屬性數量，調整敵人生命值。
/// </summary>
public class ES_HpBoostByAttributeAmount : BaseEnemySkill
{
    /// <summary>
    /// The multiplier applied once per distinct team attribute, compounding with rounding up each
    /// time.
    /// </summary>
    private float _factor;

    /// <summary>
    /// 初始化 <see cref="ES_HpBoostByAttributeAmount"/> 類別的新執行個體。
    /// </summary>
    /// <param name="factor">效果倍率。</param>
    public ES_HpBoostByAttributeAmount(float factor)
    {
        _factor = factor;
    }

    /// <summary>
    /// 每波更新敵人資料。
    /// </summary>
    /// <returns>敵人資料。</returns>
    public override BattleEnemy OnUpdateEnemyData()
    {
        if (!isEnemySkillInit)
        {
            // Collects each attribute once, so teammates sharing an attribute add no extra boost.
            List<AttributeType> list = new List<AttributeType>();

            // 取得隊伍中不重複屬性
            for (int i = 0; i < 6; i++)
            {
                TeammateData teammate = BaseSingleton<TeamController>.GetInstance().GetTeammate(i);
                if (teammate != null)
                {
                    if (!list.Contains(teammate.Attribute))
                    {
                        list.Add(teammate.Attribute);
                    }
                }
            }

            // For example, a team of fire, fire, water and wood gives 3 distinct attributes. With
            // factor 1.2: 1000 → 1200 → 1440 → 1728.
            for (int i = 0; i < list.Count; i++)
            {
                owner.MaxHp = GameMaths.RoundUp(owner.MaxHp * _factor);
                owner.Hp = owner.MaxHp;
            }
        }

        return base.OnUpdateEnemyData();
    }
}

/// <summary>
/// 依種族，調整敵人生命值。
/// </summary>
public class ES_HpBoostByRace : BaseEnemySkill
{
    /// <summary>
    /// The races checked. Their meaning depends on _isExclude.
    /// </summary>
    private List<RacialType> _race;
    /// <summary>
    /// The per-teammate multiplier on MaxHp, compounded across qualifying teammates.
    /// </summary>
    private float _factor;
    /// <summary>
    /// True boosts for teammates outside the race list. False boosts for teammates inside it.
    /// </summary>
    private bool _isExclude;

    /// <summary>
    /// 初始化 <see cref="ES_HpBoostByRace"/> 類別的新執行個體。
    /// </summary>
    /// <param name="race">種族。</param>
    /// <param name="factor">效果倍率。</param>
    /// <param name="isExclude">是否為黑名單。</param>
    public ES_HpBoostByRace(List<RacialType> race, float factor, bool isExclude = false)
    {
        _race = race;
        _factor = factor;
        _isExclude = isExclude;
    }

    /// <summary>
    /// 每波更新敵人資料。
    /// </summary>
    /// <returns>敵人資料。</returns>
    public override BattleEnemy OnUpdateEnemyData()
    {
        // Same guard and structure as ES_HpBoostByAttribute, but keyed on teammate.Race.
        if (!isEnemySkillInit)
        {
            // 黑名單
            if (_isExclude)
            {
                for (int i = 0; i < 6; i++)
                {
                    TeammateData teammate = BaseSingleton<TeamController>.GetInstance().GetTeammate(i);
                    if (teammate != null)
                    {
                        bool flag = false;

                        for (int j = 0; j < _race.Count; j++)
                        {
                            if (teammate.Race == _race[j])
                            {
                                flag = true;
                                break;
                            }
                        }

                        if (!flag)
                        {
                            // Compounds per qualifying teammate with rounding up, and refills Hp
                            // each time.
                            owner.MaxHp = GameMaths.RoundUp(owner.MaxHp * _factor);
                            owner.Hp = owner.MaxHp;
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < 6; i++)
                {
                    TeammateData teammate = BaseSingleton<TeamController>.GetInstance().GetTeammate(i);
                    if (teammate != null)
                    {
                        // Each teammate whose race is listed adds one multiplication.
                        if (_race.Contains(teammate.Race))
                        {
                            owner.MaxHp = GameMaths.RoundUp(owner.MaxHp * _factor);
                            owner.Hp = owner.MaxHp;
                        }
                    }
                }
            }
        }

        return base.OnUpdateEnemyData();
    }
}

/// <summary>
/// 依不重複種族數量，調整敵人生命值。
/// </summary>
public class ES_HpBoostByRaceAmount : BaseEnemySkill
{
    /// <summary>
    /// The multiplier applied once per distinct team race.
    /// </summary>
    private float _factor;

    /// <summary>
    /// 初始化 <see cref="ES_HpBoostByRaceAmount"/> 類別的新執行個體。
    /// </summary>
    /// <param name="factor">效果倍率。</param>
    public ES_HpBoostByRaceAmount(float factor)
    {
        _factor = factor;
    }

    /// <summary>
    /// 每波更新敵人資料。
    /// </summary>
    /// <returns>敵人資料。</returns>
    public override BattleEnemy OnUpdateEnemyData()
    {
        if (!isEnemySkillInit)
        {
            // Distinct races only. Two teammates of the same race count once.
            List<RacialType> list = new List<RacialType>();

            // 取得隊伍中不重複種族
            for (int i = 0; i < 6; i++)
            {
                TeammateData teammate = BaseSingleton<TeamController>.GetInstance().GetTeammate(i);
                if (teammate != null)
                {
                    if (!list.Contains(teammate.Race))
                    {
                        list.Add(teammate.Race);
                    }
                }
            }

            // The number of distinct races sets how many times MaxHp is multiplied. For example, 2
            // races with factor 2 turn 500 into 2000.
            for (int i = 0; i < list.Count; i++)
            {
                owner.MaxHp = GameMaths.RoundUp(owner.MaxHp * _factor);
                owner.Hp = owner.MaxHp;
            }
        }

        return base.OnUpdateEnemyData();
    }
}

/// <summary>
/// 忽略上升的防禦傷害。
/// </summary>
public class ES_IgnoreDefenseUp : BaseEnemySkill
{
    /// <summary>
    /// 初始化 <see cref="ES_IgnoreDefenseUp"/> 類別的新執行個體。
    /// </summary>
    /// <param name="duration">持續回合數。</param>
    public ES_IgnoreDefenseUp(int duration = 9999999)
    {
        // The default of 9999999 keeps turns non-negative for practically any battle length.
        turns = duration;
    }

    /// <summary>
    /// 進入戰鬥。
    /// </summary>
    public override void OnEnter()
    {
        // The flag is raised on entry only if turns is still non-negative at that point.
        if (turns >= 0)
        {
            owner.isIgnoreDefenseUp = true;
        }
    }

    /// <summary>
    /// 戰鬥中。回合開始。
    /// </summary>
    public override void OnStartRound()
    {
        // Clears the flag at the first round start after turns has dropped below zero. While turns
        // stays non-negative the flag is left as set.
        if (turns < 0)
        {
            owner.isIgnoreDefenseUp = false;
        }
    }

    /// <summary>
    /// 離開戰鬥。
    /// </summary>
    public override void OnExit()
    {
        // Always cleared on exit, regardless of turns, so the flag does not carry into later
        // battles.
        owner.isIgnoreDefenseUp = false;
    }
}

/// <summary>
/// 攻擊前免疫傷害。
/// </summary>
public class ES_ImmuneDamageBeforeAttack : BaseEnemySkill
{
    /// <summary>
    /// 初始化 <see cref="ES_ImmuneDamageBeforeAttack"/> 類別的新執行個體。
    /// </summary>
    public ES_ImmuneDamageBeforeAttack()
    {
    }

    /// <summary>
    /// 戰鬥中。敵方計算傷害。
    /// </summary>
    /// <param name="teammateIdx">隊友索引。</param>
    /// <param name="attackAttribute">敵人攻擊屬性。</param>
    /// <param name="attackAmount">敵人攻擊數量。</param>
    /// <param name="damage">傷害量。</param>
    public override int OnEnemyDefense(
        int teammateIdx, AttributeType attackAttribute, AttackAmount attackAmount, int damage,
        SpecialAttackType specialAttackType, AttackType attackType)
    {
        // Zeroes the damage only while turns >= MAX_TURNS. Unlike the other immunities in this
        // file, Fixed and Gravity attacks are not exempted here.
        if ((turns - MAX_TURNS) >= 0)
        {
            damage = 0;
        }

        // Outside that window the incoming damage passes through unchanged.
        return damage;
    }
}

/// <summary>
/// 多體攻擊免疫。
/// </summary>
public class ES_ImmuneMultitudeAttack : BaseEnemySkill
{
    /// <summary>
    /// 初始化 <see cref="ES_ImmuneMultitudeAttack"/> 類別的新執行個體。
    /// </summary>
    public ES_ImmuneMultitudeAttack()
    {
    }

    /// <summary>
    /// 戰鬥中。敵方計算傷害。
    /// </summary>
    /// <param name="teammateIdx">隊友索引。</param>
    /// <param name="attackAttribute">敵人攻擊屬性。</param>
    /// <param name="attackAmount">敵人攻擊數量。</param>
    /// <param name="damage">傷害量。</param>
    public override int OnEnemyDefense(int teammateIdx, AttributeType attackAttribute, AttackAmount attackAmount, int damage,
        SpecialAttackType specialAttackType, AttackType attackType)
    {
        // 固定傷害
        if (attackType == AttackType.Fixed || attackType == AttackType.Gravity)
        {
            // Fixed and Gravity attacks ignore this immunity and keep their full damage.
            return damage;
        }

        if (attackAmount == AttackAmount.Multitude)
        {
            // Multitude attacks are reduced to 1 rather than 0, so each hit still lands for one
            // point.
            return 1;
        }

        // Single-target attacks are not affected by this skill.
        return damage;
    }
}

/// <summary>
/// 單體攻擊免疫。
/// </summary>
public class ES_ImmuneSingleAttack : BaseEnemySkill
{
    /// <summary>
    /// 初始化 <see cref="ES_ImmuneSingleAttack"/> 類別的新執行個體。
    /// </summary>
    public ES_ImmuneSingleAttack()
    {
    }

    /// <summary>
    /// 戰鬥中。敵方計算傷害。
    /// </summary>
    /// <param name="teammateIdx">隊友索引。</param>
    /// <param name="attackAttribute">敵人攻擊屬性。</param>
    /// <param name="attackAmount">敵人攻擊數量。</param>
    /// <param name="damage">傷害量。</param>
    public override int OnEnemyDefense(int teammateIdx, AttributeType attackAttribute, AttackAmount attackAmount, int damage,
        SpecialAttackType specialAttackType, AttackType attackType)
    {
        // 固定傷害
        if (attackType == AttackType.Fixed || attackType == AttackType.Gravity)
        {
            // Fixed and Gravity attacks keep their full damage regardless of target count.
            return damage;
        }

        if (attackAmount == AttackAmount.Single)
        {
            // Single attacks are reduced to 1 point. Multitude attacks fall through unchanged.
            return 1;
        }

        return damage;
    }
}

/// <summary>
/// 將技能冷卻設為最長。
/// </summary>
public class ES_IncreaseCd : BaseEnemySkill
{
    /// <summary>
    /// The races used to pick teammates. The exclude branch treats a null list as empty.
    /// </summary>
    private List<RacialType> _race;
    /// <summary>
    /// True targets teammates outside the race list. False targets those inside it.
    /// </summary>
    private bool _isExclude;

    /// <summary>
    /// 初始化 <see cref="ES_IncreaseCd"/> 類別的新執行個體。
    /// </summary>
    /// <param name="race">種族。</param>
    /// <param name="isExclude">是否為黑名單。</param>
    public ES_IncreaseCd(List<RacialType> race, bool isExclude = false)
    {
        _race = race;
        _isExclude = isExclude;
        // Starting at 0 lets the turns >= 0 gate in OnEnemyFirstStrike pass.
        turns = 0;
    }

    /// <summary>
    /// 戰鬥中。敵人第一次攻擊。
    /// </summary>
    public override WaitForSeconds OnEnemyFirstStrike()
    {
        // The effect runs only on first strike while turns is non-negative.
        if (turns >= 0)
        {
            if (owner != null)
            {
                BaseSingleton<Battle2DGui>.GetInstance().ShowEnemySkillSubtitle(owner, 0f);
            }

            GameTools.DoAction(() =>
            {
                bool isPlaySound = false;
                // 增加技能冷卻
                for (int i = 0; i < 6; i++)
                {
                    TeammateData teammate = BaseSingleton<TeamController>.GetInstance().GetTeammate(i);
                    if (teammate != null)
                    {
                        if (_isExclude)
                        {
                            bool flag = false;

                            // In exclude mode a null _race leaves flag false, so every present
                            // teammate is affected.
                            if (_race != null)
                            {
                                for (int j = 0; j < _race.Count; j++)
                                {
                                    if (teammate.Race == _race[j])
                                    {
                                        flag = true;
                                        break;
                                    }
                                }
                            }

                            if (!flag)
                            {
                                // Teammates already at their longest cooldown get no effect and do
                                // not trigger the sound. Others are set to LongestSkillCD.
                                if (teammate.CurrentSkillCD != teammate.LongestSkillCD)
                                {
                                    SkillEffectController.GetInstance().ShowIncreaseCdEffect(
                                        BaseSingleton<Battle2DGui>.GetInstance().charIcon[teammate.TeamIndex].transform.position);
                                    teammate.CurrentSkillCD = teammate.LongestSkillCD;
                                    isPlaySound = true;
                                }
                            }
                        }
                        else
                        {
                            // In include mode only listed races are affected.
                            if (_race.Contains(teammate.Race))
                            {
                                if (teammate.CurrentSkillCD != teammate.LongestSkillCD)
                                {
                                    SkillEffectController.GetInstance().ShowIncreaseCdEffect(
                                        BaseSingleton<Battle2DGui>.GetInstance().charIcon[teammate.TeamIndex].transform.position);
                                    teammate.CurrentSkillCD = teammate.LongestSkillCD;
                                    isPlaySound = true;
                                }
                            }
                        }
                    }
                }

                // The sound plays at most once per activation, and only if at least one cooldown
                // actually changed.
                if (isPlaySound)
                {
                    BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.ES_IncreaseCD);
                }

                // This is nested in the delayed action, so the completion check runs about half
                // the subtitle duration plus 1.7 seconds after the skill starts, after the
                // cooldown changes above.
                GameTools.DoAction(() =>
                {
                    BaseSingleton<TeamController>.GetInstance().CheckTeammateSkillComplete();
                }, 1.7f);
            }, AnimationTime.EnemySkillSubtitleDuration / 2);

            // The caller waits the subtitle-length wait while the nested delays continue on their
            // own.
            return CoroutineReturnHelper.shortWaitESSD;
        }

        return CoroutineReturnHelper.shortWait0001;
    }
}

/// <summary>
/// 敵方多重打擊。
/// </summary>
public class ES_MultiHit : BaseEnemySkill
{
    /// <summary>
    /// The hit count copied onto the owner at battle entry.
    /// </summary>
    private int _multiHit;

    /// <summary>
    /// 初始化 <see cref="ES_MultiHit"/> 類別的新執行個體。
    /// </summary>
    /// <param name="multiHit">打擊次數。</param>
    public ES_MultiHit(int multiHit)
    {
        _multiHit = multiHit;
    }

    /// <summary>
    /// 進入戰鬥。
    /// </summary>
    public override void OnEnter()
    {
        // Set once on entry. ES_MultiHitByBrickAmount instead recomputes MultiHit before each
        // attack.
        owner.MultiHit = _multiHit;
    }
}

/// <summary>
/// 依消除數量，調整擊中次數。
/// </summary>
public class ES_MultiHitByBrickAmount : BaseEnemySkill
{
    /// <summary>
    /// The block types whose current counts raise the hit count.
    /// </summary>
    private List<BlockType> _blockType;
    /// <summary>
    /// The cap on the resulting hit count.
    /// </summary>
    private int _maxHit;

    /// <summary>
    /// 初始化 <see cref="ES_MultiHitByBrickAmount"/> 類別的新執行個體。
    /// </summary>
    /// <param name="blockType">磚塊類型。</param>
    /// <param name="maxHit">最大擊中次數。</param>
    public ES_MultiHitByBrickAmount(List<BlockType> blockType, int maxHit)
    {
        _blockType = blockType;
        _maxHit = maxHit;
    }

    /// <summary>
    /// 戰鬥中。敵人開始攻擊。
    /// </summary>
    public override void OnStartEnemyAttack()
    {
        // Starts at 1 so that with no matching blocks the enemy still hits once. For example, 3 +
        // 2 matching blocks give 6, and with _maxHit 4 the owner hits 4 times.
        int num = 1;
        for (int i = 0; i < _blockType.Count; i++)
        {
            num += BaseSingleton<FSTowerController>.GetInstance().blockOpHelper
                .GetNumberOfBlockType(_blockType[i]);
        }

        // Recomputed at every enemy attack start from the live block counts.
        owner.MultiHit = Mathf.Min(_maxHit, num);
    }
}

/// <summary>
/// 不作任何事。
/// </summary>
public class ES_NoSkill : BaseEnemySkill
{
    /// <summary>
    /// 初始化 <see cref="ES_NoSkill"/> 類別的新執行個體。
    /// </summary>
    public ES_NoSkill()
    {
    }
}

/// <summary>
/// 百分比護盾，護盾值隨著次數減少。
/// </summary>
public class ES_PercentageShield : BaseEnemySkill
{
    /// <summary>
    /// The fraction of the owner's MaxHp that can be lost before further hits are blocked.
    /// </summary>
    private float _percentage;
    /// <summary>
    /// The damage let through since the last reset. Reset at round start or when a teammate index
    /// repeats.
    /// </summary>
    private int _hpCount;
    /// <summary>
    /// When false, the hit that breaks the shield also gets the owner's scaled Def added to its
    /// returned amount.
    /// </summary>
    private bool _isCalEnemyDef;
    /// <summary>
    /// The teammate indexes that have hit since the last reset. A repeated index starts a new
    /// count.
    /// </summary>
    private List<int> attackerList = new List<int>();

    /// <summary>
    /// 初始化 <see cref="ES_PercentageShield"/> 類別的新執行個體。
    /// </summary>
    /// <param name="percentage">護盾值占敵人最大血量。</param>
    /// <param name="isCalEnemyDef">是否已計算敵人防禦。</param>
    public ES_PercentageShield(float percentage, bool isCalEnemyDef = false)
    {
        _percentage = percentage;
        _isCalEnemyDef = isCalEnemyDef;
    }

    /// <summary>
    /// 戰鬥中。敵方計算傷害。
    /// </summary>
    /// <param name="teammateIdx">隊友索引。</param>
    /// <param name="attackAttribute">敵人攻擊屬性。</param>
    /// <param name="attackAmount">敵人攻擊數量。</param>
    /// <param name="damage">傷害量。</param>
    public override int OnEnemyDefense(int teammateIdx, AttributeType attackAttribute, AttackAmount attackAmount, int damage,
        SpecialAttackType specialAttackType, AttackType attackType)
    {
        // 固定傷害
        if (attackType == AttackType.Fixed || attackType == AttackType.Gravity)
        {
            // Fixed and Gravity attacks are not tracked and never consume the shield.
            return damage;
        }

        // A teammate hitting again means a new attack sequence, so the running total and attacker
        // list start over before this hit is counted.
        if (attackerList.Contains(teammateIdx))
        {
            _hpCount = 0;
            attackerList.Clear();
        }

        if (!attackerList.Contains(teammateIdx))
        {
            attackerList.Add(teammateIdx);
        }

        // Rounded up. For example, MaxHp 10000 × 0.1 = 1000 points of damage allowed per sequence.
        int enemyHpShield = Mathf.CeilToInt(owner.MaxHp * _percentage);

        // Trace with a shield of 1000: hits of 400 and 500 pass whole, leaving 900. A hit of 300
        // returns the remaining 100 and sets _hpCount to 1000. Later hits return 0.
        int reduceHp = _hpCount;
        if (reduceHp >= enemyHpShield)
        {
            // Once the allowance is used up, further hits in this sequence deal nothing.
            return 0;
        }

        // 血量不超過護盾值
        if (reduceHp + damage < enemyHpShield)
        {
            _hpCount += damage;
            return damage;
        }

        // 剩餘護盾值
        reduceHp = enemyHpShield - reduceHp;
        // _hpCount now equals the shield value, so the check above blocks the remaining hits.
        _hpCount += reduceHp;

        // 加回敵人防禦
        if (!_isCalEnemyDef)
        {
            // Adds Def × the guard factor for the owner's position to the final partial hit. For
            // example, remaining 100 plus Def 50 × 1.0 returns 150.
            reduceHp += GameMaths.RoundUp(owner.Def * BaseSingleton<EnemyBuffManager>.GetInstance().GetGuardBuffFactor(owner.PositionIndex));
        }

        return reduceHp;
    }

    /// <summary>
    /// 戰鬥中。回合開始。
    /// </summary>
    public override void OnStartRound()
    {
        // Each round gets a fresh allowance and attacker list.
        _hpCount = 0;
        attackerList.Clear();
    }
}

/// <summary>
/// 每回合開始，對隊伍最大生命值，做出固定比例的傷害。
/// </summary>
public class ES_Poison : BaseEnemySkill
{
    /// <summary>
    /// A fraction of TeamMaxHp dealt at each skill start after the first.
    /// </summary>
    private float _factor;
    /// <summary>
    /// False until the first skill start has passed. It is saved and loaded so a resumed battle
    /// does not replay the intro.
    /// </summary>
    private bool _isCheckedOnce;

    /// <summary>
    /// Initializes a new instance of the <see cref="ES_Poison"/> class.
    /// </summary>
    /// <param name="factor">百分比。</param>
    public ES_Poison(float factor)
    {
        _factor = factor;
        _isCheckedOnce = false;
    }

    /// <summary>
    /// 戰鬥中。敵人開始發動技能。
    /// </summary>
    public override WaitForSeconds OnEnemySkillStart()
    {
        // The first call only shows the subtitle and poison visual and deals no damage. Every
        // later call deals TeamMaxHp × _factor, for example 6000 × 0.05 = 300.
        if (_isCheckedOnce)
        {
            BaseSingleton<TeamController>.GetInstance().TeamDamage(
                GameMaths.RoundUp(BaseSingleton<TeamController>.GetInstance().TeamMaxHp * _factor));
            BaseSingleton<Battle2DGui>.GetInstance().PlayPoisonEffect();
        }
        else
        {
            BaseSingleton<Battle2DGui>.GetInstance().ShowEnemySkillSubtitle(owner, 0f);

            GameTools.DoAction(() =>
            {
                // The poison visual appears halfway through EnemySkillDuration, after the subtitle
                // shown above.
                SkillEffectController.GetInstance().ShowPoisonEffect();
            }, AnimationTime.EnemySkillDuration / 2);
        }

        _isCheckedOnce = true;

        // Both paths return the full EnemySkillDuration, including the damage path that has no
        // delayed action.
        return new WaitForSeconds(AnimationTime.EnemySkillDuration);
    }

    /// <summary>
    /// 離開戰鬥。
    /// </summary>
    public override void OnExit()
    {
        // The poison visual is hidden only when CheckSameSkill(id) returns false. When it returns
        // true, the visual is left in place.
        if (!BaseSingleton<EnemySkillManager>.GetInstance().CheckSameSkill(id))
        {
            SkillEffectController.GetInstance().HidePoisonEffect();
        }
    }

    /// <summary>
    /// 儲存中途戰鬥回合數參數。
    /// </summary>
    /// <param name="key">索引值。</param>
    public override void SaveParameter(string key)
    {
        // Persists only _isCheckedOnce, under the caller's key plus a fixed suffix. LoadParameter
        // must use the same section and key.
        Restore.GetInstance().AddData("Parse5", key + "kg#", _isCheckedOnce, false);
    }

    /// <summary>
    /// 讀取中途戰鬥回合數參數。
    /// </summary>
    /// <param name="key">索引值。</param>
    public override void LoadParameter(string key)
    {
        _isCheckedOnce = Restore.GetInstance().LoadData<bool>("Parse5", key + "kg#", null);
        if (_isCheckedOnce)
        {
            // The intro path that shows the visual will not run again after a load with the flag
            // set, so the visual is restored here.
            SkillEffectController.GetInstance().ShowPoisonEffect();
        }
    }
}

/// <summary>
/// 降低回復量。
/// </summary>
public class ES_RecoveryReduce : BaseEnemySkill
{
    /// <summary>
    /// Stores 1 - factor. For example, a factor of 0.3 becomes 0.7 in the buff.
    /// </summary>
    private float _factor;
    /// <summary>
    /// The duration passed to the buff each time it is added.
    /// </summary>
    private int _duration;
    /// <summary>
    /// Passed through unchanged to AddEnemySkillBuff.
    /// </summary>
    private BuffTime _type;

    /// <summary>
    /// 初始化 <see cref="ES_RecoveryReduce"/> 類別的新執行個體。
    /// </summary>
    /// <param name="factor">削減比例。</param>
    /// <param name="duration">持續回合數。</param>
    /// <param name="type">類型。</param>
    /// <param name="continuous">是否持續到戰鬥結束。</param>
    public ES_RecoveryReduce(float factor, int duration, BuffTime type, bool continuous = false)
    {
        _factor = 1 - factor;
        _duration = duration;
        _type = type;

        // Continuous mode starts turns at MAX_TURNS. Otherwise turns starts at 0. Both values pass
        // the turns >= 0 checks below.
        if (continuous)
        {
            turns = MAX_TURNS;
        }
        else
        {
            turns = 0;
        }
    }

    /// <summary>
    /// 戰鬥中。敵人開始發動技能。
    /// </summary>
    public override WaitForSeconds OnEnemySkillStart()
    {
        // This hook only shows the subtitle. The reduction itself is applied by OnStartRound.
        if (turns >= 0)
        {
            BaseSingleton<Battle2DGui>.GetInstance().ShowEnemySkillSubtitle(owner, 0f);

            return CoroutineReturnHelper.shortWaitESSD;
        }

        return CoroutineReturnHelper.shortWait0001;
    }

    /// <summary>
    /// 戰鬥中。回合開始。
    /// </summary>
    public override void OnStartRound()
    {
        if (turns >= 0)
        {
            // Re-adds the buff at every round start while turns is non-negative, tagged with this
            // skill's id and icon.
            BaseSingleton<PlayerBuffManager>.GetInstance().AddEnemySkillBuff(-1, enemySkillIcon, BuffState.RecoveryReduce,
                BuffType.RecoveryReduce, _factor, _duration, _type, id, null, false);
        }
    }
}

/// <summary>
/// 隊伍回血量扣除為護盾。
/// </summary>
public class ES_RecoveryShield : BaseEnemySkill
{
    /// <summary>
    /// The heal amount the team must recover before the damage block ends. It is decremented by
    /// each extra heal.
    /// </summary>
    private int _shieldAmount;

    /// <summary>
    /// 初始化 <see cref="ES_RecoveryShield"/> 類別的新執行個體。
    /// </summary>
    /// <param name="shieldAmount">抵銷回復量。</param>
    public ES_RecoveryShield(int shieldAmount)
    {
        _shieldAmount = shieldAmount;
    }

    /// <summary>
    /// 戰鬥中。玩家回復。
    /// </summary>
    /// <param name="amount">回復量。</param>
    public override void OnPlayerExtraHeal(int amount)
    {
        // For example, a shield of 500 with heals of 200 and then 350 reaches -50, and normal
        // damage resumes.
        _shieldAmount -= amount;
    }

    /// <summary>
    /// 戰鬥中。敵方計算傷害。
    /// </summary>
    /// <param name="teammateIdx">隊友索引。</param>
    /// <param name="attackAttribute">敵人攻擊屬性。</param>
    /// <param name="attackAmount">敵人攻擊數量。</param>
    /// <param name="damage">傷害量。</param>
    public override int OnEnemyDefense(int teammateIdx, AttributeType attackAttribute, AttackAmount attackAmount, int damage,
        SpecialAttackType specialAttackType, AttackType attackType)
    {
        // 固定傷害
        if (attackType == AttackType.Fixed || attackType == AttackType.Gravity)
        {
            // Fixed and Gravity attacks ignore the shield.
            return damage;
        }

        if (_shieldAmount <= 0)
        {
            return damage;
        }
        else
        {
            // While the shield is positive, every other attack is reduced to 1 point.
            return 1;
        }
    }
}

/// <summary>
/// 重置冷卻。
/// </summary>
public class ES_ResetCd : BaseEnemySkill
{
    /// <summary>
    /// The races used to pick teammates. The exclude branch treats a null list as empty.
    /// </summary>
    private List<RacialType> _race;
    private bool _isExclude;

    /// <summary>
    /// 初始化 <see cref="ES_ResetCd"/> 類別的新執行個體。
    /// </summary>
    /// <param name="race">種族。</param>
    /// <param name="isExclude">是否為黑名單。</param>
    public ES_ResetCd(List<RacialType> race, bool isExclude = false)
    {
        _race = race;
        _isExclude = isExclude;
        // Starting at 0 lets the turns >= 0 gate in OnEnemySkillStart pass.
        turns = 0;
    }

    /// <summary>
    /// 戰鬥中。敵人開始發動技能。
    /// </summary>
    public override WaitForSeconds OnEnemySkillStart()
    {
        if (turns >= 0)
        {
            if (owner != null)
            {
                BaseSingleton<Battle2DGui>.GetInstance().ShowEnemySkillSubtitle(owner, 0f);
            }

            GameTools.DoAction(() =>
            {
                bool isPlaySound = false;
                // 重置技能冷卻
                for (int i = 0; i < 6; i++)
                {
                    TeammateData teammate = BaseSingleton<TeamController>.GetInstance().GetTeammate(i);
                    if (teammate != null)
                    {
                        if (_isExclude)
                        {
                            bool flag = false;

                            // In exclude mode a null _race leaves flag false, so every present
                            // teammate is reset.
                            if (_race != null)
                            {
                                for (int j = 0; j < _race.Count; j++)
                                {
                                    if (teammate.Race == _race[j])
                                    {
                                        flag = true;
                                        break;
                                    }
                                }
                            }

                            if (!flag)
                            {
                                // The effect and sound fire only when there was a cooldown to
                                // remove. The value and icon are reset either way.
                                if (teammate.CurrentSkillCD > 0)
                                {
                                    SkillEffectController.GetInstance().ShowResetCdEffect(
                                        BaseSingleton<Battle2DGui>.GetInstance().charIcon[teammate.TeamIndex].transform.position);
                                    isPlaySound = true;
                                }

                                teammate.CurrentSkillCD = 0;
                                // The icon is reset along with the data so the displayed cooldown
                                // matches CurrentSkillCD = 0.
                                BaseSingleton<Battle2DGui>.GetInstance().charIcon[teammate.TeamIndex].ResetSkillCd();
                            }
                        }
                        else
                        {
                            // In include mode only teammates of the listed races are reset.
                            if (_race.Contains(teammate.Race))
                            {
                                if (teammate.CurrentSkillCD > 0)
                                {
                                    SkillEffectController.GetInstance().ShowResetCdEffect(
                                        BaseSingleton<Battle2DGui>.GetInstance().charIcon[teammate.TeamIndex].transform.position);
                                    isPlaySound = true;
                                }

                                teammate.CurrentSkillCD = 0;
                                BaseSingleton<Battle2DGui>.GetInstance().charIcon[teammate.TeamIndex].ResetSkillCd();
                            }
                        }
                    }
                }

                // The sound plays once per activation, and only if some cooldown was above 0.
                if (isPlaySound)
                {
                    BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.ES_ResetCd);
                }
            }, AnimationTime.EnemySkillSubtitleDuration / 2);

            return CoroutineReturnHelper.shortWaitESSD;
        }

        return CoroutineReturnHelper.shortWait0001;
    }
}

/// <summary>
/// 隨機重置冷卻。
/// </summary>
public class ES_ResetCdRandom : BaseEnemySkill
{
    /// <summary>
    /// The number of distinct teammates to reset per activation.
    /// </summary>
    private int _amount;

    /// <summary>
    /// 初始化 <see cref="ES_ResetCdRandom"/> 類別的新執行個體。
    /// </summary>
    /// <param name="amount">重置數量。</param>
    public ES_ResetCdRandom(int amount)
    {
        _amount = amount;
        // Starting at 0 lets the turns >= 0 gate in OnEnemySkillStart pass.
        turns = 0;
    }

    /// <summary>
    /// 戰鬥中。敵人開始發動技能。
    /// </summary>
    public override WaitForSeconds OnEnemySkillStart()
    {
        if (turns >= 0)
        {
            if (owner != null)
            {
                BaseSingleton<Battle2DGui>.GetInstance().ShowEnemySkillSubtitle(owner, 0f);
            }

            GameTools.DoAction(() =>
            {
                bool isPlaySound = false;
                // 重置技能冷卻
                List<int> idxList = new List<int>();
                // Collects only occupied slots, so the random picks never land on an empty slot.
                for (int i = 0; i < 6; i++)
                {
                    TeammateData teammate = BaseSingleton<TeamController>.GetInstance().GetTeammate(i);
                    if (teammate != null)
                    {
                        idxList.Add(i);
                    }
                }

                // Clamps the pick count to the number of occupied slots. For example, a request
                // for 4 with 3 teammates resets 3.
                _amount = Mathf.Min(_amount, idxList.Count);

                for (int i = 0; i < _amount; i++)
                {
                    // Picks a position in the remaining idxList, not a slot number. The slot is
                    // read from idxList at that position.
                    int randomIdx = Rand.Range(0, idxList.Count, Rand.SKILL);
                    TeammateData teammate = BaseSingleton<TeamController>.GetInstance().GetTeammate(idxList[randomIdx]);

                    if (teammate.CurrentSkillCD > 0)
                    {
                        SkillEffectController.GetInstance().ShowResetCdEffect(
                            BaseSingleton<Battle2DGui>.GetInstance().charIcon[teammate.TeamIndex].transform.position);
                        isPlaySound = true;
                    }

                    // The cooldown and icon are reset even when the cooldown is already 0. Only
                    // the effect and sound depend on CD > 0.
                    teammate.CurrentSkillCD = 0;
                    BaseSingleton<Battle2DGui>.GetInstance().charIcon[teammate.TeamIndex].ResetSkillCd();

                    // Removing the picked entry makes the selection without replacement, so no
                    // teammate is reset twice in one activation.
                    idxList.RemoveAt(randomIdx);
                }

                if (isPlaySound)
                {
                    BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.ES_ResetCd);
                }
            }, AnimationTime.EnemySkillSubtitleDuration / 2);

            return CoroutineReturnHelper.shortWaitESSD;
        }

        return CoroutineReturnHelper.shortWait0001;
    }
}

/// <summary>
/// 降低拖曳時間。
/// </summary>
public class ES_TimerReduce : BaseEnemySkill
{
    /// <summary>
    /// The drag time in seconds applied at each drag wait.
    /// </summary>
    private float _time;
    /// <summary>
    /// Only controls whether the first-strike subtitle still needs showing. It is saved and loaded
    /// across resumed battles.
    /// </summary>
    private bool _isCheckedOnce;

    /// <summary>
    /// 初始化 <see cref="ES_TimerReduce"/> 類別的新執行個體。
    /// </summary>
    /// <param name="t">時間。（秒）</param>
    public ES_TimerReduce(float t)
    {
        _time = t;
        _isCheckedOnce = false;
    }

    /// <summary>
    /// 戰鬥中。等待拖曳。
    /// </summary>
    public override void OnWaitDrag()
    {
        // Applied on every drag wait, so the reduced drag time is reasserted before each drag.
        RoundTimeController.GetInstance().WaitDrag();
        RoundTimeController.GetInstance().SetCurrentDragTime(_time);
    }

    /// <summary>
    /// 離開戰鬥。
    /// </summary>
    public override void OnExit()
    {
        // Restores the default drag time on exit so the reduction does not carry over.
        RoundTimeController.GetInstance().ResetDragTime();
        RoundTimeController.GetInstance().WaitDrag();
    }

    /// <summary>
    /// 戰鬥中。敵人第一次攻擊。
    /// </summary>
    public override WaitForSeconds OnEnemyFirstStrike()
    {
        bool flag = false;

        // Only the first call shows the subtitle. The reduction itself is applied in OnWaitDrag
        // every time.
        if (!_isCheckedOnce)
        {
            BaseSingleton<Battle2DGui>.GetInstance().ShowEnemySkillSubtitle(owner, 0f);

            flag = true;
        }

        _isCheckedOnce = true;

        if (flag)
        {
            return CoroutineReturnHelper.shortWaitESSD;
        }

        return CoroutineReturnHelper.shortWait0001;
    }

    /// <summary>
    /// 儲存中途戰鬥回合數參數。
    /// </summary>
    /// <param name="key">索引值。</param>
    public override void SaveParameter(string key)
    {
        Restore.GetInstance().AddData("Parse5", key + "kg#", _isCheckedOnce, false);
    }

    /// <summary>
    /// 讀取中途戰鬥回合數參數。
    /// </summary>
    /// <param name="key">索引值。</param>
    public override void LoadParameter(string key)
    {
        // Unlike ES_Poison, no visual is restored here. Only the subtitle is suppressed after a
        // load.
        _isCheckedOnce = Restore.GetInstance().LoadData<bool>("Parse5", key + "kg#", null);
    }
}

/*
 * Holds the player team's battle state: current and maximum HP, recovery, leader, partner and
 * fever skills, and the charge counter of each teammate's active skill. OnEnter builds this state
 * from YPData.curTeamData, or from Restore data when a battle is resumed. It then subscribes to
 * three BattleController events: WaitDragEvent clears per-round values, EndEnemyAttackEvent turns
 * absorbed damage into healing, and RestoreEvent re-checks skill readiness. Current HP lives in
 * AddressProtectedManager's data, while maximum HP and recovery are recomputed from teammates and
 * PlayerBuffManager factors on every read. Each HP change goes through UpdatePlayerHpUi, so
 * Battle2DGui animates from the last value it showed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TeamController : BaseStageController<TeamController>
{
    /// <summary>
    /// While true, Hp, TeamMaxHp and RecoverValue read as 0, the Hp setter does nothing, and the
    /// guarded HP and skill methods return at once; OnPreLoad sets it.
    /// </summary>
    private bool IS_PRELOAD = false;

    public bool ignoreAttribute = false;

    private bool _hasMerge = false;

    public bool isResurrectionOccur = false;
    public bool noMultitudeAttackLeader = false;
    public bool noMultitudeAttackAlly = false;
    public bool containFollowUpAttack = false;

    public AntiCheatTools.ProtectedTypes.floatProtected _hpBonus = 1;
    private AntiCheatTools.ProtectedTypes.intProtected _comboBonus = 0;
    private AntiCheatTools.ProtectedTypes.floatProtected _chainBonus = 0;
    /// <summary>
    /// Last HP value passed to the HP bar; UpdatePlayerHpUi animates from it and then overwrites it
    /// with the current Hp.
    /// </summary>
    private AntiCheatTools.ProtectedTypes.intProtected _oldHp;
    /// <summary>
    /// Max HP snapshot taken by SetOldMaxHp; BuffCurrentHp compares the new maximum against it.
    /// </summary>
    private AntiCheatTools.ProtectedTypes.intProtected _oldMaxHp;
    /// <summary>
    /// Healing queued by AssignAutoHeal during a round; AutoHeal applies it only if a merge
    /// happened, and StartRound discards it.
    /// </summary>
    private AntiCheatTools.ProtectedTypes.intProtected _autoRecover = 0;
    /// <summary>
    /// Fractional healing queued by AssignAbsorbDamage, paid out as one rounded heal when the enemy
    /// attack ends.
    /// </summary>
    private AntiCheatTools.ProtectedTypes.floatProtected _absorbedDamage = 0;
    private AntiCheatTools.ProtectedTypes.intProtected _recoverValue;

    public int leaderSkillId;
    public int partnerSkillId;
    public BaseLeaderSkill leaderSkill;
    public BaseLeaderSkill partnerSkill;

    public int feverSkillId;
    public BaseFeverSkill feverSkill;

    public float HpBonus
    {
        get { return _hpBonus; }
        set { _hpBonus = value; }
    }

    public int ComboBonus
    {
        get { return _comboBonus; }
        set { _comboBonus = value; }
    }

    public float ChainBonus
    {
        get { return _chainBonus; }
        set { _chainBonus = value; }
    }

    public bool HasMerge
    {
        get { return _hasMerge; }
        set { _hasMerge = value; }
    }

    /// <summary>
    /// Sets the preload flag, resets the round bonuses, then calls each HP and skill member once.
    /// With the flag set, the properties read as 0 and the guarded methods return early. The
    /// null-teammate skill calls stop at their null checks, and OnEnterNow(true) returns at once,
    /// so no battle state or GUI is touched.
    /// </summary>
    public virtual void OnPreLoad()
    {
        IS_PRELOAD = true;

        int _tempInt;

        HpBonus = 1;
        ComboBonus = 0;
        ChainBonus = 0;
        HasMerge = false;

        Hp = 0;

#pragma warning disable 0219
#pragma warning disable 0414
        _tempInt = Hp;
        _tempInt = TeamMaxHp;
        _tempInt = RecoverValue;
        _tempInt = (IsDead()) ? 1 : 0;
        CheckTeammateSkillComplete();
        UpdateTeammateSkill();
        SetOldMaxHp();
        RestoreHp(0, false);
        RestoreAllHP();
        CheckTeammateSkillComplete();
        CanUseTeammateSkill((TeammateData)null, 0);
        UseTeammateSkill((TeammateData)null, 0);
        ResetTeammateSkill((TeammateData)null, 0);
#pragma warning restore 0219
#pragma warning restore 0414

        OnEnterNow(true);
    }

    public override void OnEnter()
    {
        OnEnterNow(false);
    }

    /// <summary>
    /// A resumed battle (isRunRestore and isInitBattle) reloads saved HP and the skill managers'
    /// parameters instead of creating the leader and partner skills from slots 0 and 5. When not
    /// restoring, hp stays -1 and is replaced by TeamMaxHp, so a fresh battle starts at full HP.
    /// </summary>
    public void OnEnterNow(bool isPreload)
    {
        if (isPreload)
            return;
        int hp = -1;
        if (Restore.GetInstance().isRunRestore && Restore.GetInstance().isInitBattle)
        {
            hp = Restore.GetInstance().LoadData<int>("Parse5","cj#", TeamMaxHp);
        }
        leaderSkillId = teamData[0].LeaderSkillId;
        partnerSkillId = teamData[5].LeaderSkillId;
        if (Restore.GetInstance().isRunRestore && Restore.GetInstance().isInitBattle)
        {
            BaseSingleton<LeaderSkillManager>.GetInstance().LoadParameter("co#");
            BaseSingleton<ActiveSkillManager>.GetInstance().LoadParameter("cu#");
        }
        else
        {
            leaderSkill = BaseSingleton<LeaderSkillManager>.GetInstance().CreateSkill(teamData[0], TeamMemberType.Leader);
            partnerSkill = BaseSingleton<LeaderSkillManager>.GetInstance().CreateSkill(teamData[5], TeamMemberType.Ally);
        }
        // The fever skill is created from the current floor's battle data on both the fresh and
        // the resumed path.
        feverSkillId = YPData.curFloorData.battleData.FeverBonus;
        feverSkill = BaseSingleton<FeverSkillManager>.GetInstance().CreateSkill(feverSkillId);
        int maxHp = TeamMaxHp;

        if (hp <= -1)
            hp = maxHp;

        Hp = hp;
        // Aligning _oldHp with Hp means the first UpdatePlayerHpUi call animates from the starting
        // HP.
        _oldHp = Hp;

        BaseSingleton<EliminateSkillManager>.GetInstance().CreateSkill(teamData[0].EliminateSkillId, true, teamData[0], TeamMemberType.Leader);
        BaseSingleton<EliminateSkillManager>.GetInstance().CreateSkill(teamData[5].EliminateSkillId, false, teamData[5], TeamMemberType.Ally);
        if (Restore.GetInstance().isRunRestore && Restore.GetInstance().isInitBattle)
        {
            BaseSingleton<EliminateSkillManager>.GetInstance().LoadParameter("ct#");
        }

        // InitHp passes -1 as the previous value, so the bar is drawn at hp out of maxHp with no
        // change shown.
        InitHp(hp, maxHp);

        if (Restore.GetInstance().isRunRestore && Restore.GetInstance().isInitBattle)
        {
            // Only on resume does this run here; the check accepts CurrentSkillCD >= SkillCD while
            // restoring, so skills that were already charged are shown as ready again.
            CheckTeammateSkillComplete();
        }


        // OnDestroy removes these same three handlers.
        BattleController.RestoreEvent += CheckTeammateSkillComplete;
        BattleController.WaitDragEvent += StartRound;
        BattleController.EndEnemyAttackEvent += EndEnemyAttack;
    }

    protected override void OnDestroy()
    {
        BattleController.RestoreEvent -= CheckTeammateSkillComplete;
        BattleController.WaitDragEvent -= StartRound;
        BattleController.EndEnemyAttackEvent -= EndEnemyAttack;
        base.OnDestroy();
    }

    public void testing()
    {
    }

    public void InitHp(int hp, int maxHp)
    {
        BaseSingleton<Battle2DGui>.GetInstance().UpdatePlayerHp(-1, hp, maxHp, 0, false, false, false);
    }

    public Dictionary<int, TeammateData> teamData
    {
        get { return YPData.curTeamData; }
    }

    #region Hp

    private static System.Action boi;

    /// <summary>
    /// Recomputed on each read. Each team slot's base Hp is scaled by that slot's leader and
    /// partner ratio factors and by the general, race, attribute, self, series and character HP
    /// buffs, then a fixed self bonus is added. The sum goes through GameMaths.RoundUp; for
    /// example, base 1000 with a combined factor of 1.2 and a fixed bonus of 50 contributes 1250.
    /// </summary>
    public int TeamMaxHp
    {
        get
        {
            if (IS_PRELOAD)
                return 0;
            AntiCheatTools.ProtectedTypes.intProtected hp = 0;
            AntiCheatTools.ProtectedTypes.floatProtected tempHp = 0;
            if (teamData != null)
                foreach (var item in teamData)
                {
                    AntiCheatTools.ProtectedTypes.floatProtected factor = GlobalStatus.CharHpRatioFactorFromLeader[item.Key]
                                                   * GlobalStatus.CharHpRatioFactorFromPartner[item.Key]
                                                   * BaseSingleton<PlayerBuffManager>.GetInstance().GetHpBuffFactor()
                                                   * BaseSingleton<PlayerBuffManager>.GetInstance().GetHpBuffFactor(item.Value.Race)
                                                   * BaseSingleton<PlayerBuffManager>.GetInstance().GetHpBuffFactor(item.Value.Attribute)
                                                   * BaseSingleton<PlayerBuffManager>.GetInstance().GetHpSelfBuffFactor(item.Value.TeamIndex)
                                                   * BaseSingleton<PlayerBuffManager>.GetInstance().GetHpBuffFactorWithSeries(item.Value.Card.monster.series)
                                                   * BaseSingleton<PlayerBuffManager>.GetInstance().GetHpBuffFactorWithChar(item.Value.Card.monster.id);
                    tempHp += teamData[item.Key].Hp * factor + BaseSingleton<PlayerBuffManager>.GetInstance().GetFixedHpSelfBuffFactor(item.Value.TeamIndex);
                }
            hp = (int)GameMaths.RoundUp(tempHp);
            return hp;
        }
    }

    /// <summary>
    /// The setter clamps negative values to 0, so damage applied through it never leaves HP below
    /// zero.
    /// </summary>
    public int Hp
    {
        get
        {
            if (IS_PRELOAD)
                return 0;
            return AddressProtectedManager.GetInstance().GetData().CurrentHp;
        }
        set
        {
            if (IS_PRELOAD)
                return;
            AddressProtectedManager.GetInstance().GetData().CurrentHp = Mathf.Max(0, value);
        }
    }

    /// <summary>
    /// Call this before a max HP buff takes effect so that BuffCurrentHp can measure the increase.
    /// </summary>
    public void SetOldMaxHp()
    {
        if (IS_PRELOAD)
            return;
        _oldMaxHp = TeamMaxHp;
    }

    /// <summary>
    /// Raises current HP by the amount max HP grew since SetOldMaxHp; a lower maximum leaves HP
    /// unchanged. With an old max of 1000, a new max of 1200 and Hp 600, Hp becomes 800 and the bar
    /// shows +200.
    /// </summary>
    public void BuffCurrentHp()
    {
        int oldHp = Hp;
        int hp = TeamMaxHp;
        if (hp > _oldMaxHp)
        {
            Hp += hp - _oldMaxHp;
        }
        UpdatePlayerHpUi(Hp - oldHp, true, false, false);
    }

    /// <summary>
    /// Clamps current HP to the recomputed maximum; for example, Hp 900 with a new max of 800
    /// becomes 800.
    /// </summary>
    public void UpdateMaxHp()
    {
        Hp = Mathf.Min(Hp, TeamMaxHp);
        UpdatePlayerHpUi(Hp, true, false, false);
    }

    /// <summary>
    /// Sums slots 0 to 5: each teammate's Recovery is multiplied by its leader and partner recover
    /// factors and its self recover buff, a fixed self bonus is added, and the total goes through
    /// GameMaths.RoundUp. Empty slots add nothing.
    /// </summary>
    public int RecoverValue
    {
        get
        {
            if (IS_PRELOAD)
                return 0;
            AntiCheatTools.ProtectedTypes.intProtected recovery = 0;
            AntiCheatTools.ProtectedTypes.floatProtected tempRecovery = 0;
            for (int i = 0; i < 6; i++)
            {
                if (teamData != null && teamData.ContainsKey(i))
                {
                    tempRecovery += teamData[i].Recovery * GlobalStatus.CharRecoverRatioFactorFromLeader[i]
                                                      * GlobalStatus.CharRecoverRatioFactorFromPartner[i]
                                                      * BaseSingleton<PlayerBuffManager>.GetInstance().GetRecoverSelfBuffFactor(teamData[i].TeamIndex)
                                                      + BaseSingleton<PlayerBuffManager>.GetInstance().GetFixedRecoverSelfBuffFactor(teamData[i].TeamIndex);
                }
            }
            recovery = (int)GameMaths.RoundUp(tempRecovery);
            return recovery;
        }
    }
    #endregion


    /// <summary>
    /// Returns null when the leader skill is absent or of a different type.
    /// </summary>
    public T GetLeaderSkill<T>() where T : BaseLeaderSkill
    {
        if (leaderSkill is T)
            return leaderSkill as T;
        else
            return null;
    }

    public T GetPartnerSkill<T>() where T : BaseLeaderSkill
    {
        if (partnerSkill is T)
            return partnerSkill as T;
        else
            return null;
    }

    /// <summary>
    /// Returns null for an empty slot; the 0 to 5 loops below rely on this to skip gaps.
    /// </summary>
    public TeammateData GetTeammate(int index)
    {
        if (teamData.ContainsKey(index))
            return teamData[index];
        else
            return null;
    }

    /// <summary>
    /// The GUI animates from _oldHp to Hp. Afterwards _oldHp moves to Hp, so the next update starts
    /// where this one ended. The current HP is also sent to BattleStatController's minimum HP
    /// record.
    /// </summary>
    public void UpdatePlayerHpUi(int value, bool isAnimate, bool isShowValue = false, bool isShowEffect = false, float proportion = 1)
    {
        BaseSingleton<Battle2DGui>.GetInstance().UpdatePlayerHp(_oldHp, Hp, TeamMaxHp, value, isAnimate, isShowValue, isShowEffect, proportion);
        BattleStatController.RecordMinPlayerHp(Hp);
        _oldHp = Hp;
    }

    /// <summary>
    /// Coroutine: waits for the enemy-attack end duration, redraws the bar without animation, then
    /// fades it in.
    /// </summary>
    public System.Collections.IEnumerator _UpdatePlayerHpUiFade()
    {
        yield return new WaitForSeconds(AnimationTime.EndEnemyAttackDurationHaveAttack);
        UpdatePlayerHpUi(0, false);
        BaseSingleton<Battle2DGui>.GetInstance().FadeInHpBar();
    }

    public bool IsDead()
    {
        return Hp <= 0;
    }

    /// <summary>
    /// Adds restoreValue at once and caps the result at TeamMaxHp, but the bar, the heal animation
    /// and the enemy-skill notice run after delay seconds. The heal is recorded in battle stats
    /// only when showValue is true, and the recorded amount is the full restoreValue even when the
    /// cap cut it short.
    /// </summary>
    public void RestoreHp(int restoreValue, bool showValue = true, float delay = 0)
    {
        if (IS_PRELOAD)
            return;
        Hp += restoreValue;
        if (showValue)
            BattleStatController.RecordPlayerRecovery(restoreValue);
        if (Hp > TeamMaxHp)
            Hp = TeamMaxHp;

        // The displayed HP is captured now because UpdatePlayerHpUi, inside the delayed action,
        // overwrites _oldHp before PlayerHealAction reads it.
        int _tempHp = _oldHp;
        BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.Heal);
        GameTools.DelayAction(this, () =>
        {
            UpdatePlayerHpUi(restoreValue, true, false, false);
            BaseSingleton<Battle2DGui>.GetInstance().PlayerHealAction(_tempHp, Hp, TeamMaxHp, restoreValue, showValue);
            BaseSingleton<EnemySkillManager>.GetInstance().OnPlayerExtraHeal(restoreValue);
        }, delay);
    }

    /// <summary>
    /// Heals by the full max HP, which the cap turns into a refill; the heal shows after 0.5
    /// seconds and the revive sound plays after a short wait.
    /// </summary>
    public void RestoreAllHP()
    {
        if (IS_PRELOAD)
            return;
        BaseSingleton<Battle2DGui>.GetInstance().ShowHealHpEffect();
        RestoreHp(TeamMaxHp, false, 0.5f);
        GameTools.DelayAction(this, () => { BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.Revive); }, CoroutineReturnHelper.shortWait0050);
    }

    public void AssignAutoHeal(int amount)
    {
        _autoRecover = _autoRecover + amount;
    }

    /// <summary>
    /// Queued healing is applied only if a merge happened this round, and the queue is cleared
    /// either way, so unused healing does not carry over.
    /// </summary>
    public void AutoHeal()
    {
        if (_hasMerge && (int)_autoRecover > 0)
        {
            RestoreHp(_autoRecover, true);
        }
        _autoRecover = 0;
    }

    public void AssignAbsorbDamage(float amount)
    {
        _absorbedDamage = _absorbedDamage + amount;
    }

    /// <summary>
    /// Called on EndEnemyAttackEvent. It rounds the accumulated absorption with GameMaths.RoundUp,
    /// heals with no delay, then clears the total.
    /// </summary>
    private void _AbsorbDamage()
    {
        if (_absorbedDamage > 0)
        {
            BaseSingleton<TeamController>.GetInstance().RestoreHp(GameMaths.RoundUp(_absorbedDamage), true, 0);
        }
        _absorbedDamage = 0;
    }

    /// <summary>
    /// The bar shows the full damage as the change even when the Hp setter clamped the result at 0.
    /// </summary>
    public void TeamDamage(int damage)
    {
        Hp -= damage;
        UpdatePlayerHpUi(-damage, true, true, false);
    }

    public bool IsContainAttribute(AttributeType attribute)
    {
        for (int i = 0; i < 6; i++)
        {
            TeammateData team = BaseSingleton<TeamController>.GetInstance().GetTeammate(i);

            if (team == null)
                continue;

            if (team.Attribute == attribute)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Skill charge counts up. After a merge, or when forced, each teammate with a cooldown gains
    /// one point, capped at LongestSkillCD; for example, 4 of 5 becomes 5 and then stays at 5.
    /// Readiness is checked again afterwards.
    /// </summary>
    public void UpdateTeammateSkill(bool isForceUpdate = false)
    {
        if (IS_PRELOAD)
            return;
        if (BaseSingleton<TeamController>.GetInstance().HasMerge || isForceUpdate)
        {
            for (int i = 0; i < 6; i++)
            {
                TeammateData team = BaseSingleton<TeamController>.GetInstance().GetTeammate(i);
                if (team != null)
                {
                    if (team.LongestSkillCD > 0)
                    {
                        team.CurrentSkillCD = Mathf.Min(team.CurrentSkillCD + 1, team.LongestSkillCD);
                    }
                }
            }
            CheckTeammateSkillComplete();
        }
    }

    /// <summary>
    /// For each teammate, the first active skill with a nonzero id whose charge has reached its
    /// SkillCD triggers a GUI notice; the break limits this to one notice per teammate. Exact
    /// equality fires only on the step that fills the charge, while a resumed battle uses &gt;= to
    /// show full skills again. Each later notice waits one more ActiveSkillEffectDelay.
    /// </summary>
    public void CheckTeammateSkillComplete()
    {
        if (IS_PRELOAD)
            return;
        float delay = 0;
        for (int i = 0; i < 6; i++)
        {
            TeammateData team = BaseSingleton<TeamController>.GetInstance().GetTeammate(i);

            if (team == null)
                continue;

            for (int j = 0; j < team.NumOfActiveSkill; j++)
            {
                if (team.ActiveSkillId(j) != 0)
                {
                    if ((Restore.GetInstance().isRunRestore && Restore.GetInstance().isInitBattle && team.CurrentSkillCD >= team.SkillCD(j)) ||
                         (team.CurrentSkillCD == team.SkillCD(j) && team.SkillCD(j) > 0))
                    {
                        BaseSingleton<Battle2DGui>.GetInstance().CharSkillCdComplete(team.TeamIndex, delay);
                        delay += AnimationTime.ActiveSkillEffectDelay;
                        break;
                    }
                }
            }
        }
    }

    public bool CanUseTeammateSkill(int teamIndex, int idx)
    {
        return CanUseTeammateSkill(BaseSingleton<TeamController>.GetInstance().GetTeammate(teamIndex), idx);
    }

    /// <summary>
    /// A missing teammate can never cast; otherwise ActiveSkillManager decides.
    /// </summary>
    public bool CanUseTeammateSkill(TeammateData teammate, int idx)
    {
        if (teammate == null)
            return false;

        return BaseSingleton<ActiveSkillManager>.GetInstance().CanCastSkill(teammate, idx);
    }

    public void UseTeammateSkill(int teamIndex, int idx)
    {
        UseTeammateSkill(BaseSingleton<TeamController>.GetInstance().GetTeammate(teamIndex), idx);
    }

    public void UseTeammateSkill(TeammateData teammate, int idx)
    {
        if (teammate == null)
            return;
        BaseSingleton<ActiveSkillManager>.GetInstance().CastSkill(teammate, idx, (t, i) => OnUseTeammateSkillComplete(t, i));
    }

    /// <summary>
    /// Runs after ActiveSkillManager finishes the cast. The charge is reset to 0 before the GUI
    /// redraws the cooldown, and game data is saved last, through a coroutine on this controller.
    /// </summary>
    void OnUseTeammateSkillComplete(TeammateData teammate, int idx)
    {
        BaseSingleton<Battle2DGui>.GetInstance().PlayCastSkillEffect(teammate, idx);
        BattleStatController.RecordActiveSkillUsed();
        ResetTeammateSkill(teammate, idx);
        BaseSingleton<Battle2DGui>.GetInstance().ResetSkillCd(teammate.TeamIndex);
        BaseSingleton<Battle2DGui>.GetInstance().UpdateWarningIcons();
        StartCoroutine(BaseSingleton<BattleController>.GetInstance().SaveGameData());

    }

    public void ResetTeammateSkill(int teamIndex, int idx)
    {
        ResetTeammateSkill(BaseSingleton<TeamController>.GetInstance().GetTeammate(teamIndex), idx);
    }

    public void ResetTeammateSkill(TeammateData teammate, int idx)
    {
        if (teammate == null)
            return;
        teammate.CurrentSkillCD = 0;
    }

    /// <summary>
    /// True when any teammate other than user still has charge below LongestSkillCD, so that
    /// ReduceTeammateCd has at least one target.
    /// </summary>
    public bool CanReduceTeammateCd(TeammateData user, int numOfTeammate, int reduceAmount)
    {
        for (int i = 0; i < 6; i++)
        {
            TeammateData team = BaseSingleton<TeamController>.GetInstance().GetTeammate(i);

            if (team == null)
                continue;

            if (team == user)
                continue;

            if (team.CurrentSkillCD < team.LongestSkillCD)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Picks up to numOfTeammate distinct teammates at random from the SKILL stream, excluding user
    /// and anyone already full. Each pick gains reduceAmount charge, capped at LongestSkillCD. With
    /// three eligible teammates and numOfTeammate 2, two are chosen and the third is left
    /// unchanged.
    /// </summary>
    public void ReduceTeammateCd(TeammateData user, int numOfTeammate, int reduceAmount)
    {
        List<int> availableTeamList = new List<int>();
        for (int i = 0; i < 6; i++)
        {
            TeammateData team = BaseSingleton<TeamController>.GetInstance().GetTeammate(i);

            if (team == null)
                continue;

            if (team == user)
                continue;

            if (team.CurrentSkillCD < team.LongestSkillCD)
                availableTeamList.Add(i);
        }

        int actualNumOfTeammate = Mathf.Min(numOfTeammate, availableTeamList.Count);


        for (int i = 0; i < actualNumOfTeammate; i++)
        {
            int idx = Rand.Range(0, availableTeamList.Count, Rand.SKILL);
            TeammateData team = BaseSingleton<TeamController>.GetInstance().GetTeammate(availableTeamList[idx]);
            team.CurrentSkillCD = Mathf.Min(team.CurrentSkillCD + reduceAmount, team.LongestSkillCD);
            // Removing the pick keeps the same teammate from being chosen twice.
            availableTeamList.RemoveAt(idx);

            if (reduceAmount > 0)
            {
                SkillEffectController.GetInstance().ShowReduceCdEffect(BaseSingleton<Battle2DGui>.GetInstance().charIcon[team.TeamIndex].transform.position);
            }
        }

        // Readiness is checked again after 1.5 seconds.
        GameTools.DoAction(() => { CheckTeammateSkillComplete(); }, 1.5f);
    }

    /// <summary>
    /// Unlike the overload above, this one takes its target directly, applies no eligibility test
    /// and always shows the effect.
    /// </summary>
    public void ReduceTeammateCd(TeammateData teammate, int reduceAmount)
    {
        teammate.CurrentSkillCD = Mathf.Min(teammate.CurrentSkillCD + reduceAmount, teammate.LongestSkillCD);
        SkillEffectController.GetInstance().ShowReduceCdEffect(BaseSingleton<Battle2DGui>.GetInstance().charIcon[teammate.TeamIndex].transform.position);
        GameTools.DoAction(() => { CheckTeammateSkillComplete(); }, 1.5f);
    }

    public void UpdateTeammateState()
    {
        for (int i = 0; i < 6; i++)
        {
            TeammateData team = BaseSingleton<TeamController>.GetInstance().GetTeammate(i);

            if (team != null)
            {
                team.UpdateState();
            }
        }
    }

    /// <summary>
    /// Shortens Bind on every bound teammate by passing -round as the change to ChangeState.
    /// </summary>
    public void ReduceBind(int round)
    {
        for (int i = 0; i < 6; i++)
        {
            TeammateData team = BaseSingleton<TeamController>.GetInstance().GetTeammate(i);

            if (team != null && team.ContainState(CharState.Bind))
            {
                team.ChangeState(CharState.Bind, -round);
                SkillEffectController.GetInstance().ShowReduceBindEffect(BaseSingleton<Battle2DGui>.GetInstance().charIcon[team.TeamIndex].transform.position);
            }
        }
    }

    /// <summary>
    /// Runs on WaitDragEvent: clears queued healing and absorption, the merge flag, the chain bonus
    /// and the resurrection flag, so these count only within one round.
    /// </summary>
    public void StartRound()
    {
        _autoRecover = 0;
        _absorbedDamage = 0;

        _hasMerge = false;
        _chainBonus = 0;
        isResurrectionOccur = false;
    }

    public void EndEnemyAttack()
    {
        _AbsorbDamage();
    }
}

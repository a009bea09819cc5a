/*
 * Keeps the active buffs grouped under integer slots, builds each buff from its state, and passes
 * battle phase signals on to them. The constructor subscribes a fixed set of this manager's
 * methods to static BattleController events, and each of those methods calls the matching On...
 * hook on every stored buff. A single buff leaves its slot through RemoveBuff, which calls OnExit
 * before the entry is dropped. BuffTime.Time buffs count down in Update, and buffs whose timeType
 * is Permanent count down once per EndBuff() pass. SaveData writes every slot and its buffs
 * through Restore, under keys built from the caller's key.
 */
using System;
using System.Collections.Generic;
using AntiCheatTools.ProtectedTypes;
using System.Linq;
using UnityEngine;

/// <summary>
/// Generic over the MonoBehaviour type passed to BaseStageController; the buff logic shown here
/// never uses T.
/// </summary>
public class BaseBuffManager<T> : BaseStageController<T>
where T : MonoBehaviour
{
    /// <summary>
    /// Subscribes at construction, so each instance is wired to the static events as soon as it
    /// exists. StartAttackBonus, StartEnemyHit and SelfResurrection are not subscribed here.
    /// </summary>
    public BaseBuffManager()
    {
        BattleController.NextWaveEvent += NextWave;
        BattleController.StartRoundEvent += StartRound;
        BattleController.ConversationStartWaveEvent += ConversationStartWave;
        BattleController.ConversationEndWaveEvent += ConversationEndWave;
        BattleController.EnemyFirstStrikeEvent += EnemyFirstStrike;
        BattleController.EnemySkillStartEvent += EnemySkillStart;
        BattleController.EnemySkillEndEvent += EnemySkillEnd;
        BattleController.EnemySkillTowerEvent += EnemySkillTower;
        BattleController.WaitDragEvent += WaitDrag;
        BattleController.StartTowerStableEvent += StartTowerStable;
        BattleController.EndTowerStableEvent += EndTowerStable;
        BattleController.StartDragEvent += StartDrag;
        BattleController.EndDragEvent += EndDrag;
        BattleController.StartFeverEvent += StartFever;
        BattleController.EndFeverEvent += EndFever;
        BattleController.StartFeverSkillAttackEvent += StartFeverSkill;
        BattleController.EndFeverSkillAttackEvent += EndFeverSkill;
        BattleController.StartPlayerAttackEvent += StartPlayerAttack;
        BattleController.EndPlayerAttackEvent += EndPlayerAttack;
        BattleController.StartFollowUpAttackEvent += StartFollowUpAttack;
        BattleController.EndFollowUpAttackEvent += EndFollowUpAttack;
        BattleController.StartCounterAttackEvent += StartCounterAttack;
        BattleController.EndCounterAttackEvent += EndCounterAttack;
        BattleController.StartEnemyAttackEvent += StartEnemyAttack;
        BattleController.EndEnemyAttackEvent += EndEnemyAttack;
        BattleController.EndRoundEvent += EndRound;
        // EndBuff names two overloads; the one bound here is whichever matches the event's
        // delegate signature.
        BattleController.EndBuff += EndBuff;
    }

    //移除事件
    protected override void OnDestroy()
    {
        // Must mirror the constructor's list one for one, because a handler left on a static event
        // keeps this instance reachable and still gets invoked.
        BattleController.NextWaveEvent -= NextWave;
        BattleController.StartRoundEvent -= StartRound;
        BattleController.ConversationStartWaveEvent -= ConversationStartWave;
        BattleController.ConversationEndWaveEvent -= ConversationEndWave;
        BattleController.EnemyFirstStrikeEvent -= EnemyFirstStrike;
        BattleController.EnemySkillStartEvent -= EnemySkillStart;
        BattleController.EnemySkillEndEvent -= EnemySkillEnd;
        BattleController.EnemySkillTowerEvent -= EnemySkillTower;
        BattleController.WaitDragEvent -= WaitDrag;
        BattleController.StartTowerStableEvent -= StartTowerStable;
        BattleController.EndTowerStableEvent -= EndTowerStable;
        BattleController.StartDragEvent -= StartDrag;
        BattleController.EndDragEvent -= EndDrag;
        BattleController.StartFeverEvent -= StartFever;
        BattleController.EndFeverEvent -= EndFever;
        BattleController.StartFeverSkillAttackEvent -= StartFeverSkill;
        BattleController.EndFeverSkillAttackEvent -= EndFeverSkill;
        BattleController.StartPlayerAttackEvent -= StartPlayerAttack;
        BattleController.EndPlayerAttackEvent -= EndPlayerAttack;
        BattleController.StartFollowUpAttackEvent -= StartFollowUpAttack;
        BattleController.EndFollowUpAttackEvent -= EndFollowUpAttack;
        BattleController.StartCounterAttackEvent -= StartCounterAttack;
        BattleController.EndCounterAttackEvent -= EndCounterAttack;
        BattleController.StartEnemyAttackEvent -= StartEnemyAttack;
        BattleController.EndEnemyAttackEvent -= EndEnemyAttack;
        BattleController.EndRoundEvent -= EndRound;
        BattleController.EndBuff -= EndBuff;
        base.OnDestroy();
    }

    /// <summary>
    /// 所有Buff的集合
    /// </summary>
    protected Dictionary<int, List<BaseBuff>> _currentBuff = new Dictionary<int, List<BaseBuff>>();

    /// <summary>
    /// 新增Buff.
    /// </summary>
    public virtual BaseBuff AddBuff(int idx, int iconId, BuffState state, BuffType type, float magnitude, float duration, BuffTime timeType, string description, bool isFromEnemy, List<object> parameter = null, bool isFeverBuff = false)
    {
        // Maps the state to its concrete class. Any state not listed, including the floor buff
        // states tested below, gets a plain BaseBuff whose hooks do nothing.
        BaseBuff buff;
        switch (state)
        {
            case BuffState.DoubleBrick: buff = new Buff_DoubleBrick(); break;
            case BuffState.DoubleUpgrade: buff = new Buff_DoubleUpgrade(); break;
            case BuffState.ComboInsert: buff = new Buff_ComboInsert(); break;
            case BuffState.ComboChainInsert: buff = new Buff_ComboChainInsert(); break;
            case BuffState.ComboIncrease: buff = new Buff_ComboIncrease(); break;
            case BuffState.ComboChainDurationIncrease: buff = new Buff_ComboChainDurationIncrease(); break;
            case BuffState.Acceleration: buff = new Buff_Acceleration(); break;
            case BuffState.DropAcceleration: buff = new Buff_DropAcceleration(); break;
            case BuffState.MergeAcceleration: buff = new Buff_MergeAcceleration(); break;
            case BuffState.SelfResurrection: buff = new Buff_SelfResurrection(); break;
            case BuffState.AutoHealByBrickAmount: buff = new Buff_AutoHealByBrickAmount(); break;
            case BuffState.DropIncrease: buff = new Buff_DropIncrease(); break;
            case BuffState.ShareBrick: buff = new Buff_ShareBrick(); break;
            case BuffState.DeathCountDown: buff = new Buff_DeathCountDown(); break;
            case BuffState.BonusDragTime: buff = new Buff_BonusTime(); break;
            default: buff = new BaseBuff(); break;
        }
        // The buff's constructor has already run at this point, and several concrete buffs
        // subscribe to tower or battle events there, before any field below is assigned.
        buff.state = state;
        buff.iconId = iconId;
        buff.buffType = type;
        // The caller's list is stored as given and may be null; buffs that read parameter cast
        // each entry to the exact boxed type they expect.
        buff.parameter = parameter;
        buff.magnitude = magnitude;
        buff.duration = duration;
        buff.timeType = timeType;
        buff.isFromEnemy = isFromEnemy;
        buff.description = description;
        buff.isFeverBuff = isFeverBuff;
        // Every add sets isNewBuff to true and isNewUi to false, replacements included.
        buff.isNewBuff = true;
        buff.isNewUi = false;
        if (_currentBuff.ContainsKey(idx))
        {
            // ContainBuff matches on buffType plus the fever flag, but UpdateBuff matches on state
            // plus the fever flag. So an incoming buff with the same buffType as a stored one but
            // a different state takes the else branch, UpdateBuff replaces nothing, and the buff
            // is appended anyway. ShareBrick-typed buffs and the six floor buff states always
            // stack as separate entries.
            if (!ContainBuff(idx, buff) || buff.buffType == BuffType.ShareBrick ||
                buff.state == BuffState.FloorBuffAttackEnhance || buff.state == BuffState.FloorBuffAttackReduce ||
                buff.state == BuffState.FloorBuffHpEnhance || buff.state == BuffState.FloorBuffHpReduce ||
                buff.state == BuffState.FloorBuffRecoverEnhance || buff.state == BuffState.FloorBuffRecoverReduce)
            {
                _currentBuff[idx].Add(buff);
                buff.OnEnter();
            }
            else
            {
                // Each stored entry with the same state and fever flag gets OnExit and is then
                // overwritten in place by this new object, so it keeps its list position.
                UpdateBuff(idx, buff);
                // List.Contains uses reference equality unless the class overrides Equals, which
                // none of the shown classes do, so the buff is appended only when UpdateBuff
                // replaced nothing.
                if (!_currentBuff[idx].Contains(buff))
                    _currentBuff[idx].Add(buff);
                // OnEnter runs after the old buff's OnExit. Example: replacing a
                // ComboChainDurationIncrease of 0.5 with one of 0.8 takes 0.5 off
                // chainDurationExtend and then adds 0.8.
                buff.OnEnter();
            }
        }
        else
        {
            // A slot seen for the first time is created holding just this buff.
            _currentBuff.Add(idx, new List<BaseBuff>() { buff });
            buff.OnEnter();
        }

        return buff;
    }

    /// <summary>
    /// 檢查是否有存在的Buff
    /// </summary>
    public bool ContainBuff(int idx, BaseBuff buff)
    {
        // Returns false for an unknown slot instead of throwing.
        if (_currentBuff.ContainsKey(idx))
        {
            for (int i = 0; i < _currentBuff[idx].Count; i++)
            {
                // Matches on buffType and the fever flag, not on state or object identity.
                if (_currentBuff[idx][i].buffType == buff.buffType && _currentBuff[idx][i].isFeverBuff == buff.isFeverBuff)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 檢查是否有存在的Buff
    /// </summary>
    public bool ContainBuff(int idx, BuffState buff)
    {
        // This overload matches on state alone and ignores the fever flag.
        if (_currentBuff.ContainsKey(idx))
        {
            for (int i = 0; i < _currentBuff[idx].Count; i++)
            {
                if (_currentBuff[idx][i].state == buff)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 更新Buff
    /// </summary>
    public virtual void UpdateBuff(int idx, BaseBuff newBuff)
    {
        // Indexes the slot directly, so an absent idx throws KeyNotFoundException; AddBuff calls
        // this only after checking the key.
        for (int i = 0; i < _currentBuff[idx].Count; i++)
        {
            if (_currentBuff[idx][i].state == newBuff.state && _currentBuff[idx][i].isFeverBuff == newBuff.isFeverBuff)
            {
                _currentBuff[idx][i].OnExit();
                // Every match is replaced, so several old entries can end up pointing at the same
                // newBuff.
                _currentBuff[idx][i] = newBuff;
            }
        }
    }

    /// <summary>
    /// Buff結束時，通知該Buff.
    /// </summary>
    public virtual void EndBuff(int posPt, int idx)
    {
        // Only calls OnEndBuff; the buff stays in the list until RemoveBuff runs. An index outside
        // the list throws.
        if (_currentBuff.ContainsKey(posPt))
        {
            _currentBuff[posPt][idx].OnEndBuff();
        }
    }

    /// <summary>
    /// 移除Buff
    /// </summary>
    public virtual void RemoveBuff(int posPt, int idx)
    {
        if (_currentBuff.ContainsKey(posPt))
        {
            // OnExit runs while the buff is still stored, so it can unsubscribe and undo its
            // effects first. RemoveAt then shifts each later entry down by one.
            _currentBuff[posPt][idx].OnExit();
            _currentBuff[posPt].RemoveAt(idx);
        }
    }

    /// <summary>
    /// 移除所有Buff
    /// </summary>
    public void RemoveBuffs(int posPt)
    {
        // The debuff effect plays on every call, even when the slot is missing or empty.
        PlayerBuffUiManager.GetInstance().PlayDebuffEffect();
        if (_currentBuff.ContainsKey(posPt))
        {
            int buffCount = _currentBuff[posPt].Count;
            // Walks from the end and hands the UI manager the whole slot list plus each entry's
            // fever flag, once per buff.
            for (int i = buffCount - 1; i >= 0; i--)
            {
                PlayerBuffUiManager.GetInstance().RemoveBuff(_currentBuff[posPt], _currentBuff[posPt][i].isFeverBuff);
            }
            // Unlike RemoveBuff, this drops the buffs without calling OnExit on them.
            _currentBuff[posPt].Clear();
        }
    }

    /// <summary>
    /// 取得指定種類的Buff碼 or null
    /// </summary>
    protected BaseBuff GetBuff(BuffState buffState)
    {
        // Searches the slots in dictionary enumeration order and returns the first buff with this
        // state, or null when there is none.
        foreach (KeyValuePair<int, List<BaseBuff>> buffList in _currentBuff)
        {
            for (int i = 0; i < buffList.Value.Count; i++)
            {
                if (buffList.Value[i].state == buffState)
                {
                    return buffList.Value[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// 存檔
    /// </summary>
    /// <param name="key">設定Key值</param>
    public void SaveData(string key)
    {
        // Slots are numbered by enumeration order, not by their key, so each key is written
        // separately under "de#". Example: key "B" with slots 4 and 7 writes "B[0]de#"=4 and
        // "B[0]da#"=its count, then its buffs under the prefix "B[0]", then the same for slot 7
        // under "B[1]", and finally "Bda#"=2.
        int buffListCount = 0;
        const string parse = "Parse5";
        Restore restore = Restore.GetInstance();
        foreach (KeyValuePair<int, List<BaseBuff>> buffList in _currentBuff)
        {
            restore.AddData(parse, key + "[" + buffListCount + "]de#", buffList.Key);
            restore.AddData(parse, key + "[" + buffListCount + "]da#", buffList.Value.Count);
            for (int i = 0; i < buffList.Value.Count; i++)
            {
                // Each buff writes its own fields and then its SaveParameter extras under this
                // prefix and its list index.
                buffList.Value[i].SaveData(key + "[" + buffListCount + "]", i);
            }
            buffListCount++;
        }
        restore.AddData(parse, key + "da#", buffListCount);
    }

    /// <summary>
    /// Counts down BuffTime.Time buffs by frame time, but only while the battle state is Dragging
    /// or Fever; in any other state they pause.
    /// </summary>
    virtual public void Update()
    {
        if (BaseSingleton<BattleController>.GetInstance().state == BattleState.Dragging || BaseSingleton<BattleController>.GetInstance().state == BattleState.Fever)
        {
            foreach (KeyValuePair<int, List<BaseBuff>> buffList in _currentBuff)
            {
                int currBuffCount = buffList.Value.Count;
                // Iterates backwards so that RemoveAt does not skip the next entry. Only the inner
                // list changes, so the dictionary enumeration stays valid.
                for (int i = currBuffCount - 1; i >= 0; i--)
                {
                    if (buffList.Value[i].timeType == BuffTime.Time)
                    {
                        buffList.Value[i].duration -= Time.deltaTime;
                        // Expiry here goes straight to RemoveBuff, so OnEndBuff is never called.
                        // Example: a duration of 2 at a steady 0.02 s per frame lasts about 100
                        // counted frames. A Time buff starting at 0 or at the default -1 is
                        // removed on its first counted frame.
                        if (buffList.Value[i].duration <= 0)
                            RemoveBuff(buffList.Key, i);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 進入下一波時通知Buff
    /// </summary>
    virtual public void NextWave()
    {
        // Each hook pass like this walks each slot's live list forward and calls the buff's hook.
        foreach (List<BaseBuff> buffList in _currentBuff.Values)
        {
            for (int i = 0; i < buffList.Count; i++)
            {
                buffList[i].OnNextWave();
            }
        }
    }

    virtual public void StartRound()
    {
        foreach (List<BaseBuff> buffList in _currentBuff.Values)
        {
            for (int i = 0; i < buffList.Count; i++)
            {
                buffList[i].OnStartRound();
            }
        }
    }

    virtual public void ConversationStartWave()
    {
        foreach (List<BaseBuff> buffList in _currentBuff.Values)
        {
            for (int i = 0; i < buffList.Count; i++)
            {
                buffList[i].OnConversationStartWave();
            }
        }
    }

    virtual public void ConversationEndWave()
    {
        foreach (List<BaseBuff> buffList in _currentBuff.Values)
        {
            for (int i = 0; i < buffList.Count; i++)
            {
                buffList[i].OnConversationEndWave();
            }
        }
    }

    /// <summary>
    /// 敵人發動先攻的時候
    /// </summary>
    virtual public void EnemyFirstStrike()
    {
        foreach (List<BaseBuff> buffList in _currentBuff.Values)
        {
            for (int i = 0; i < buffList.Count; i++)
            {
                buffList[i].OnEnemyFirstStrike();
            }
        }
    }
    /// <summary>
    /// 敵人發動技能的時候
    /// </summary>
    virtual public void EnemySkillStart()
    {
        foreach (List<BaseBuff> buffList in _currentBuff.Values)
        {
            for (int i = 0; i < buffList.Count; i++)
            {
                buffList[i].OnEnemySkillStart();
            }
        }
    }
    /// <summary>
    /// 敵人技能結束的時候
    /// </summary>
    virtual public void EnemySkillEnd()
    {
        foreach (List<BaseBuff> buffList in _currentBuff.Values)
        {
            for (int i = 0; i < buffList.Count; i++)
            {
                buffList[i].OnEnemySkillEnd();
            }
        }
    }

    /// <summary>
    /// 以回合計算的Buff減少持續時間，歸零時結束並移除。持續時間為-1者不變。
    /// </summary>
    virtual public void EndBuff()
    {
        // Counts down only buffs whose timeType is Permanent, by one unit per call; Time buffs are
        // left to Update.
        foreach (KeyValuePair<int, List<BaseBuff>> buffList in _currentBuff)
        {
            int currBuffCount = buffList.Value.Count;
            for (int i = currBuffCount - 1; i >= 0; i--)
            {
                if (buffList.Value[i].timeType == BuffTime.Permanent)
                {
                    // A duration of exactly -1 never counts down here.
                    if (buffList.Value[i].duration == -1)
                        continue;
                    // Any other duration already at or below zero ends at once, without
                    // OnDurationUpdate.
                    if (buffList.Value[i].duration <= 0)
                    {
                        EndBuff(buffList.Key, i);
                        RemoveBuff(buffList.Key, i);
                    }
                    else
                    {
                        // Example: a duration of 2 drops to 1 and gets OnDurationUpdate on the
                        // first call. On the second call it drops to 0, gets OnDurationUpdate,
                        // then OnEndBuff and OnExit, and is removed. A duration of 0.5 goes to
                        // -0.5 and ends on the first call.
                        buffList.Value[i].duration--;
                        buffList.Value[i].OnDurationUpdate();
                        if (buffList.Value[i].duration <= 0)
                        {
                            // OnEndBuff has to come before RemoveBuff, because it looks the buff
                            // up by index i, and RemoveAt would invalidate that index.
                            EndBuff(buffList.Key, i);
                            RemoveBuff(buffList.Key, i);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// 敵人技能對塔發動時
    /// </summary>
    virtual public void EnemySkillTower()
    {
        foreach (List<BaseBuff> buffList in _currentBuff.Values)
        {
            for (int i = 0; i < buffList.Count; i++)
            {
                buffList[i].OnEnemySkillTower();
            }
        }
    }

    /// <summary>
    /// 在等待拖曳的時候
    /// </summary>
    virtual public void WaitDrag()
    {
        foreach (List<BaseBuff> buffList in _currentBuff.Values)
        {
            for (int i = 0; i < buffList.Count; i++)
            {
                buffList[i].OnWaitDrag();
            }
        }
    }

    /// <summary>
    /// 結束回合的時候
    /// </summary>
    virtual public void EndRound()
    {
        // Same pass as the others, written over key-value pairs; only the lists are used.
        foreach (KeyValuePair<int, List<BaseBuff>> buffList in _currentBuff)
        {
            for (int i = 0; i < buffList.Value.Count; i++)
            {
                buffList.Value[i].OnEndRound();
            }
        }
    }

    /// <summary>
    /// 開始拖曳的時候
    /// </summary>
    virtual public void StartDrag()
    {
        foreach (List<BaseBuff> buffList in _currentBuff.Values)
        {
            for (int i = 0; i < buffList.Count; i++)
            {
                buffList[i].OnStartDrag();
            }
        }
    }

    /// <summary>
    /// 完成拖曳的時候
    /// </summary>
    virtual public void EndDrag()
    {
        foreach (List<BaseBuff> buffList in _currentBuff.Values)
        {
            for (int i = 0; i < buffList.Count; i++)
            {
                buffList[i].OnEndDrag();
            }
        }
    }

    // 狂熱時間開始
    virtual public void StartFever()
    {
        foreach (List<BaseBuff> buffList in _currentBuff.Values)
        {
            for (int i = 0; i < buffList.Count; i++)
            {
                buffList[i].OnStartFever();
            }
        }
    }

    // 狂熱時間結束
    virtual public void EndFever()
    {
        foreach (List<BaseBuff> buffList in _currentBuff.Values)
        {
            for (int i = 0; i < buffList.Count; i++)
            {
                buffList[i].OnEndFever();
            }
        }
    }

    // 塔方塊穩定開始
    virtual public void StartTowerStable()
    {
        foreach (List<BaseBuff> buffList in _currentBuff.Values)
        {
            for (int i = 0; i < buffList.Count; i++)
            {
                buffList[i].OnStartTowerStable();
            }
        }
    }

    // 塔方塊穩定結束
    virtual public void EndTowerStable()
    {
        foreach (List<BaseBuff> buffList in _currentBuff.Values)
        {
            for (int i = 0; i < buffList.Count; i++)
            {
                buffList[i].OnEndTowerStable();
            }
        }
    }

    /// <summary>
    /// 狂熱技能將要攻擊之前
    /// </summary>
    virtual public void StartFeverSkill()
    {
        foreach (List<BaseBuff> buffList in _currentBuff.Values)
        {
            for (int i = 0; i < buffList.Count; i++)
            {
                buffList[i].OnStartFeverSkill();
            }
        }
    }

    /// <summary>
    /// 狂熱技能攻擊結束之後
    /// </summary>
    virtual public void EndFeverSkill()
    {
        foreach (List<BaseBuff> buffList in _currentBuff.Values)
        {
            for (int i = 0; i < buffList.Count; i++)
            {
                buffList[i].OnEndFeverSkill();
            }
        }
    }

    /// <summary>
    /// 玩家攻擊進入判定時，通知相應Buff。
    /// </summary>
    virtual public void StartPlayerAttack()
    {
        foreach (List<BaseBuff> buffList in _currentBuff.Values)
        {
            for (int i = 0; i < buffList.Count; i++)
            {
                buffList[i].OnStartPlayerAttack();
            }
        }
    }

    /// <summary>
    /// 玩家攻擊結束，通知相應Buff。
    /// </summary>
    virtual public void EndPlayerAttack()
    {
        foreach (List<BaseBuff> buffList in _currentBuff.Values)
        {
            for (int i = 0; i < buffList.Count; i++)
            {
                buffList[i].OnEndPlayerAttack();
            }
        }
    }

    /// <summary>
    /// 玩家後續攻擊將要發動時。
    /// </summary>
    virtual public void StartFollowUpAttack()
    {
        foreach (List<BaseBuff> buffList in _currentBuff.Values)
        {
            for (int i = 0; i < buffList.Count; i++)
            {
                buffList[i].OnStartFollowUpAttack();
            }
        }
    }

    /// <summary>
    /// 玩家後續攻擊的判定結束時。
    /// </summary>
    virtual public void EndFollowUpAttack()
    {
        foreach (List<BaseBuff> buffList in _currentBuff.Values)
        {
            for (int i = 0; i < buffList.Count; i++)
            {
                buffList[i].OnEndFollowUpAttack();
            }
        }
    }

    /// <summary>
    /// 當玩家反擊判定即將開始時。
    /// </summary>
    virtual public void StartCounterAttack()
    {
        foreach (List<BaseBuff> buffList in _currentBuff.Values)
        {
            for (int i = 0; i < buffList.Count; i++)
            {
                buffList[i].OnStartCounterAttack();
            }
        }
    }

    /// <summary>
    /// 當玩家反擊判定結束時。
    /// </summary>
    virtual public void EndCounterAttack()
    {
        foreach (List<BaseBuff> buffList in _currentBuff.Values)
        {
            for (int i = 0; i < buffList.Count; i++)
            {
                buffList[i].OnEndCounterAttack();
            }
        }
    }

    /// <summary>
    /// 當敵人進入攻擊流程時，通知相應Buff.
    /// </summary>
    virtual public void StartEnemyAttack()
    {
        foreach (List<BaseBuff> buffList in _currentBuff.Values)
        {
            for (int i = 0; i < buffList.Count; i++)
            {
                buffList[i].OnStartEnemyAttack();
            }
        }
    }

    /// <summary>
    /// 當敵人攻擊結束時，通知相應Buff.
    /// </summary>
    virtual public void EndEnemyAttack()
    {
        foreach (List<BaseBuff> buffList in _currentBuff.Values)
        {
            for (int i = 0; i < buffList.Count; i++)
            {
                buffList[i].OnEndEnemyAttack();
            }
        }
    }

    /// <summary>
    /// 當玩家攻擊產生額外暴擊時。
    /// </summary>
    virtual public void StartAttackBonus()
    {
        // Not subscribed in the constructor; when called, it runs OnAttackBonus on every stored
        // buff.
        foreach (List<BaseBuff> buffList in _currentBuff.Values)
        {
            for (int i = 0; i < buffList.Count; i++)
            {
                buffList[i].OnAttackBonus();
            }
        }
    }

    /// <summary>
    /// 當敵人受到玩家攻擊時 (包含爆擊)
    /// </summary>
    virtual public void StartEnemyHit()
    {
        // Also not subscribed in the constructor; it runs OnEnemyHit on every stored buff.
        foreach (List<BaseBuff> buffList in _currentBuff.Values)
        {
            for (int i = 0; i < buffList.Count; i++)
            {
                buffList[i].OnEnemyHit();
            }
        }
    }

    /// <summary>
    /// Passes the damage through every buff in slot order, each one receiving the previous buff's
    /// result. BaseBuff returns the value unchanged, so with no overriding buff the input comes
    /// back as it was; if one buff lowers 100 to 0, every later buff sees 0.
    /// </summary>
    virtual public int SelfResurrection(int damage, BattleEnemy enemy)
    {
        foreach (List<BaseBuff> buffList in _currentBuff.Values)
        {
            for (int i = 0; i < buffList.Count; i++)
            {
                damage = buffList[i].SelfResurrection(damage, enemy);
            }
        }
        return damage;
    }
}

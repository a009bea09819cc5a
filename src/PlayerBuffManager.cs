/*
 * Keeps the battle buffs in _currentBuff, one list per slot. Every add or remove goes through the
 * base manager and then refreshes that slot's icons in PlayerBuffUiManager. EndRound counts down
 * and expires round-timed buffs. The factor getters combine matching buffs in one of two ways:
 * multipliers are products of magnitudes, 1 when none match; flat bonuses and times are sums, 0
 * when none match.
 */
using System;
using System.Collections.Generic;
using FSTower;

// 索引 -1 為全隊Buff，0~5 為隊員自身的Buff
public class PlayerBuffManager : BaseBuffManager<PlayerBuffManager>
{
    public PlayerBuffManager() : base() { }

    /// <summary>
    /// Adds a buff from the player's side, passing isFromEnemy false, and refreshes the icons of
    /// that slot.
    /// </summary>
    public BaseBuff AddActiveSkillBuff(int idx, int iconId, BuffState state, BuffType type, float magnitude, float duration, BuffTime timeType, string description, List<object> parameter = null, bool isFeverBuff = false)
    {
        BaseBuff buff = base.AddBuff(idx, iconId, state, type, magnitude, duration, timeType, description, false, parameter, isFeverBuff);
        _UpdateUi(idx);
        return buff;
    }

    public BaseBuff AddEnemySkillBuff(int idx, int iconId, BuffState state, BuffType type, float magnitude, int duration, BuffTime timeType, int skillId, List<object> parameter = null, bool isFeverBuff = false)
    {
        string description = string.Empty;
        // If several enemies in the wave share the skill id, the last one found supplies the
        // description; if none match, it stays empty.
        foreach (BattleEnemy enemy in BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic.Values)
        {
            if (enemy != null && enemy.SkillId == skillId)
            {
                description = enemy.enemyData.Skill;
            }
        }
        BaseBuff buff = base.AddBuff(idx, iconId, state, type, magnitude, duration, timeType, description, true, parameter, isFeverBuff);
        _UpdateUi(idx);
        return buff;
    }

    /// <summary>
    /// Passes true for the final base argument, the one that the other add methods fill with
    /// isFeverBuff.
    /// </summary>
    public BaseBuff AddBuff(int idx, int iconId, BuffState state, BuffType type, float magnitude, float duration, BuffTime timeType, string description = "", bool isFromEnemy = false, List<object> parameter = null)
    {
        BaseBuff buff = base.AddBuff(idx, iconId, state, type, magnitude, duration, timeType, description, isFromEnemy, parameter, true);
        _UpdateUi(idx);
        return buff;
    }

    // bufferPercent 為百分比，負值為減益
    public void AddFloorBuff(float bufferPercent, FloorBufferCat cat, FloorBufferType type, List<object> param)
    {
        // Zero counts as an enhancement. For example, -20 picks the reduce state and gives
        // magnitude 1 + (-20 / 100) = 0.8, while 50 gives 1.5.
        bool isEnhance = bufferPercent >= 0;
        BuffState state;
        BuffType buffType;
        switch (type)
        {
            case FloorBufferType.Attack:
                state = isEnhance ? BuffState.FloorBuffAttackEnhance : BuffState.FloorBuffAttackReduce;
                buffType = isEnhance ? BuffType.AttackEnhance : BuffType.AttackReduce;
                break;
            case FloorBufferType.Hp:
                state = isEnhance ? BuffState.FloorBuffHpEnhance : BuffState.FloorBuffHpReduce;
                buffType = BuffType.HpEnhance;
                break;
            default:
                state = isEnhance ? BuffState.FloorBuffRecoverEnhance : BuffState.FloorBuffRecoverReduce;
                buffType = isEnhance ? BuffType.RecoveryEnhance : BuffType.RecoveryReduce;
                break;
        }
        // 系列與角色的參數同為編號：以分類為首項區分
        if (cat == FloorBufferCat.Series || cat == FloorBufferCat.Char)
            param.Insert(0, cat);
        // Floor buffs go to team slot -1 with duration -1 and BuffTime.Permanent, so EndRound
        // never counts them down.
        base.AddBuff(-1, 0, state, buffType, 1 + bufferPercent / 100f, -1, BuffTime.Permanent, string.Empty, false, param);
        _UpdateUi(-1);
    }

    public bool ContainBuff(BuffState state)
    {
        return GetBuff(state) != null;
    }

    public bool ContainFeverBuff()
    {
        // True if any slot holds a buff flagged as a fever buff.
        foreach (List<BaseBuff> buffList in _currentBuff.Values)
        {
            if (buffList.Exists(b => b.isFeverBuff))
            {
                return true;
            }
        }
        return false;
    }

    public void RemoveBuff(BuffState state)
    {
        // Iterates a copy of the keys so the dictionary can change during removal, and walks each
        // list backwards so removing index i leaves the lower indices in place.
        foreach (int key in new List<int>(_currentBuff.Keys))
        {
            for (int i = _currentBuff[key].Count - 1; i >= 0; i--)
            {
                if (_currentBuff[key][i].state == state)
                {
                    RemoveBuff(key, i);
                }
            }
        }
    }

    public override void RemoveBuff(int posPt, int idx)
    {
        // The fever flag is read before the base removal, while the buff is still at idx.
        bool isFeverBuff = _currentBuff.ContainsKey(posPt) && _currentBuff[posPt][idx].isFeverBuff;
        base.RemoveBuff(posPt, idx);
        if (posPt == -1)
        {
            // Only team slot -1 reports the remaining list and the fever flag to the UI; a member
            // slot is refreshed only through _UpdateUi.
            PlayerBuffUiManager.GetInstance().RemoveBuff(_currentBuff[posPt], isFeverBuff);
        }
        _UpdateUi(posPt);
    }

    public void RemoveBuffs()
    {
        foreach (int key in new List<int>(_currentBuff.Keys))
        {
            for (int i = 0; i < _currentBuff[key].Count; i++)
            {
                // OnExit is called on every buff in the slot before the slot is cleared, so each
                // buff can undo its effect.
                _currentBuff[key][i].OnExit();
            }
            RemoveBuffs(key);
            _UpdateUi(key);
        }
    }

    public override void EndRound()
    {
        base.EndRound();
        foreach (int key in new List<int>(_currentBuff.Keys))
        {
            List<BaseBuff> buffList = _currentBuff[key];
            for (int i = buffList.Count - 1; i >= 0; i--)
            {
                // Only round-timed buffs with a finite duration count down; -1 marks a buff that
                // never expires.
                if (buffList[i].timeType != BuffTime.Round || buffList[i].duration == -1)
                    continue;
                if (buffList[i].duration > 0)
                {
                    buffList[i].duration--;
                    buffList[i].OnDurationUpdate();
                }
                // A buff at 1 drops to 0 and ends this round; one already at 0 or below ends
                // without counting down. It is removed right after EndBuff, at the same index.
                if (buffList[i].duration <= 0)
                {
                    EndBuff(key, i);
                    RemoveBuff(key, i);
                }
            }
            _UpdateUi(key);
        }
    }

    public override void EnemySkillEnd()
    {
        base.EnemySkillEnd();
        // Each AutoHeal buff in any slot adds a heal of its magnitude, passed through
        // GameMaths.RoundUp, but only while the team is alive.
        if (!TeamController.GetInstance().IsDead())
        {
            foreach (List<BaseBuff> buffList in _currentBuff.Values)
            {
                for (int i = 0; i < buffList.Count; i++)
                {
                    if (buffList[i].buffType == BuffType.AutoHeal)
                    {
                        TeamController.GetInstance().AssignAutoHeal(GameMaths.RoundUp(buffList[i].magnitude));
                    }
                }
            }
        }
    }

    public MergeEnhancer SkillTrigger(MergeEnhancer mergeEnhancer, int idx)
    {
        // Buffs are skipped in the Fever state. Otherwise each buff of the slot gets the enhancer
        // returned by the previous one, in list order.
        if (BaseSingleton<BattleController>.GetInstance().state != BattleState.Fever && _currentBuff.ContainsKey(idx))
        {
            List<BaseBuff> buffList = _currentBuff[idx];
            for (int i = 0; i < buffList.Count; i++)
            {
                mergeEnhancer = buffList[i].SkillTrigger(mergeEnhancer);
                // Buff_ComboIncrease 只計算在它生效時組成的合成
                if (buffList[i].state == BuffState.ComboIncrease)
                {
                    // If several ComboIncrease buffs apply, the last one in the list is the one
                    // recorded.
                    mergeEnhancer.buffUnderEffect = buffList[i];
                }
            }
        }
        return mergeEnhancer;
    }

    #region Factors

    public float GetHpBuffFactor()
    {
        // Only parameterless team HP buffs count here; a buff with parameters is counted only by
        // the overload whose race, attribute, series or character it lists.
        return _Product(-1, b => _IsHpBuff(b) && (b.parameter == null || b.parameter.Count == 0));
    }

    public float GetHpBuffFactor(RacialType race)
    {
        return _Product(-1, b => _IsHpBuff(b) && _Contains(b, race));
    }

    public float GetHpBuffFactor(AttributeType attribute)
    {
        return _Product(-1, b => _IsHpBuff(b) && _Contains(b, attribute));
    }

    public float GetHpBuffFactorWithSeries(int series)
    {
        return _Product(-1, b => _IsHpBuff(b) && _Contains(b, FloorBufferCat.Series, series));
    }

    public float GetHpBuffFactorWithChar(int monsterId)
    {
        return _Product(-1, b => _IsHpBuff(b) && _Contains(b, FloorBufferCat.Char, monsterId));
    }

    public float GetHpSelfBuffFactor(int teamIndex)
    {
        // SelfParameterEnhance counts in both the HP and the recovery self factors.
        return _Product(teamIndex, b => b.buffType == BuffType.SelfHpEnhance || b.buffType == BuffType.SelfParameterEnhance);
    }

    public float GetFixedHpSelfBuffFactor(int teamIndex)
    {
        // Flat bonuses add up: two buffs of 100 and 50 give 150.
        return _Sum(teamIndex, b => b.buffType == BuffType.SelfFixedHpEnhance || b.buffType == BuffType.SelfFixedParameterEnhance);
    }

    public float GetRecoverBuffFactor()
    {
        return _Product(-1, b => _IsRecoverBuff(b) && (b.parameter == null || b.parameter.Count == 0));
    }

    public float GetRecoverBuffFactor(RacialType race)
    {
        return _Product(-1, b => _IsRecoverBuff(b) && _Contains(b, race));
    }

    public float GetRecoverBuffFactor(AttributeType attribute)
    {
        return _Product(-1, b => _IsRecoverBuff(b) && _Contains(b, attribute));
    }

    public float GetRecoverBuffFactorWithSeries(int series)
    {
        return _Product(-1, b => _IsRecoverBuff(b) && _Contains(b, FloorBufferCat.Series, series));
    }

    public float GetRecoverBuffFactorWithChar(int monsterId)
    {
        return _Product(-1, b => _IsRecoverBuff(b) && _Contains(b, FloorBufferCat.Char, monsterId));
    }

    public float GetRecoverSelfBuffFactor(int teamIndex)
    {
        return _Product(teamIndex, b => b.buffType == BuffType.SelfRecEnhance || b.buffType == BuffType.SelfParameterEnhance);
    }

    public float GetFixedRecoverSelfBuffFactor(int teamIndex)
    {
        return _Sum(teamIndex, b => b.buffType == BuffType.SelfFixedRecEnhance || b.buffType == BuffType.SelfFixedParameterEnhance);
    }

    public float GetDefenseBuffFactor()
    {
        float factor = 1f;
        foreach (int key in _currentBuff.Keys)
        {
            // Each DefenseUp buff in any slot multiplies by (1 - magnitude). Buffs of 0.2 and 0.3
            // give 0.8 × 0.7 = 0.56, and the result never goes below 0.
            factor *= _Product(key, b => b.state == BuffState.DefenseUp, b => 1 - b.magnitude);
        }
        return Math.Max(0f, factor);
    }

    public float GetAttackBuffFactor(TeammateData teammate)
    {
        // A team attack buff counts if it has no parameters or lists any of the teammate's
        // attribute, race, series or character. The result is then multiplied by that teammate's
        // own SelfAttackEnhance buffs.
        return _Product(-1, b => _IsAttackBuff(b) && (b.parameter == null || b.parameter.Count == 0 || _Contains(b, teammate.Attribute) ||
            _Contains(b, teammate.Race) || _Contains(b, FloorBufferCat.Series, teammate.Card.monster.series) || _Contains(b, FloorBufferCat.Char, teammate.Card.monster.id)))
            * _Product(teammate.TeamIndex, b => b.buffType == BuffType.SelfAttackEnhance);
    }

    public float GetFixedAttackSelfBuffFactor(int teamIndex)
    {
        return _Sum(teamIndex, b => b.buffType == BuffType.SelfFixedAttackEnhance);
    }

    public float GetBonusDragTime()
    {
        float time = 0;
        foreach (int key in _currentBuff.Keys)
        {
            // Drag time is summed over every slot, the team slot included.
            time += _Sum(key, b => b.state == BuffState.BonusDragTime);
        }
        return time;
    }

    public float GetMarkBonusFactor(AttributeType attribute)
    {
        // A MarkEnhance buff with no parameters applies to every attribute.
        return _Product(-1, b => b.state == BuffState.MarkEnhance && (b.parameter == null || b.parameter.Count == 0 || _Contains(b, attribute)));
    }

    public float GetBonusMergeTime()
    {
        float time = 0;
        foreach (int key in _currentBuff.Keys)
        {
            time += _Sum(key, b => b.state == BuffState.BonusMergeTime);
        }
        return time;
    }

    public float GetEliminateInsertChance(BlockType type)
    {
        // Sums the magnitudes of team ForcedUpgrade buffs whose parameters list this block type.
        return _Sum(-1, b => b.state == BuffState.ForcedUpgrade && _Contains(b, type));
    }

    #endregion

    private static bool _IsHpBuff(BaseBuff b)
    {
        // FeverBuffParameterEnhance counts as an HP, attack and recovery buff alike.
        return b.state == BuffState.HpEnhance || b.state == BuffState.FeverBuffParameterEnhance ||
            b.state == BuffState.FloorBuffHpEnhance || b.state == BuffState.FloorBuffHpReduce;
    }

    private static bool _IsAttackBuff(BaseBuff b)
    {
        return b.state == BuffState.AttackEnhance || b.state == BuffState.AttackReduce || b.state == BuffState.FeverBuffParameterEnhance ||
            b.state == BuffState.FloorBuffAttackEnhance || b.state == BuffState.FloorBuffAttackReduce;
    }

    private static bool _IsRecoverBuff(BaseBuff b)
    {
        return b.state == BuffState.RecoveryEnhance || b.state == BuffState.RecoveryReduce || b.state == BuffState.FeverBuffParameterEnhance ||
            b.state == BuffState.FloorBuffRecoverEnhance || b.state == BuffState.FloorBuffRecoverReduce;
    }

    private static bool _Contains(BaseBuff b, object value)
    {
        // List.Contains compares with Equals, so a boxed enum matches only the same enum type and
        // value, not an int with the same number.
        return b.parameter != null && b.parameter.Contains(value);
    }

    private static bool _Contains(BaseBuff b, FloorBufferCat cat, int id)
    {
        // Needs both the category and the id in the list, in any position.
        return _Contains(b, cat) && _Contains(b, id);
    }

    /// <summary>
    /// Multiplies each match's magnitude, or value(b) when a selector is given; a missing or empty
    /// slot gives 1.
    /// </summary>
    private float _Product(int idx, Predicate<BaseBuff> match, Func<BaseBuff, float> value = null)
    {
        float factor = 1f;
        if (_currentBuff.ContainsKey(idx))
        {
            foreach (BaseBuff b in _currentBuff[idx])
            {
                if (match(b))
                {
                    factor *= value == null ? b.magnitude : value(b);
                }
            }
        }
        return factor;
    }

    /// <summary>
    /// Adds each match's magnitude; a missing or empty slot gives 0.
    /// </summary>
    private float _Sum(int idx, Predicate<BaseBuff> match)
    {
        float sum = 0f;
        if (_currentBuff.ContainsKey(idx))
        {
            foreach (BaseBuff b in _currentBuff[idx])
            {
                if (match(b))
                {
                    sum += b.magnitude;
                }
            }
        }
        return sum;
    }

    private void _UpdateUi(int idx)
    {
        if (!_currentBuff.ContainsKey(idx))
        {
            return;
        }
        List<BaseBuff> buffList = _currentBuff[idx];
        // The team slot sends its whole list to the UI, while a member slot shows only the last
        // buff in its list and clears its icon when the list is empty.
        if (idx == -1)
        {
            PlayerBuffUiManager.GetInstance().UpdateBuff(buffList);
        }
        else if (buffList.Count > 0)
        {
            PlayerBuffUiManager.GetInstance().SetSelfBuff(idx, buffList[buffList.Count - 1]);
        }
        else
        {
            PlayerBuffUiManager.GetInstance().RemoveSelfBuff(idx);
        }
    }
}

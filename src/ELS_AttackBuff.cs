/*
 * Eliminate skill that grants attack buffs from merges. It listens to the tower's merge-finish
 * event from construction until OnExit, and acts only on merges the manager tagged with this
 * skill. It counts qualifying merges and adds the configured attributes, races and factor to
 * attackBuff. Counting can be per merge or accumulated across merges. When another team member
 * holds the same skill id, the counter lives in the manager so both skills share it. The manager
 * clears attackBuff at each round start and sums it in GetAttackBuff.
 */
using System;
using System.Collections.Generic;

using FSTower;
using UnityEngine;

public class ELS_AttackBuff : BaseEliminateSkill
{
    private List<AttributeType> _attribute;
    private List<RacialType> _race;
    private AntiCheatTools.ProtectedTypes.intProtected _factor;
    private bool _isMatch3;
    private bool _isMatch5;
    private bool _isMainBlock;
    private List<BlockType> _mainBlock;
    private AntiCheatTools.ProtectedTypes.intProtected _comboCount;
    private bool _isAccumulate;
    private AntiCheatTools.ProtectedTypes.intProtected _accumulateCount;

    /// <summary>
    /// Routes to the manager's shared counter when isCombine is set, so reads and writes by both
    /// copies of the skill affect one value.
    /// </summary>
    public int accumulateCount
    {
        get
        {
            if (isCombine)
            {
                return manager.accumulateCount;
            }
            else
            {
                return _accumulateCount;
            }
        }
        set
        {
            if (isCombine)
            {
                manager.accumulateCount = value;
            }
            else
            {
                _accumulateCount = value;
            }
        }
    }

    public ELS_AttackBuff(List<AttributeType> attribute, List<RacialType> race, int factor, bool isMatch3, bool isMatch5, bool isMainBlock, int comboCount, bool isAccumulate)
    {
        _attribute = attribute;
        _race = race;
        _factor = factor;
        _isMatch3 = isMatch3;
        _isMatch5 = isMatch5;
        _isMainBlock = isMainBlock;
        _comboCount = comboCount;
        _isAccumulate = isAccumulate;
        _accumulateCount = 0;

        eliminateSkillType = 1;
        eliminateSkillIcon = 1;
        eliminateSkillBonus = 1;
        BaseSingleton<FSTower.FSTowerController>.GetInstance().MergeFinishEvent += _MergeFinish;
    }

    public override void OnExit()
    {
        BaseSingleton<FSTower.FSTowerController>.GetInstance().MergeFinishEvent -= _MergeFinish;
    }

    /// <summary>
    /// Recomputes the main block list and the combine flag each round, so both depend on the owner
    /// and on the skills already in the manager.
    /// </summary>
    public override void OnStartRound()
    {
        if (_isMainBlock)
        {
            _mainBlock = GameUtils.AttributeTypeToBlockType(owner.Attribute);
        }
        if (manager.isContainSameSkill(this))
        {
            isCombine = true;
        }
        else
        {
            isCombine = false;
        }
    }

    private void _MergeFinish(object sender, MergeFinishEventArgs e)
    {
        // Only merges tagged with this skill count; the tag is set in
        // EliminateSkillManager.SkillTrigger.
        if (e.eliminateSkillUnderEffect == this)
        {
            if (BaseSingleton<BattleController>.GetInstance().state != BattleState.Fever)
            {
                if (_isMatch3)
                {
                    // With _isMainBlock unset any block qualifies; otherwise the merge's main
                    // block must be in the list built from the owner's attribute.
                    if (!_isMainBlock || _mainBlock.Contains(e.mainBlockType))
                    {
                        if (!_isAccumulate)
                        {
                            if (e.mainBlockCount >= 3)
                            {
                                _AddAttackBuff(e.removedPosition);
                            }
                        }
                        else
                        {

                            // Example: a counter of 2 plus a 4-block merge gives 6, which grants
                            // two buffs and leaves 0. The match-3, match-5 and combo modes all use
                            // this same counter.
                            accumulateCount += e.mainBlockCount;
                            while (accumulateCount >= 3)
                            {
                                _AddAttackBuff(e.removedPosition);
                                accumulateCount -= 3;
                            }
                        }
                    }
                }

                if (_isMatch5)
                {
                    if (!_isMainBlock || _mainBlock.Contains(e.mainBlockType))
                    {
                        if (!_isAccumulate)
                        {
                            if (e.mainBlockCount >= 5)
                            {
                                _AddAttackBuff(e.removedPosition);
                            }
                        }
                        else
                        {
                            accumulateCount += e.mainBlockCount;
                            while (accumulateCount >= 5)
                            {
                                _AddAttackBuff(e.removedPosition);
                                accumulateCount -= 5;
                            }
                        }
                    }
                }

                // Counts merges, not blocks: every _comboCount qualifying merges grant one buff.
                if (_comboCount > 0)
                {
                    if (!_isMainBlock || _mainBlock.Contains(e.mainBlockType))
                    {
                        accumulateCount++;
                        while (accumulateCount >= _comboCount)
                        {
                            _AddAttackBuff(e.removedPosition);
                            accumulateCount -= (int)_comboCount;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each grant appends the attribute and race lists again and adds _factor, so three grants with
    /// factor 10 give a buff of 30. Repeated list entries do not change GetAttackBuff, which only
    /// tests membership.
    /// </summary>
    private void _AddAttackBuff(Vector3 removedPosition)
    {
        if (_attribute != null)
        {
            for (int i = 0; i < _attribute.Count; i++)
            {
                attackBuff.attribute.Add(_attribute[i]);
            }
        }
        if (_race != null)
        {
            for (int i = 0; i < _race.Count; i++)
            {
                attackBuff.race.Add(_race[i]);
            }
        }
        attackBuff.buff += (int)_factor;
    }

    /// <summary>
    /// Saves the private field, not the property; the manager saves its shared counter itself.
    /// </summary>
    public override void SaveParameter(string key)
    {
        base.SaveParameter(key);
        Restore.GetInstance().AddData("Parse5", key + "kg#", (int)_accumulateCount, false);
    }

    public override void LoadParameter(string key)
    {
        base.LoadParameter(key);
        _accumulateCount = Restore.GetInstance().LoadData<int>("Parse5", key + "kg#", null);
    }
}

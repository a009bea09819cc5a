/*
 * Generic per-stage manager that holds the active skills and relays battle phase events to them.
 * The constructor subscribes one handler per BattleController event, and OnDestroy removes the
 * same handlers, so the two lists must be kept in step. Each handler walks _currentSkillList and
 * calls the matching BaseSkill hook; EndRound then ages the skills and drops expired ones.
 * AddSkill and RemoveSkill wrap list changes with OnEnter and OnExit. The Get...List helpers turn
 * skill parameter arrays into enum lists, skipping CardActiveSkill.NULL_VALUE entries.
 */
using System.Collections.Generic;
using AntiCheatTools.ProtectedTypes;
using UnityEngine;

public class BaseSkillManager<T> : BaseStageController<T> where T : MonoBehaviour
{
    /// <summary>
    /// Skills that receive events, in the order they were added; AddSkill does no duplicate check,
    /// so a skill can appear twice.
    /// </summary>
    protected List<BaseSkill> _currentSkillList = new List<BaseSkill>();

    public BaseSkillManager()
    {
        // RestoreEvent and StartRoundEvent both run StartRound, so a restore replays the
        // round-start hooks of every current skill.
        BattleController.RestoreEvent += StartRound;
        BattleController.NextWaveEvent += NextWave;
        BattleController.StartRoundEvent += StartRound;
        BattleController.EnemyFirstStrikeEvent += EnemyFirstStrike;
        BattleController.EnemySkillStartEvent += EnemySkillStart;
        BattleController.EnemySkillEndEvent += EnemySkillEnd;
        BattleController.EnemySkillTowerEvent += EnemySkillTower;
        BattleController.WaitDragEvent += WaitDrag;
        BattleController.StartDragEvent += StartDrag;
        BattleController.EndDragEvent += EndDrag;
        BattleController.StartFeverEvent += StartFever;
        BattleController.EndFeverEvent += EndFever;
        BattleController.StartTowerStableEvent += StartTowerStable;
        BattleController.EndTowerStableEvent += EndTowerStable;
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
    }

    /// <summary>
    /// Must remove exactly the handlers added in the constructor; a handler left on these static
    /// events would keep this manager referenced and still called after destruction.
    /// </summary>
    private void OnDestroy()
    {
        BattleController.RestoreEvent -= StartRound;
        BattleController.NextWaveEvent -= NextWave;
        BattleController.StartRoundEvent -= StartRound;
        BattleController.EnemyFirstStrikeEvent -= EnemyFirstStrike;
        BattleController.EnemySkillStartEvent -= EnemySkillStart;
        BattleController.EnemySkillEndEvent -= EnemySkillEnd;
        BattleController.EnemySkillTowerEvent -= EnemySkillTower;
        BattleController.WaitDragEvent -= WaitDrag;
        BattleController.StartDragEvent -= StartDrag;
        BattleController.EndDragEvent -= EndDrag;
        BattleController.StartFeverEvent -= StartFever;
        BattleController.EndFeverEvent -= EndFever;
        BattleController.StartTowerStableEvent -= StartTowerStable;
        BattleController.EndTowerStableEvent -= EndTowerStable;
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
        base.OnDestroy();
    }

    public void AddSkill(BaseSkill skill)
    {
        // OnEnter runs before the skill is added, so the skill is not yet in the list while
        // OnEnter executes.
        skill.OnEnter();
        _currentSkillList.Add(skill);
    }

    public void RemoveSkill(BaseSkill skill)
    {
        // OnExit runs first; List.Remove then drops only the first matching entry and does nothing
        // if the skill is absent.
        skill.OnExit();
        _currentSkillList.Remove(skill);
    }

    public void RunCoroutine(System.Collections.IEnumerator routine)
    {
        // BaseSkill is a plain class, so skills start coroutines through this component.
        StartCoroutine(routine);
    }

    /// <summary>
    /// Turns float parameters into block types by truncating each one to int and casting it,
    /// dropping NULL_VALUE entries. Example: 3, NULL_VALUE, 5 gives block types 3 and 5. Returns
    /// null for a null array or for one that holds nothing but NULL_VALUE, so callers never get an
    /// empty list.
    /// </summary>
    public List<BlockType> GetBlockTypeList(floatProtected[] param)
    {
        if (param != null)
        {
            // Works on a copy, so removing entries leaves the caller's array untouched.
            List<floatProtected> list = param.ToList();
            List<BlockType> list2 = new List<BlockType>();
            for (int i = 0; i < list.Count; i++)
            {
                if ((float)list[i] == CardActiveSkill.NULL_VALUE)
                {
                    list.RemoveAt(i);
                    // Steps back so the element that shifted into slot i is checked next.
                    i--;
                    continue;
                }
                list2.Add((BlockType)(int)(float)list[i]);
            }
            // list keeps only the non-null entries, so its count equals list2's count.
            if (list.Count == 0)
            {
                return null;
            }
            return list2;
        }
        return null;
    }

    /// <summary>
    /// Same conversion as GetBlockTypeList, producing attribute types.
    /// </summary>
    public List<AttributeType> GetAttributeTypeList(floatProtected[] param)
    {
        if (param != null)
        {
            List<floatProtected> list = param.ToList();
            List<AttributeType> list2 = new List<AttributeType>();
            for (int i = 0; i < list.Count; i++)
            {
                if ((float)list[i] == CardActiveSkill.NULL_VALUE)
                {
                    list.RemoveAt(i);
                    i--;
                    continue;
                }
                list2.Add((AttributeType)(int)(float)list[i]);
            }
            if (list.Count == 0)
            {
                return null;
            }
            return list2;
        }
        return null;
    }

    /// <summary>
    /// Same conversion again, producing racial types.
    /// </summary>
    public List<RacialType> GetRacialTypeList(floatProtected[] param)
    {
        if (param != null)
        {
            List<floatProtected> list = param.ToList();
            List<RacialType> list2 = new List<RacialType>();
            for (int i = 0; i < list.Count; i++)
            {
                if ((float)list[i] == CardActiveSkill.NULL_VALUE)
                {
                    list.RemoveAt(i);
                    i--;
                    continue;
                }
                list2.Add((RacialType)(int)(float)list[i]);
            }
            if (list.Count == 0)
            {
                return null;
            }
            return list2;
        }
        return null;
    }

    public bool GetBool(floatProtected param)
    {
        // Only exactly 0 maps to false; values such as 0.5 or -1 give true.
        if ((float)param == 0)
        {
            return false;
        }
        return true;
    }

    public virtual void Update()
    {
        // Count is re-read on every pass, so a skill appended during this loop also receives the
        // call.
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            _currentSkillList[i].OnUpdate();
        }
    }

    public virtual void NextWave()
    {
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            _currentSkillList[i].OnNextWave();
        }
    }

    public virtual void StartRound()
    {
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            _currentSkillList[i].OnStartRound();
        }
    }

    public virtual void EnemyFirstStrike()
    {
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            _currentSkillList[i].OnEnemyFirstStrike();
        }
    }

    public virtual void EnemySkillStart()
    {
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            _currentSkillList[i].OnEnemySkillStart();
        }
    }

    public virtual void EnemySkillEnd()
    {
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            _currentSkillList[i].OnEnemySkillEnd();
        }
    }

    public virtual void EnemySkillTower()
    {
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            _currentSkillList[i].OnEnemySkillTower();
        }
    }

    public virtual void WaitDrag()
    {
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            _currentSkillList[i].OnWaitDrag();
        }
    }

    public virtual void EndRound()
    {
        // Every skill gets OnEndRound before aging, so a skill that expires now still sees its
        // last round end, followed by OnExit.
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            _currentSkillList[i].OnEndRound();
        }
        RemoveSkills();
    }

    /// <summary>
    /// Decrements each skill's turns and removes those below zero. Example: turns 1 becomes 0 and
    /// the skill stays; at the next round end it becomes -1 and is removed.
    /// </summary>
    protected virtual void RemoveSkills()
    {
        // Expired skills are collected first because RemoveSkill shrinks _currentSkillList, and
        // removing while indexing forward would skip the next skill.
        List<BaseSkill> list = new List<BaseSkill>();
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            BaseSkill baseSkill = _currentSkillList[i];
            baseSkill.turns--;
            if (baseSkill.turns < 0)
            {
                list.Add(baseSkill);
            }
        }
        for (int j = 0; j < list.Count; j++)
        {
            RemoveSkill(list[j]);
        }
    }

    public virtual void StartDrag()
    {
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            _currentSkillList[i].OnStartDrag();
        }
    }

    public virtual void EndDrag()
    {
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            _currentSkillList[i].OnEndDrag();
        }
    }

    public virtual void StartFever()
    {
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            _currentSkillList[i].OnStartFever();
        }
    }

    public virtual void EndFever()
    {
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            _currentSkillList[i].OnEndFever();
        }
    }

    public virtual void StartTowerStable()
    {
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            _currentSkillList[i].OnStartTowerStable();
        }
    }

    public virtual void EndTowerStable()
    {
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            _currentSkillList[i].OnEndTowerStable();
        }
    }

    public virtual void StartFeverSkill()
    {
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            _currentSkillList[i].OnStartFeverSkill();
        }
    }

    public virtual void EndFeverSkill()
    {
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            _currentSkillList[i].OnEndFeverSkill();
        }
    }

    public virtual void StartPlayerAttack()
    {
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            _currentSkillList[i].OnStartPlayerAttack();
        }
    }

    public virtual void EndPlayerAttack()
    {
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            _currentSkillList[i].OnEndPlayerAttack();
        }
    }

    public virtual void StartFollowUpAttack()
    {
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            _currentSkillList[i].OnStartFollowUpAttack();
        }
    }

    public virtual void EndFollowUpAttack()
    {
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            _currentSkillList[i].OnEndFollowUpAttack();
        }
    }

    public virtual void StartCounterAttack()
    {
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            _currentSkillList[i].OnStartCounterAttack();
        }
    }

    public virtual void EndCounterAttack()
    {
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            _currentSkillList[i].OnEndCounterAttack();
        }
    }

    public virtual void StartEnemyAttack()
    {
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            _currentSkillList[i].OnStartEnemyAttack();
        }
    }

    public virtual void EndEnemyAttack()
    {
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            _currentSkillList[i].OnEndEnemyAttack();
        }
    }

    /// <summary>
    /// No BattleController event is hooked to this method in the constructor, so it runs only when
    /// called directly.
    /// </summary>
    public virtual void StartAttackBonus()
    {
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            _currentSkillList[i].OnAttackBonus();
        }
    }
}

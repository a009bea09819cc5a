/*
 * Builds and drives enemy skills for a battle. Skill parameters live in the static skillParams
 * table, which SaveData persists through Restore as one serialized list and which is reloaded when
 * a skill is created while the table is empty. UpdateEnemyData attaches a newly built skill to an
 * enemy and registers it. The phase methods run each registered skill's hook in turn, then advance
 * BattleController's state only if it still matches the phase. Per-skill parameters are saved and
 * loaded under keys built from the owner's position, and skills of dead or missing owners are
 * dropped on cleanup and on wave change.
 */
using System.Collections.Generic;
using ProtectedTypes = AntiCheatTools.ProtectedTypes;

public class EnemySkillManager : BaseSkillManager<EnemySkillManager>
{
    private const string SAVE_KEY = "qa#";
    private const string PARAM_KEY = "cs#";

    /// <summary>
    /// Static, so it outlives any one manager; CreateSkill treats an empty table as not yet loaded.
    /// </summary>
    public static Dictionary<int, EnemySkillData> skillParams = new Dictionary<int, EnemySkillData>();

    public EnemySkillManager() : base() { }

    public static void SaveData(string key)
    {
        List<JSONData.EnemySkillData> list = new List<JSONData.EnemySkillData>();
        foreach (EnemySkillData data in skillParams.Values)
        {
            // Each entry is flattened to its JSON form, turning the protected parameter rows into
            // plain floats through ToFloats.
            list.Add(new JSONData.EnemySkillData() { id = data.id, iconId = data.iconId, typeId = data.typeId, category = data.category, param = data.param.ToFloats() });
        }
        // The whole list goes under one key, and the Parse4 group is saved right away.
        Restore.GetInstance().AddData("Parse4", key, ObjectSerializer.SerializeObject(list));
        Restore.GetInstance().SaveData("Parse4");
    }

    private static void _LoadData(string key)
    {
        List<JSONData.EnemySkillData> list = ObjectSerializer.DeserializeObject<List<JSONData.EnemySkillData>>(Restore.GetInstance().LoadData<string>("Parse4", key, null));
        // When nothing deserializes, the table is left as it was.
        if (list != null)
        {
            APIReturnProcessHelper.EnemySkillData(list.ToArray());
        }
    }

    public void testing()
    {
    }

    public override void EnemyFirstStrike()
    {
        StartCoroutine(_RunThen(skill => skill.OnEnemyFirstStrike(), BattleState.EnemyFirstStrike, BattleState.EnemySkill));
    }

    public override void EnemySkillStart()
    {
        StartCoroutine(_RunThen(skill => skill.OnEnemySkillStart(), BattleState.EnemySkill, BattleState.StartRound));
    }

    public override void EnemySkillTower()
    {
        StartCoroutine(_RunThen(skill => skill.OnEnemySkillTower(), BattleState.EnemySkillTower, BattleState.WaitDrag));
    }

    public override void StartCounterAttack()
    {
        StartCoroutine(_RunThen(skill => skill.OnStartCounterAttack(), BattleState.CounterAttack, BattleState.EnemyAttack));
    }

    private System.Collections.IEnumerator _RunThen(System.Func<BaseSkill, UnityEngine.WaitForSeconds> phase, BattleState state, BattleState next)
    {
        // Iterates over a copy so skills added or removed while a phase waits do not disturb the
        // loop.
        List<BaseSkill> skills = new List<BaseSkill>(_currentSkillList);
        for (int i = 0; i < skills.Count; i++)
        {
            // Each hook's WaitForSeconds is awaited before the next skill runs, so skills act one
            // after another.
            yield return phase(skills[i]);
        }
        BattleController battle = BaseSingleton<BattleController>.GetInstance();
        // The state advances only if nothing changed it during the waits: EnemySkillStart moves
        // EnemySkill to StartRound but leaves any other state alone.
        if (battle.state == state)
        {
            battle.state = next;
        }
    }

    public BattleEnemy UpdateEnemyData(BattleEnemy enemy)
    {
        // The skill is built and attached before OnUpdateEnemyData runs, and the enemy that call
        // returns becomes the result.
        BaseEnemySkill skill = CreateSkill(enemy);
        enemy.skill = skill;
        AddSkill(skill);
        return skill.OnUpdateEnemyData();
    }

    // 分類號碼的對照表不在原始碼中：依 ES_*.cs 再 FS_Get.cs 的類別次序編號。
    private BaseEnemySkill CreateSkill(BattleEnemy enemy)
    {
        if (skillParams.Count == 0)
        {
            // Loads saved parameters under SAVE_KEY only when the table is empty.
            _LoadData(SAVE_KEY);
        }
        EnemySkillData data;
        // An unknown skill id leaves data null, giving no parameters, icon 0 and category 0, which
        // falls through to ES_NoSkill.
        skillParams.TryGetValue(enemy.SkillId, out data);
        ProtectedTypes.floatProtected[][] p = data != null ? data.param : new ProtectedTypes.floatProtected[0][];
        // f reads the first value of parameter row i, or def when the row is missing or empty, and
        // l returns the whole row or null; with rows [[3],[]], f(0,1) is 3 while f(1,1) and f(2,1)
        // are 1.
        System.Func<int, float, float> f = (i, def) => i < p.Length && p[i] != null && p[i].Length > 0 ? (float)p[i][0] : def;
        System.Func<int, ProtectedTypes.floatProtected[]> l = i => i < p.Length ? p[i] : null;
        BaseEnemySkill skill;
        // Each category picks a skill class and reads its constructor arguments by row position;
        // booleans are read as nonzero floats and enums and counts as floats cast to int, so 1.7
        // becomes 1.
        switch (data != null ? data.category : 0)
        {
            case 1: skill = new ES_AttackBoostByAttribute(GetAttributeTypeList(l(0)), f(1, 1), f(2, 0) != 0); break;
            case 2: skill = new ES_AttackBoostByBrickAmount(GetBlockTypeList(l(0)), f(1, 0)); break;
            case 3: skill = new ES_AttackBoostByRace(GetRacialTypeList(l(0)), f(1, 1), f(2, 0) != 0); break;
            case 4: skill = new ES_AttackBoostByRaceAmount(f(0, 1)); break;
            case 5: skill = new ES_AttackReduce(f(0, 0), (int)f(1, 1), (int)f(2, 1), (BuffTime)(int)f(3, 0), f(4, 0) != 0); break;
            case 6: skill = new ES_AttackUpByHp((int)f(0, 1)); break;
            case 7: skill = new ES_AttributeAbsorbShield((BlockType)(int)f(0, 0), (int)f(1, 0), (int)f(2, 0), (int)f(3, 0)); break;
            case 8: skill = new ES_AttributeAmountShield((BlockType)(int)f(0, 0), (int)f(1, 0)); break;
            case 9: skill = new ES_AttributeAttackAmountShield((int)f(0, 0)); break;
            case 10: skill = new ES_AttributeReduceShield(GetAttributeTypeList(l(0)), f(1, 1), f(2, 0) != 0); break;
            case 11: skill = new ES_Bind((int)f(0, 1), (int)f(1, 1), (int)f(2, 1), (int)f(3, 1), GetAttributeTypeList(l(4)), GetRacialTypeList(l(5))); break;
            case 12: skill = new ES_BindActiveSkill((int)f(0, 1), (int)f(1, 1), (int)f(2, 1), (int)f(3, 1), GetAttributeTypeList(l(4)), GetRacialTypeList(l(5)), _GetIntArray(l(6))); break;
            case 13: skill = new ES_BindEliminateSkill(); break;
            case 14: skill = new ES_BrickChangeByBrickAmount(GetBlockTypeList(l(0)), GetBlockTypeList(l(1)), (int)f(2, 0), f(3, 0) != 0); break;
            case 15: skill = new ES_BrickChangeByType(GetBlockTypeList(l(0)), GetBlockTypeList(l(1)), f(2, 0) != 0); break;
            case 16: skill = new ES_BrickChangeRandom((BlockType)(int)f(0, 0), f(1, 0) != 0); break;
            case 17: skill = new ES_BrickChangeRandomUponDrag((BlockType)(int)f(0, 0), (EnemySkillReactionType)(int)f(1, 0), f(2, 0)); break;
            case 18: skill = new ES_ComboChainShield((int)f(0, 0), f(1, 1) != 0); break;
            case 19: skill = new ES_ComboShield((int)f(0, 0), f(1, 1) != 0, f(2, 0) != 0, (int)f(3, BaseSkill.MAX_TURNS), f(4, 0) != 0); break;
            case 20: skill = new ES_ConsumeBrickByBrickAmount(GetBlockTypeList(l(0)), GetBlockTypeList(l(1)), (int)f(2, 0), f(3, 0) != 0); break;
            case 21: skill = new ES_CounterAttack(f(0, 0)); break;
            case 22: skill = new ES_DamageOnDeath(); break;
            case 23: skill = new ES_DeathCountdown((int)f(0, 0), (int)f(1, 1), f(2, 1) != 0); break;
            case 24: skill = new ES_Debuff(); break;
            case 25: skill = new ES_DefenseUpByBrickAmount(GetBlockTypeList(l(0)), f(1, 0)); break;
            case 26: skill = new ES_DowngradeBrick((int)f(0, 1), f(1, 0) != 0); break;
            case 27: skill = new ES_DropAcceleration(f(0, 1)); break;
            case 28: skill = new ES_DropRateDuringELS(GetBlockTypeList(l(0)), (int)f(1, 0)); break;
            case 29: skill = new ES_EffectShield(); break;
            case 30: skill = new ES_EliminateSkillDurationReduce(f(0, 1)); break;
            case 31: skill = new ES_FirstStrike((int)f(0, 0)); break;
            case 32: skill = new ES_FixedDamage(f(0, 0)); break;
            case 33: skill = new ES_FixedDamageByBrickAmount(GetBlockTypeList(l(0)), f(1, 0), f(2, 0), f(3, 0) != 0, f(4, 0) != 0); break;
            case 34: skill = new ES_Heal((int)f(0, 0), f(1, 0) != 0); break;
            case 35: skill = new ES_HideBlock(f(0, 0)); break;
            case 36: skill = new ES_HpBoostByAttribute(GetAttributeTypeList(l(0)), f(1, 1), f(2, 0) != 0); break;
            case 37: skill = new ES_HpBoostByAttributeAmount(f(0, 1)); break;
            case 38: skill = new ES_HpBoostByRace(GetRacialTypeList(l(0)), f(1, 1), f(2, 0) != 0); break;
            case 39: skill = new ES_HpBoostByRaceAmount(f(0, 1)); break;
            case 40: skill = new ES_IgnoreDefenseUp((int)f(0, 9999999)); break;
            case 41: skill = new ES_ImmuneDamageBeforeAttack(); break;
            case 42: skill = new ES_ImmuneMultitudeAttack(); break;
            case 43: skill = new ES_ImmuneSingleAttack(); break;
            case 44: skill = new ES_IncreaseCd(GetRacialTypeList(l(0)), f(1, 0) != 0); break;
            case 45: skill = new ES_MultiHit((int)f(0, 1)); break;
            case 46: skill = new ES_MultiHitByBrickAmount(GetBlockTypeList(l(0)), (int)f(1, 1)); break;
            case 47: skill = new ES_PercentageShield(f(0, 0), f(1, 0) != 0); break;
            case 48: skill = new ES_Poison(f(0, 0)); break;
            case 49: skill = new ES_RecoveryReduce(f(0, 0), (int)f(1, 1), (BuffTime)(int)f(2, 0), f(3, 0) != 0); break;
            case 50: skill = new ES_RecoveryShield((int)f(0, 0)); break;
            case 51: skill = new ES_ResetCd(GetRacialTypeList(l(0)), f(1, 0) != 0); break;
            case 52: skill = new ES_ResetCdRandom((int)f(0, 0)); break;
            case 53: skill = new ES_TimerReduce(f(0, 0)); break;
            default: skill = new ES_NoSkill(); break;
        }
        // Set after construction, so every branch, ES_NoSkill included, gets its id, icon, owner
        // and this manager.
        skill.id = enemy.SkillId;
        skill.enemySkillIcon = data != null ? data.iconId : 0;
        skill.owner = enemy;
        skill.manager = this;
        return skill;
    }

    private int[] _GetIntArray(ProtectedTypes.floatProtected[] param)
    {
        if (param == null)
        {
            return null;
        }
        int[] result = new int[param.Length];
        for (int i = 0; i < param.Length; i++)
        {
            // Each protected value is converted to float and then truncated toward zero, so 2.9
            // gives 2; a null row gives null.
            result[i] = (int)(float)param[i];
        }
        return result;
    }

    public bool CheckSameSkill(int id)
    {
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            BaseEnemySkill skill = (BaseEnemySkill)_currentSkillList[i];
            // Skills of dead or ownerless enemies are ignored.
            if (skill.id == id && skill.owner != null && !skill.owner.IsDead)
            {
                return true;
            }
        }
        return false;
    }

    public void OnActivateEliminateSkill()
    {
        // Broadcasts to every registered skill in list order.
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            ((BaseEnemySkill)_currentSkillList[i]).OnActivateEliminateSkill();
        }
    }

    public void OnDeactivateEliminateSkill()
    {
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            ((BaseEnemySkill)_currentSkillList[i]).OnDeactivateEliminateSkill();
        }
    }

    public void OnPlayerExtraHeal(int amount)
    {
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            ((BaseEnemySkill)_currentSkillList[i]).OnPlayerExtraHeal(amount);
        }
    }

    public void LoadParameter()
    {
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            BaseEnemySkill skill = (BaseEnemySkill)_currentSkillList[i];
            // Keys join PARAM_KEY with the owner's position in brackets, so position 2 gives
            // cs#[2]; saving and loading must see the same positions.
            skill.LoadParameter(PARAM_KEY + "[" + skill.owner.PositionIndex + "]");
        }
    }

    public void SaveParameter()
    {
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            BaseEnemySkill skill = (BaseEnemySkill)_currentSkillList[i];
            skill.SaveParameter(PARAM_KEY + "[" + skill.owner.PositionIndex + "]");
        }
    }

    protected override void RemoveSkills()
    {
        // After the base cleanup, skills whose owner died or is missing are also dropped.
        base.RemoveSkills();
        _RemoveDeadEnemySkills();
    }

    public override void NextWave()
    {
        base.NextWave();
        _RemoveDeadEnemySkills();
    }

    private void _RemoveDeadEnemySkills()
    {
        // Walks backwards so removals from the list leave unvisited indices in place.
        for (int i = _currentSkillList.Count - 1; i >= 0; i--)
        {
            BattleEnemy owner = ((BaseEnemySkill)_currentSkillList[i]).owner;
            if (owner == null || owner.IsDead)
            {
                RemoveSkill(_currentSkillList[i]);
            }
        }
    }
}

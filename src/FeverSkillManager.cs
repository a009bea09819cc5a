/*
 * Builds and tracks the team's fever skills. The static skillParams table maps ids to
 * configuration, and SaveData writes that table to storage. CreateSkill turns an id into a
 * concrete skill chosen by category and registers it. The getters read the first skill's icon and
 * the total defense buff. Defense buffs are zeroed at round start unless a fever buff is active.
 */
using System.Collections.Generic;
using ProtectedTypes = AntiCheatTools.ProtectedTypes;

public class FeverSkillManager : BaseSkillManager<FeverSkillManager>
{
    public static Dictionary<int, FeverSkillData> skillParams = new Dictionary<int, FeverSkillData>();

    public bool containBuff = true;

    public FeverSkillManager() : base() { }

    /// <summary>
    /// Turns each entry into a JSONData record with its params flattened by ToFloats, serializes
    /// the list, stores it under key in the "Parse4" data and saves that data.
    /// </summary>
    public static void SaveData(string key)
    {
        List<JSONData.FeverSkillData> list = new List<JSONData.FeverSkillData>();
        foreach (FeverSkillData data in skillParams.Values)
        {
            list.Add(new JSONData.FeverSkillData() { id = data.id, iconId = data.iconId, typeId = data.typeId, feverSkillCat = (FeverSkillCategory)data.category, param = data.param.ToFloats() });
        }
        Restore.GetInstance().AddData("Parse4", key, ObjectSerializer.SerializeObject(list));
        Restore.GetInstance().SaveData("Parse4");
    }

    // 分類號碼的對照表不在原始碼中：依 Skills.cs 中 FS_* 類別的次序編號。
    public BaseFeverSkill CreateSkill(int id)
    {
        // Loads the table on first use. If the id is still unknown, data stays null, category 0
        // selects FS_NoSkill and the icon is 0.
        if (skillParams.Count == 0)
        {
            MonsterDB.LoadFeverSkillsData();
        }
        FeverSkillData data;
        skillParams.TryGetValue(id, out data);
        ProtectedTypes.floatProtected[][] param = data != null ? data.param : null;
        BaseFeverSkill skill;
        // Most categories take the first value of each param row; categories 2 and 3 pass the
        // whole first row as a type list. For example, category 4 reads param[0][0], param[1][0]
        // and param[2][0], the last as a BuffTime.
        switch (data != null ? data.category : 0)
        {
            case 1:
                skill = new FS_AttackAll((AttributeType)(int)param[0][0], (int)param[1][0]);
                break;
            case 2:
                skill = new FS_AttackBoostByAttribute(GetAttributeTypeList(param[0]), param[1][0], param[2][0], (BuffTime)(int)param[3][0]);
                break;
            case 3:
                skill = new FS_AttackBoostByRace(GetRacialTypeList(param[0]), param[1][0], param[2][0], (BuffTime)(int)param[3][0]);
                break;
            case 4:
                skill = new FS_BoostAll(param[0][0], param[1][0], (BuffTime)(int)param[2][0]);
                break;
            case 5:
                skill = new FS_ComboChainDurationIncrease(param[0][0], param[1][0], (BuffTime)(int)param[2][0]);
                break;
            case 6:
                skill = new FS_DefenseUp(param[0][0], param[1][0], param[2][0], param[3][0], (BuffTime)(int)param[4][0]);
                break;
            case 7:
                skill = new FS_Delay();
                break;
            case 8:
                skill = new FS_FixedDamage((int)param[0][0], (int)param[1][0]);
                break;
            case 9:
                skill = new FS_Heal((int)param[0][0], (int)param[1][0]);
                break;
            case 10:
                skill = new FS_RecoveryEnhance(param[0][0], param[1][0], (BuffTime)(int)param[2][0]);
                break;
            case 11:
                skill = new FS_ReduceCd();
                break;
            default:
                skill = new FS_NoSkill();
                break;
        }
        // Every skill, FS_NoSkill included, gets the requested id, the first teammate as owner and
        // this manager, and joins the current list.
        skill.id = id;
        skill.iconId = data != null ? data.iconId : 0;
        skill.owner = BaseSingleton<TeamController>.GetInstance().GetTeammate(0);
        skill.manager = this;
        AddSkill(skill);
        return skill;
    }

    public int GetIconId()
    {
        // Icon of the first registered skill, or 0 when there is none.
        return _currentSkillList.Count > 0 ? ((BaseFeverSkill)_currentSkillList[0]).iconId : 0;
    }

    public float GetDefenseBuff()
    {
        float buff = 0;
        // Sums defenseBuff over all current skills, giving 0 when the list is empty.
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            buff += ((BaseFeverSkill)_currentSkillList[i]).defenseBuff;
        }
        return buff;
    }

    public override void StartRound()
    {
        base.StartRound();
        // Defense buffs carry into the next round only while a fever buff is active; otherwise
        // they are zeroed after the base round start.
        if (!BaseSingleton<PlayerBuffManager>.GetInstance().ContainFeverBuff())
        {
            for (int i = 0; i < _currentSkillList.Count; i++)
            {
                ((BaseFeverSkill)_currentSkillList[i]).defenseBuff = 0;
            }
        }
    }
}

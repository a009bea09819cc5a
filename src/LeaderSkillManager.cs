/*
 * Builds leader skills from a teammate card's category and parameter entries, keeps them in the
 * inherited active list, and routes battle hooks through them. CreateSkill maps the category to a
 * concrete skill, fills in the owner fields, runs SetStat and registers the skill.
 * SelfResurrection and SkillTrigger pass a value through every active skill in list order.
 * SaveParameter writes the skill count and each skill's owner index, and LoadParameter rebuilds
 * the list in the same order by calling CreateSkill again.
 */
using UnityEngine;

public class LeaderSkillManager : BaseSkillManager<LeaderSkillManager>
{
    public LeaderSkillManager() { }

    /// <summary>
    /// Creates the skill.
    /// </summary>
    /// <returns>The skill.</returns>
    /// <param name="owner">Owner.</param>
    /// <param name="type">Team member type of the owner.</param>
    public BaseLeaderSkill CreateSkill(TeammateData owner, TeamMemberType type)
    {
        BaseLeaderSkill skill = null;
        CardLeaderSkill leaderSkill = owner.Card.leaderSkill;
        switch ((LeaderSkillCategory)leaderSkill.category)
        {
            case LeaderSkillCategory.BOOST_BY_RACE:
                skill = new LS_BoostByRace(
                    GetRacialTypeList(leaderSkill.param[0]),
                    leaderSkill.param[1][0],
                    leaderSkill.param[2][0],
                    leaderSkill.param[3][0]);
                break;

            case LeaderSkillCategory.BOOST_BY_RACE_AMOUNT:
                // Uses only the first value of param[0] as a single race. BOOST_BY_RACE instead
                // converts the whole entry into a list.
                skill = new LS_BoostByRaceAmount(
                    (RacialType)(int)leaderSkill.param[0][0],
                    leaderSkill.param[1][0]);
                break;

            case LeaderSkillCategory.BOOST_BY_ATTRIBUTE:
                skill = new LS_BoostByAttribute(
                    (AttributeType)(int)leaderSkill.param[0][0],
                    leaderSkill.param[1][0],
                    leaderSkill.param[2][0],
                    leaderSkill.param[3][0]);
                break;

            case LeaderSkillCategory.BOOST_BY_ATTRIBUTE_RACE:
                skill = new LS_BoostByAttributeAndRace(
                    (AttributeType)(int)leaderSkill.param[0][0],
                    (RacialType)(int)leaderSkill.param[1][0],
                    leaderSkill.param[2][0],
                    leaderSkill.param[3][0],
                    leaderSkill.param[4][0]);
                break;

            case LeaderSkillCategory.BOOST_BY_TIME_REDUCE:
                skill = new LS_BoostByTimeReduce(
                    leaderSkill.param[0][0],
                    leaderSkill.param[1][0]);
                break;

            case LeaderSkillCategory.BOOST_BY_HP:
                skill = new LS_BoostByHpCondition(
                    leaderSkill.param[0][0],
                    GetBool(leaderSkill.param[1][0]),
                    leaderSkill.param[2][0]);
                break;

            case LeaderSkillCategory.BOOST_TIME:
                skill = new LS_BoostAndTimeExtend(
                    leaderSkill.param[0][0],
                    leaderSkill.param[1][0]);
                break;

            case LeaderSkillCategory.DISABLE_ENEMY_ATTRIBUTE:
                skill = new LS_IgnoreAttribute(leaderSkill.param[0][0]);
                break;

            case LeaderSkillCategory.BOOST_ATTACK_UNDER_CERTAIN_HP:
                skill = new LS_BoostByTeammateAttribute(leaderSkill.param[0][0]);
                break;

            case LeaderSkillCategory.AUTO_HEAL:
                skill = new LS_AutoHeal(leaderSkill.param[0][0]);
                break;

            case LeaderSkillCategory.BONUS_DAMAGE_ABSORPTION:
                skill = new LS_DamageAbsorption(leaderSkill.param[0][0]);
                break;

			case LeaderSkillCategory.REDUCE_DAMAGE_FOR_GIVE_UP:
				// Shorter parameter arrays fall back to defaults. With four entries the fifth
				// argument is false. With three, the fourth and fifth arguments are true and
				// false. With fewer than three, the third argument is also 0f. So a three-entry
				// array builds (list, p1, p2, true, false).
				if (leaderSkill.param.Length >= 5)
					skill = new LS_DamageReduction(
						GetAttributeTypeList(leaderSkill.param[0]),
						leaderSkill.param[1][0],
						leaderSkill.param[2][0],
						GetBool(leaderSkill.param[3][0]),
						GetBool(leaderSkill.param[4][0]));
				else if (leaderSkill.param.Length >= 4)
					skill = new LS_DamageReduction(
						GetAttributeTypeList(leaderSkill.param[0]),
						leaderSkill.param[1][0],
						leaderSkill.param[2][0],
						GetBool(leaderSkill.param[3][0]),
						false);
				else if (leaderSkill.param.Length >= 3)
					skill = new LS_DamageReduction(
						GetAttributeTypeList(leaderSkill.param[0]),
						leaderSkill.param[1][0],
						leaderSkill.param[2][0],
						true,
						false);
                else
                    skill = new LS_DamageReduction(
                        GetAttributeTypeList(leaderSkill.param[0]),
                        leaderSkill.param[1][0],
                        0f,
                        true,
                        false);
                break;

            case LeaderSkillCategory.BOOST_BY_COMBO:
                skill = new LS_BoostByCombo((int)leaderSkill.param[0][0]);
                break;

            case LeaderSkillCategory.SHARE_BRICK:
                // param[0][0] becomes a single block type, while the whole of param[1] becomes an
                // attribute list.
                skill = new LS_ShareBrick(
                    (BlockType)(int)leaderSkill.param[0][0],
                    GetAttributeTypeList(leaderSkill.param[1]),
                    leaderSkill.param[2][0]);
                break;

            case LeaderSkillCategory.BOOST_BY_ATTRIBUTE_ADD_BRICK:
                // Needs param[0] through param[6]. Entries 3 and 6 are cast to int, which drops
                // any fraction, so 2.9 becomes 2.
                skill = new LS_BoostByAttributeWithExtraBrick(
                    GetAttributeTypeList(leaderSkill.param[0]),
                    leaderSkill.param[1][0],
                    GetBlockTypeList(leaderSkill.param[2]),
                    (int)leaderSkill.param[3][0],
                    (BlockType)(int)leaderSkill.param[4][0],
                    leaderSkill.param[5][0],
                    (int)leaderSkill.param[6][0]);
                break;
            case LeaderSkillCategory.FOLLOW_UP_ATTACK:
                // Without a third entry, the last argument is 0f.
                if (leaderSkill.param.Length >= 3)
                    skill = new LS_FollowUpAttack(
                    leaderSkill.param[0][0],
                    (AttackType)(int)leaderSkill.param[1][0],
                    leaderSkill.param[2][0]);
                else
                    skill = new LS_FollowUpAttack(
                        leaderSkill.param[0][0],
                        (AttackType)(int)leaderSkill.param[1][0],
                        0f);
                break;
            case LeaderSkillCategory.SELF_RESURRECTION:
                // Without a second entry, the attribute is AttributeType.None.
                if (leaderSkill.param.Length >= 2)
                    skill = new LS_SelfResurrection(
                        leaderSkill.param[0][0],
                        (AttributeType)(int)leaderSkill.param[1][0]);
                else
                    skill = new LS_SelfResurrection(
                        leaderSkill.param[0][0],
                        AttributeType.None);
                break;
            case LeaderSkillCategory.BOOST_BY_ATTRIBUTE_COMBO:
                skill = new LS_BoostByAttributeCombo(
                    (AttributeType)(int)leaderSkill.param[0][0],
                    (int)leaderSkill.param[1][0],
                    leaderSkill.param[2][0],
                    leaderSkill.param[3][0],
                    leaderSkill.param[4][0]);
                break;
            case LeaderSkillCategory.BOOST_BY_ATTRIBUTE_AMOUNT:
                skill = new LS_BoostByAttributeAmount(
                    (AttributeType)(int)leaderSkill.param[0][0],
                    (int)leaderSkill.param[1][0],
                    leaderSkill.param[2][0],
                    leaderSkill.param[3][0],
                    leaderSkill.param[4][0]);
                break;
            case LeaderSkillCategory.BOOST_BY_MULTIPLE_ATTRIBUTE:
                skill = new LS_BoostByMultipleAttribute(
                    GetAttributeTypeList(leaderSkill.param[0]),
                    leaderSkill.param[1][0],
                    leaderSkill.param[2][0],
                    leaderSkill.param[3][0],
                    leaderSkill.param[4][0],
                    (int)leaderSkill.param[5][0]);
                break;
            case LeaderSkillCategory.BOOST_BY_COMBO_CHAIN:
                skill = new LS_BoostByComboChain(
                    GetAttributeTypeList(leaderSkill.param[0]),
                    (int)leaderSkill.param[1][0],
                    leaderSkill.param[2][0],
                    leaderSkill.param[3][0],
                    leaderSkill.param[4][0]);
                break;
            case LeaderSkillCategory.BOOST_BY_HP_REDUCTION:
                // The attribute list is passed only when a third entry exists. Otherwise the
                // two-argument constructor is used.
                if (leaderSkill.param.Length >= 3)
                    skill = new LS_BoostByHpReduction(
                        leaderSkill.param[0][0],
                        leaderSkill.param[1][0],
                        GetAttributeTypeList(leaderSkill.param[2]));
                else
                    skill = new LS_BoostByHpReduction(
                        leaderSkill.param[0][0],
                        leaderSkill.param[1][0]);
                break;
            case LeaderSkillCategory.BOOST_BY_RECOVER_REDUCTION:
                if(leaderSkill.param.Length >= 3)
                    skill = new LS_BoostByRecoverReduction(
                    leaderSkill.param[0][0],
                    leaderSkill.param[1][0],
                    GetAttributeTypeList(leaderSkill.param[2]));
                else
                    skill = new LS_BoostByRecoverReduction(
                        leaderSkill.param[0][0],
                        leaderSkill.param[1][0]);
                break;
            case LeaderSkillCategory.DOUBLE_UPGRADE:
                // With three entries, the int argument is 0. With only two, the block list is null
                // as well.
                if (leaderSkill.param.Length >= 4)
                    skill = new LS_DoubleUpgrade(
                        leaderSkill.param[0][0],
                        leaderSkill.param[1][0],
                        GetBlockTypeList(leaderSkill.param[2]),
                        (int)leaderSkill.param[3][0]);
                else if(leaderSkill.param.Length >= 3)
                    skill = new LS_DoubleUpgrade(
                        leaderSkill.param[0][0],
                        leaderSkill.param[1][0],
                        GetBlockTypeList(leaderSkill.param[2]),
                        0);
                else
                    skill = new LS_DoubleUpgrade(
                        leaderSkill.param[0][0],
                        leaderSkill.param[1][0],
                        null,
                        0);
                break;
            case LeaderSkillCategory.BOOST_BY_ELIMINATE_BRICK:
                skill = new LS_BoostByEliminateBrick(
                    GetBlockTypeList(leaderSkill.param[0]),
                    leaderSkill.param[1][0],
                    leaderSkill.param[2][0]);
                break;
            case LeaderSkillCategory.TIME_LIMIT_EXTEND:
                skill = new LS_TimeLimitExtend((int)leaderSkill.param[0][0]);
                break;
            case LeaderSkillCategory.ASYNC_MERGE:
                skill = new LS_AsyncMerge();
                break;
            case LeaderSkillCategory.BOOST_BY_ATTRIBUTE_ADD_UPGRADE:
                skill = new LS_BoostByAttributeWithExtraUpgrade(
                    GetAttributeTypeList(leaderSkill.param[0]),
                    leaderSkill.param[1][0],
                    GetBlockTypeList(leaderSkill.param[2]),
                    (int)leaderSkill.param[3][0],
                    (BlockType)(int)leaderSkill.param[4][0],
                    leaderSkill.param[5][0],
                    (int)leaderSkill.param[6][0]);
                break;
            case LeaderSkillCategory.BOOST_BY_ATTRIBUTE_AND_BRICK:
                skill = new LS_BoostByAttributeAndBrick(
                    GetAttributeTypeList(leaderSkill.param[0]), //attribute
                    leaderSkill.param[1][0], // factor
                    GetBlockTypeList(leaderSkill.param[2]), // brick
                    leaderSkill.param[3][0], // factor
                    leaderSkill.param[4][0]);// MergeFactorMax
                break;
            case LeaderSkillCategory.BOOST_BY_RACE_AND_HP_REDUCTION:
                // The race list is passed only when a third entry exists. Otherwise the
                // two-argument constructor is used.
                if (leaderSkill.param.Length >= 3)
                    skill = new LS_BoostByRaceAndHpReduction(
                        leaderSkill.param[0][0],
                        leaderSkill.param[1][0],
                        GetRacialTypeList(leaderSkill.param[2]));
                else
                    skill = new LS_BoostByRaceAndHpReduction(
                        leaderSkill.param[0][0],
                        leaderSkill.param[1][0]);
                break;
            case LeaderSkillCategory.BOOST_BY_ATTRIBUTE_WITH_HEAL:
                skill = new LS_BoostByAttributeWithHealBrick(
                    GetAttributeTypeList(leaderSkill.param[0]),
                    leaderSkill.param[1][0],
                    leaderSkill.param[2][0],
                    leaderSkill.param[3][0],
                    leaderSkill.param[4][0]);
                break;
            default:
                skill = new LS_NoSkill();
                break;
        }

        // These fields are set after construction, so no constructor can use owner, id or
        // teamMemberType. SetStat has to run after this point because it branches on
        // teamMemberType.
        skill.leaderSkillType = leaderSkill.typeId;
        skill.id = owner.LeaderSkillId;
        skill.owner = owner;
        skill.manager = this;
        skill.teamMemberType = type;
        skill.SetStat();
        // LoadParameter depends on this call to put the new skill into _currentSkillList, because
        // it reads the skill back by index right after.
        AddSkill(skill);
        return skill;
    }

    /// <summary>
    /// Matches on id only, so a skill of either team member type counts as in use.
    /// </summary>
    public bool IsSkillUsing(int id)
    {
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            BaseLeaderSkill skill = (BaseLeaderSkill)_currentSkillList[i];
            if (skill.id == id) return true;
        }
        return false;
    }

    /// <summary>
    /// Removes the skills.
    /// </summary>
    public void RemoveSkills()
    {
        for (int i = 0; i < this._currentSkillList.Count; i++)
            this._currentSkillList[i].OnExit();
        this._currentSkillList.Clear();
    }

    /// <summary>
    /// Removes the skill.
    /// </summary>
    /// <param name="teammate">Teammate.</param>
    public void RemoveSkill(TeammateData teammate)
    {
        for (int i = 0; i < this._currentSkillList.Count; i++)
        {
            BaseLeaderSkill leaderSkill = (BaseLeaderSkill)this._currentSkillList[i];
            if (leaderSkill.owner == teammate)
            {
                this._currentSkillList[i].OnExit();

                this._currentSkillList.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// Same skill effect is trigered doubly, so ignore it only first one is worked
    /// </summary>
    /// <returns><c>true</c>, if skill app was contained, <c>false</c> otherwise.</returns>
    /// <param name="leaderSkill">Leader skill.</param>
    public bool isContainSameSkill(BaseLeaderSkill leaderSkill)
    {
        for (int i = 0; i < this._currentSkillList.Count; i++)
        {
            BaseLeaderSkill skill = (BaseLeaderSkill)this._currentSkillList[i];
            if (skill.id == leaderSkill.id &&
                skill.teamMemberType != leaderSkill.teamMemberType &&
                !skill.IsBind())
                return true;
        }
        return false;
    }

    /// <summary>
    /// Passes damage through each skill in list order, and each skill receives the previous skill's
    /// result. With no skills, the input comes back unchanged. For example, 500 damage through two
    /// skills that don't override the hook stays 500.
    /// </summary>
    public virtual int SelfResurrection(int damage, BattleEnemy enemy)
    {
        for (int i = 0; i < this._currentSkillList.Count; i++)
        {
            BaseLeaderSkill leaderSkill = (BaseLeaderSkill)this._currentSkillList[i];
            damage = leaderSkill.SelfResurrection(damage, enemy);
        }
        return damage;
    }

    /// <summary>
    /// While BattleController is in the Fever state, the skills are skipped and the enhancer comes
    /// back unchanged. Otherwise each skill may replace it in turn.
    /// </summary>
    public FSTower.MergeEnhancer SkillTrigger(FSTower.MergeEnhancer mergeEnchaner)
    {
        if (BaseSingleton<BattleController>.GetInstance().state != BattleState.Fever)
        {
            for (int i = 0; i < this._currentSkillList.Count; i++)
            {
                BaseLeaderSkill leaderSkill = (BaseLeaderSkill)this._currentSkillList[i];
                mergeEnchaner = leaderSkill.SkillTrigger(mergeEnchaner);
            }
        }
        return mergeEnchaner;
    }

    /// <summary>
    /// Saves the parameter.
    /// </summary>
    /// <param name="key">数据存储额 Key.</param>
    public void SaveParameter(string key)
    {
        Restore.GetInstance().AddData("Parse5", key + "ka#", _currentSkillList.Count);
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            BaseLeaderSkill skill = (BaseLeaderSkill)_currentSkillList[i];
            skill.SaveParameter(key + "[" + i + "]");
        }
    }

    /// <summary>
    /// Loads the parameter.
    /// </summary>
    /// <param name="key">数据存储额 Key.</param>
    public void LoadParameter(string key)
    {
        _currentSkillList.Clear();
        int count = Restore.GetInstance().LoadData<int>("Parse5", key + "ka#");

        for (int i = 0; i < count; i++)
        {
            int teamIndex = Restore.GetInstance().LoadData<int>("Parse5", key + "[" + i + "]ia#");
            TeammateData teammate = TeamController.GetInstance().GetTeammate(teamIndex);
            // The teammate's current Type, not saved data, decides the rebuilt skill's team member
            // type.
            this.CreateSkill(teammate, teammate.Type);

            BaseLeaderSkill skill = (BaseLeaderSkill)_currentSkillList[i];
            skill.LoadParameter(key + "[" + i + "]");

        }
    }
}

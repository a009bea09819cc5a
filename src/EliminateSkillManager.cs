/*
 * Owns the current eliminate skills and builds each one from a card's skill data. It keeps the
 * single countdown, skillTimeLeft, that all skills share. It routes block removals to the skill on
 * the matching trigger side, tags merges with the active skill, and sums the attack and defence
 * buffs the skills collect. The first and second skills added become the left and right skills, so
 * creation order decides the sides. Disabling a side leaves the skill in place but stops it
 * activating, and this bind state is saved and restored with the rest of the skill data.
 */
using System;
using System.Collections.Generic;
using FSTower;
using UnityEngine;
using Random = UnityEngine.Random;

public class EliminateSkillManager : BaseSkillManager<EliminateSkillManager>
{
    /// <summary>
    /// Shared by all skills: each activation overwrites it, Update counts it down, and skills
    /// deactivate when it reaches zero.
    /// </summary>
    public float skillTimeLeft;
    /// <summary>
    /// Highest block type, by enum order, removed while the current timer runs; it resets to None
    /// when the timer expires.
    /// </summary>
    public BlockType eliminateType;

    public AntiCheatTools.ProtectedTypes.floatProtected durationBuffer = 0;
    /// <summary>
    /// Multiplies the level-adjusted duration of Bronze, Silver and Gold removals; Diamond's 5
    /// seconds is added after the multiplication.
    /// </summary>
    public AntiCheatTools.ProtectedTypes.floatProtected durationFactor = 1;

    /// <summary>
    /// Slots follow insertion order in _currentSkillList: index 0 is left and index 1 is right,
    /// with null when a slot is absent.
    /// </summary>
    public BaseEliminateSkill leftEliminateSkill
    {
        get
        {
            if (_currentSkillList.Count > 0)
            {
                return (BaseEliminateSkill)_currentSkillList[0];
            }
            return null;
        }
    }

    public BaseEliminateSkill rightEliminateSkill
    {
        get
        {
            if (_currentSkillList.Count > 1)
            {
                return (BaseEliminateSkill)_currentSkillList[1];
            }
            return null;
        }
    }

    /// <summary>
    /// Id of the skill whose delayed UI callback ran last; -1 before any trigger.
    /// </summary>
    public int lastEliminateSkillId = -1;

    /// <summary>
    /// Builds the subclass chosen by the card's category, mostly passing the first element of each
    /// param entry. Categories with optional trailing parameters fall back to null or false when
    /// param is shorter, and unknown categories give ELS_NoSkill. The card's type, icon, bonus and
    /// buff then overwrite any values the constructor set. The skill is appended last, so the first
    /// call fills the left slot and the second fills the right.
    /// </summary>
    public BaseEliminateSkill CreateSkill(int id, bool isLeftTrigger, TeammateData owner, TeamMemberType type)
    {
        BaseEliminateSkill result = null;

        CardEliminateSkill cardSkill = owner.Card.eliminateSkill;

        switch (cardSkill.category)
        {
            case 1:
                // Numeric parameters are cast to float and then truncated to int, so 2.9 becomes
                // 2.
                result = new ELS_DefenseUp((int)(float)cardSkill.param[0][0], GetBool(cardSkill.param[1][0]), GetBool(cardSkill.param[2][0]), GetBool(cardSkill.param[3][0]), (int)(float)cardSkill.param[4][0], GetBool(cardSkill.param[5][0]));
                break;

            case 2:
                result = new ELS_Heal((SkillMagnitudeType)(int)(float)cardSkill.param[0][0], (float)cardSkill.param[1][0], GetBool(cardSkill.param[2][0]), GetBool(cardSkill.param[3][0]), GetBool(cardSkill.param[4][0]), (int)(float)cardSkill.param[5][0], GetBool(cardSkill.param[6][0]));
                break;

            case 3:
                // For ELS_AttackBuff the first two entries are read as whole lists, not single
                // values.
                result = new ELS_AttackBuff(GetAttributeTypeList(cardSkill.param[0]), GetRacialTypeList(cardSkill.param[1]), (int)(float)cardSkill.param[2][0], GetBool(cardSkill.param[3][0]), GetBool(cardSkill.param[4][0]), GetBool(cardSkill.param[5][0]), (int)(float)cardSkill.param[6][0], GetBool(cardSkill.param[7][0]));
                break;
            case 4:
                result = new ELS_RecoveryToAttack(GetRacialTypeList(cardSkill.param[0]), (float)cardSkill.param[1][0]);
                break;
            case 5:
                // Example: a param array of length 3 builds ELS_DoubleBrick with a null block
                // list.
                if (cardSkill.param.Length >= 4)
                    result = new ELS_DoubleBrick((int)(float)cardSkill.param[0][0], (int)(float)cardSkill.param[1][0], (int)(float)cardSkill.param[2][0],GetBlockTypeList(cardSkill.param[3]));
                else
                    result = new ELS_DoubleBrick((int)(float)cardSkill.param[0][0], (int)(float)cardSkill.param[1][0], (int)(float)cardSkill.param[2][0],null);
                break;
            case 6:
                if (cardSkill.param.Length >= 5)
                    result = new ELS_BrickInsert((BlockType)(int)(float)cardSkill.param[0][0], (int)(float)cardSkill.param[1][0], (float)cardSkill.param[2][0], (float)cardSkill.param[3][0],GetBool(cardSkill.param[4][0]));
                else
                    result = new ELS_BrickInsert((BlockType)(int)(float)cardSkill.param[0][0], (int)(float)cardSkill.param[1][0], (float)cardSkill.param[2][0], (float)cardSkill.param[3][0],false);
                break;
            case 7:
                if (cardSkill.param.Length >= 4)
                    result = new ELS_BrickInsertConditional(GetBlockTypeList(cardSkill.param[0]),
                        GetBlockTypeList(cardSkill.param[1]), (float)cardSkill.param[2][0], GetBool(cardSkill.param[3][0]));
                else
                    result = new ELS_BrickInsertConditional(GetBlockTypeList(cardSkill.param[0]),
                        GetBlockTypeList(cardSkill.param[1]), (float)cardSkill.param[2][0], false);
                break;

            case 8:
                result = new ELS_ChainInsert((BlockType)(int)(float)cardSkill.param[0][0], (int)(float)cardSkill.param[1][0], (float)cardSkill.param[2][0]);
                break;

            case 9:
                result = new ELS_Acceleration((float)cardSkill.param[0][0], (float)cardSkill.param[1][0]);
                break;

            case 10:
                result = new ELS_MergeBonusTime((float)cardSkill.param[0][0]);
                break;

            case 11:
                result = new ELS_ComboIncrease((float)cardSkill.param[0][0], (int)(float)cardSkill.param[1][0]);
                break;

            case 12:
                result = new ELS_ChainDurationIncrease((float)cardSkill.param[0][0]);
                break;

            case 13:
                result = new ELS_ReduceCd(GetRacialTypeList(cardSkill.param[0]), (int)(float)cardSkill.param[1][0], (int)(float)cardSkill.param[2][0]);
                break;

            case 14:
                if (cardSkill.param.Length >= 1)
                {
                    result = new ELS_DoubleUpgrade(GetBlockTypeList(cardSkill.param[0]));
                }
                else
                {
                    result = new ELS_DoubleUpgrade(null);
                }
                break;

            case 15:
                result = new ELS_BrickInsertCountConditional((int)(float)cardSkill.param[0][0], GetBlockTypeList(cardSkill.param[1]),
                        GetBlockTypeList(cardSkill.param[2]), (float)cardSkill.param[3][0], GetBool(cardSkill.param[4][0]));
                break;
            case 16:
                result = new ELS_SolidTower();
                break;
            default:
                result = new ELS_NoSkill();
                break;
        }

        result.eliminateSkillType = cardSkill.typeId;
        result.eliminateSkillIcon = cardSkill.iconId;
        result.eliminateSkillBonus = cardSkill.bonusType;
        result.eliminateSkillBuff = cardSkill.buffId;

        result.id = id;
        result.owner = owner;
        result.manager = this;
        result.teamMemberType = type;
        result.isLeftTrigger = isLeftTrigger;
        result.isSkillDisable = false;

        AddSkill(result);

        return result;
    }

    /// <summary>
    /// Calls OnExit on each skill before clearing, which lets ELS_AttackBuff unsubscribe from the
    /// merge-finish event.
    /// </summary>
    public void RemoveAllSkills()
    {
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            _currentSkillList[i].OnExit();
            _currentSkillList[i] = null;
        }

        _currentSkillList.Clear();
    }

    /// <summary>
    /// Returns false when the left skill was already disabled and true when this call disabled it;
    /// a left skill must exist.
    /// </summary>
    public bool DisableLeftSkill()
    {
        if (leftEliminateSkill.isSkillDisable)
        {
            return false;
        }

        leftEliminateSkill.isSkillDisable = true;
        return true;
    }

    public bool DisableRightSkill()
    {
        if (rightEliminateSkill.isSkillDisable)
        {
            return false;
        }

        rightEliminateSkill.isSkillDisable = true;
        return true;
    }

    public void EnableSkills()
    {
        EnableLeftSkill();
        EnableRightSkill();
    }

    /// <summary>
    /// Only clears the flag; timers and effects are untouched, so an active skill stays active.
    /// </summary>
    public void EnableLeftSkill()
    {
        leftEliminateSkill.isSkillDisable = false;
    }

    public void EnableRightSkill()
    {
        rightEliminateSkill.isSkillDisable = false;
    }

    /// <summary>
    /// True when another skill in the list has the same id but a different team member type. The
    /// skill itself never matches because its own type is equal, so a skill with no such partner
    /// returns false.
    /// </summary>
    public bool isContainSameSkill(BaseEliminateSkill eliminateSkill)
    {
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            BaseEliminateSkill ies = (BaseEliminateSkill)_currentSkillList[i];
            if (ies.id == eliminateSkill.id && ies.teamMemberType != eliminateSkill.teamMemberType)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Clears every skill's collected attack lists and buff values before the base round start. It
    /// creates the lists when missing so that later Add and Contains calls have a list.
    /// </summary>
    public override void StartRound()
    {
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            BaseEliminateSkill ies = (BaseEliminateSkill)_currentSkillList[i];
            if (ies.attackBuff.attribute == null)
            {
                ies.attackBuff.attribute = new List<AttributeType>();
            }
            else
            {
                ies.attackBuff.attribute.Clear();
            }

            if (ies.attackBuff.race == null)
            {
                ies.attackBuff.race = new List<RacialType>();
            }
            else
            {
                ies.attackBuff.race.Clear();
            }

            ies.attackBuff.buff = 0;
            ies.defenseBuff = 0;
        }
        base.StartRound();
    }

    /// <summary>
    /// Resets the duration buffer and the diamond extension; skillTimeLeft is cleared by each
    /// skill's OnStartRound instead.
    /// </summary>
    public override void EndRound()
    {
        durationBuffer = 0;
        RoundTimeController.GetInstance().DiamondExtendDuration = 0;
    }

    /// <summary>
    /// The countdown pauses during Fever. When it crosses zero it is clamped to 0, so the skills'
    /// OnUpdate sees the expiry.
    /// </summary>
    public override void Update()
    {
        if (skillTimeLeft > 0 && BaseSingleton<BattleController>.GetInstance().state != BattleState.Fever)
        {
            skillTimeLeft -= Time.deltaTime;
            if (skillTimeLeft <= 0)
            {
                skillTimeLeft = 0;
                eliminateType = BlockType.None;
            }
        }
        base.Update();
    }

    /// <summary>
    /// Counter shared by ELS_AttackBuff skills whose isCombine flag is set.
    /// </summary>
    public AntiCheatTools.ProtectedTypes.intProtected accumulateCount = 0;

    /// <summary>
    /// Every active skill is deactivated, with its effects stopped, before the player attack
    /// starts.
    /// </summary>
    public override void StartPlayerAttack()
    {
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            BaseEliminateSkill ies = (BaseEliminateSkill)_currentSkillList[i];
            if (ies.isSkillActive)
            {
                ies.DeactivateSkill();
            }
        }
        base.StartPlayerAttack();
    }

    /// <summary>
    /// Zeroing the timer makes active skills deactivate in their OnUpdate.
    /// </summary>
    public override void StartFever()
    {
        skillTimeLeft = 0;
    }

    public void RemovedBlock(BlockType block, RemoveBlockDirection direction, int removeCount, Vector3 removePosition)
    {
        // Cat counts exactly like Gold for durations and for eliminateType.
        if (block == BlockType.Cat)
        {
            block = BlockType.Gold;
        }
        // Only removals while dragging count, and only block types from Bronze to Diamond in enum
        // order.
        if (BaseSingleton<BattleController>.GetInstance().state == BattleState.Dragging && block >= BlockType.Bronze && block <= BlockType.Diamond)
        {
            for (int i = 0; i < _currentSkillList.Count; i++)
            {
                BaseEliminateSkill ies = (BaseEliminateSkill)_currentSkillList[i];
                // A skill fires when its trigger side matches the direction. Before it runs, every
                // active skill is deactivated; the firing one keeps its ground effect because it
                // restarts at once. Earlier activations therefore do not carry over.
                if (ies.isLeftTrigger && direction == RemoveBlockDirection.Left || !ies.isLeftTrigger && direction == RemoveBlockDirection.Right)
                {
                    for (int j = 0; j < _currentSkillList.Count; j++)
                    {
                        BaseEliminateSkill ies2 = (BaseEliminateSkill)_currentSkillList[j];
                        if (ies2.isSkillActive)
                        {
                            if (ies == ies2)
                            {
                                ies2.DeactivateSkill(false);
                            }
                            else
                            {
                                ies2.DeactivateSkill();
                            }
                        }
                    }
                    ies.RemovedBlock(block, direction, removeCount, removePosition);
                }
            }

            // Example: removing Silver and then Gold keeps Gold, and a later Bronze leaves it at
            // Gold.
            if (eliminateType == BlockType.None || eliminateType < block)
            {
                eliminateType = block;
            }
        }
    }

    public bool IsSkillUsing(int id)
    {
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            BaseEliminateSkill es = (BaseEliminateSkill)_currentSkillList[i];
            if (es.id == id)
            {
                return true;
            }
        }
        return false;
    }

    public bool IsEliminateSkillActive()
    {
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            BaseEliminateSkill es = (BaseEliminateSkill)_currentSkillList[i];
            if (es.isSkillActive)
            {
                return true;
            }
        }
        return false;
    }

    public bool IsShowAttackBuffValue()
    {
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            if (_currentSkillList[i].id >= 10 && _currentSkillList[i].id <= 53)
            {
                return true;
            }
        }
        return false;
    }

    public bool IsShowDefenseBuffValue()
    {
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            if (_currentSkillList[i].id >= 1 && _currentSkillList[i].id <= 4)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Looks only at the first skill with this id; returns false when no skill has it.
    /// </summary>
    public bool IsSkillActive(int id)
    {
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            BaseEliminateSkill ies = (BaseEliminateSkill)_currentSkillList[i];
            if (ies.id == id)
            {
                return ies.isSkillActive;
            }
        }
        return false;
    }

    /// <summary>
    /// During Fever merges are returned unchanged. An untagged merge passes through every active
    /// skill in list order and ends tagged with the last one. A tagged merge is processed again
    /// only by its tagged skill, and ELS_AttackBuff checks that tag when the merge finishes.
    /// </summary>
    public MergeEnhancer SkillTrigger(MergeEnhancer mergeEnchaner)
    {
        if (BaseSingleton<BattleController>.GetInstance().state != BattleState.Fever)
        {
            if (mergeEnchaner.eliminateSkillUnderEffect == null)
            {
                for (int i = 0; i < _currentSkillList.Count; i++)
                {
                    BaseEliminateSkill ies = (BaseEliminateSkill)_currentSkillList[i];
                    if (ies.isSkillActive)
                    {
                        mergeEnchaner = ies.SkillTrigger(mergeEnchaner);
                        mergeEnchaner.eliminateSkillUnderEffect = ies;
                    }
                }
            }
            else
            {
                for (int i = 0; i < _currentSkillList.Count; i++)
                {
                    BaseEliminateSkill ies = (BaseEliminateSkill)_currentSkillList[i];
                    if (mergeEnchaner.eliminateSkillUnderEffect == ies)
                    {
                        mergeEnchaner = ies.SkillTrigger(mergeEnchaner);
                    }
                }
            }
        }
        return mergeEnchaner;
    }

    /// <summary>
    /// Each skill adds its buff at most once. The attribute test comes first and the race test only
    /// when it fails, so a skill with buff 20 matching both still adds 20.
    /// </summary>
    public float GetAttackBuff(AttributeType attribute, RacialType race)
    {
        float buff = 0;
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            BaseEliminateSkill ies = (BaseEliminateSkill)_currentSkillList[i];
            if (ies.attackBuff.attribute != null && ies.attackBuff.attribute.Contains(attribute))
            {
                buff += (int)ies.attackBuff.buff;
            }
            else if (ies.attackBuff.race != null && ies.attackBuff.race.Contains(race))
            {
                buff += (int)ies.attackBuff.buff;
            }
        }
        return buff;
    }

    /// <summary>
    /// Sums the attack buff of every skill with this id, with no attribute or race filter.
    /// </summary>
    public float GetAttackBuffById(int id)
    {
        float buff = 0;
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            BaseEliminateSkill ies = (BaseEliminateSkill)_currentSkillList[i];
            if (ies.id == id)
            {
                buff += (int)ies.attackBuff.buff;
            }
        }
        return buff;
    }

    /// <summary>
    /// Sums defenseBuff over all skills, regardless of attribute or race.
    /// </summary>
    public float GetDefenseBuff()
    {
        float buff = 0;
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            BaseEliminateSkill ies = (BaseEliminateSkill)_currentSkillList[i];
            buff += (int)ies.defenseBuff;
        }
        return buff;
    }

    public float GetDefenseBuffById(int id)
    {
        float buff = 0;
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            BaseEliminateSkill ies = (BaseEliminateSkill)_currentSkillList[i];
            if (ies.id == id)
            {
                buff += (int)ies.defenseBuff;
            }
        }
        return buff;
    }

    /// <summary>
    /// Returns the icon of the first skill whose owner has this member type, or 0 when none
    /// matches.
    /// </summary>
    public int GetEliminateSkillIcon(TeamMemberType memberType)
    {
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            BaseEliminateSkill ies = (BaseEliminateSkill)_currentSkillList[i];
            if (ies.owner.Type == memberType)
            {
                return ies.eliminateSkillIcon;
            }
        }
        return 0;
    }

    /// <summary>
    /// False when either slot is empty; true only when both slots are disabled.
    /// </summary>
    public bool isAllBind()
    {
        if (leftEliminateSkill == null || rightEliminateSkill == null)
        {
            return false;
        }
        return (leftEliminateSkill.isSkillDisable && rightEliminateSkill.isSkillDisable);
    }

    #region Override

    /// <summary>
    /// Bind state is cleared on both sides when an enemy skill starts and when a new wave begins.
    /// The bind effect is hidden and both slots are re-enabled through the singleton instance.
    /// </summary>
    public override void EnemySkillStart()
    {
        SkillEffectController.GetInstance().HideBindEliminateSkillEffect(LeftOrRight.Both);
        BaseSingleton<EliminateSkillManager>.GetInstance().EnableSkills();
        base.EnemySkillStart();
    }

    public override void NextWave()
    {
        SkillEffectController.GetInstance().HideBindEliminateSkillEffect(LeftOrRight.Both);
        BaseSingleton<EliminateSkillManager>.GetInstance().EnableSkills();
        base.NextWave();
    }

    #endregion

    /// <summary>
    /// Writes the skill count, then each skill's data under the key plus its index in brackets,
    /// then the shared counter. The bind state is stored as 1 for left plus 2 for right, so both
    /// disabled gives 3. Both slots must hold a skill.
    /// </summary>
    public void SaveParameter(string key)
    {
        Restore.GetInstance().AddData("Parse5", key + "ka#", _currentSkillList.Count, false);
        for (int i = 0; i < _currentSkillList.Count; i++)
        {
            BaseEliminateSkill ies = (BaseEliminateSkill)_currentSkillList[i];
            ies.SaveParameter(key + "[" + i + "]");
        }
        Restore.GetInstance().AddData("Parse5", key + "kk#", (int)accumulateCount, false);

        int leftOrRight = 0;
        if (leftEliminateSkill.isSkillDisable)
        {
            leftOrRight += 1;
        }
        if (rightEliminateSkill.isSkillDisable)
        {
            leftOrRight += 2;
        }
        Restore.GetInstance().AddData("Parse5", key + "kn#", leftOrRight, false);
    }

    /// <summary>
    /// Restores in the order SaveParameter wrote. Saved entries beyond the current skill count are
    /// skipped, so the skills must already exist in the same order.
    /// </summary>
    public void LoadParameter(string key)
    {
        int count = Restore.GetInstance().LoadData<int>("Parse5", key + "ka#", null);
        for (int i = 0; i < count; i++)
        {
            if (i < _currentSkillList.Count)
            {
                ((BaseEliminateSkill)_currentSkillList[i]).LoadParameter(key + "[" + i + "]");
            }
        }
        accumulateCount = Restore.GetInstance().LoadData<int>("Parse5", key + "kk#", null);

        // The saved bits are read back as LeftOrRight flags. Each side's flag disables that slot
        // again, and the bind effect is shown for the same value.
        LeftOrRight leftOrRight = (LeftOrRight)Restore.GetInstance().LoadData<int>("Parse5", key + "kn#", null);
        if ((leftOrRight & LeftOrRight.Left) == LeftOrRight.Left)
        {
            DisableLeftSkill();
        }
        if ((leftOrRight & LeftOrRight.Right) == LeftOrRight.Right)
        {
            DisableRightSkill();
        }
        SkillEffectController.GetInstance().ShowBindEliminateSkillEffect(leftOrRight);
    }
}

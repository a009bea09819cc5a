/*
 * Base class for leader skills. LeaderSkillManager fills the public fields after construction,
 * calls SetStat, and then passes damage and merge-enhancer values through the virtual hooks, which
 * return their input unchanged here. Subclasses override SetStat and the lifecycle hooks to write
 * per-slot factors into GlobalStatus arrays that all active skills share.
 */
using UnityEngine;

public class BaseLeaderSkill : BaseSkill
{
    public TeammateData owner;
    public LeaderSkillManager manager;
    public TeamMemberType teamMemberType;
    public bool isCombine;
    public int leaderSkillType;

    public BaseLeaderSkill() { }

    /// <summary>
    /// For each of the six slots that holds a teammate, this resets the HP and recovery factors to
    /// 1. The zero-valued type writes the Leader arrays and every other type writes the Partner
    /// arrays. Empty slots are left as they are.
    /// </summary>
    public virtual void SetStat()
    {
        for (int i = 0; i < 6; i++)
        {
            TeammateData teammate = TeamController.GetInstance().GetTeammate(i);
            if (teammate != null)
            {
                if (teamMemberType == 0)
                {
                    GlobalStatus.CharHpRatioFactorFromLeader[i] = 1;
                    GlobalStatus.CharRecoverRatioFactorFromLeader[i] = 1;
                }
                else
                {
                    GlobalStatus.CharHpRatioFactorFromPartner[i] = 1;
                    GlobalStatus.CharRecoverRatioFactorFromPartner[i] = 1;
                }
            }
        }
    }

    /// <summary>
    /// Checks the Bind state of slot 0 for the zero type and of slot 5 for Ally. Any other type
    /// returns false.
    /// </summary>
    public bool IsBind()
    {
        if (teamMemberType == 0)
        {
            return TeamController.GetInstance().GetTeammate(0).ContainState(CharState.Bind);
        }
        else if (teamMemberType == TeamMemberType.Ally)
        {
            return TeamController.GetInstance().GetTeammate(5).ContainState(CharState.Bind);
        }
        else
        {
            return false;
        }
    }

    public virtual int SelfResurrection(int damage, BattleEnemy enemy)
    {
        return damage;
    }

    public virtual FSTower.MergeEnhancer SkillTrigger(FSTower.MergeEnhancer mergeEnchancer)
    {
        return mergeEnchancer;
    }

    /// <summary>
    /// Saves only the owner's team index. LeaderSkillManager.LoadParameter reads that index back
    /// and rebuilds the skill from the teammate.
    /// </summary>
    public virtual void SaveParameter(string key)
    {
        Restore.GetInstance().AddData("Parse5", key + "ia#", owner.TeamIndex);
    }

    public virtual void LoadParameter(string key)
    {

    }
}

/*
 * Base for active skills. Cast asks CanCast, then runs OnSuccess or OnFail, and the base OnSuccess
 * reports completion through onComplete with the owner and skill index. Subclasses call
 * base.OnSuccess after their own work, some only inside a coroutine, so onComplete can fire after
 * Cast has returned.
 */
using UnityEngine;
using FSTower;

public class BaseActiveSkill : BaseSkill
{
    public TeammateData owner;
    public ActiveSkillManager manager;
    public int activeSkillType;
    public int activeSkillIdx;
    public int iconId;
    public System.Action<TeammateData, int> onComplete;
    public BaseActiveSkill()
    {
        turns = 0;
    }
    #region implement property


    public string description
    {
        // Read from the owner's card on each access, so owner must be set first.
        get { return owner.Card.ActiveSkillDescription(activeSkillIdx); }
    }
    #endregion
    public virtual bool CanCast()
    {
        return true;
    }
    protected virtual void OnSuccess()
    {
        if (onComplete != null)
            onComplete(owner, activeSkillIdx);
    }
    protected virtual void OnFail()
    {

    }
    public virtual void StopTimer()
    {

    }
    public bool Cast()
    {
        if (CanCast())
        {
            OnSuccess();
            return true;
        }
        else
        {
            OnFail();
            return false;
        }
    }
    public virtual MergeEnhancer SkillTrigger(MergeEnhancer mergeEnchancer)
    {
        return mergeEnchancer;
    }
    public virtual void SaveParameter( string key)
    {
        // The base saves the owner's team index and skill index, and its LoadParameter reads
        // nothing back.
        Restore.GetInstance().AddData("Parse5", key + "ia#", owner.TeamIndex, false);
        Restore.GetInstance().AddData("Parse5", key + "qj#", activeSkillIdx, false);
    }
    public virtual void LoadParameter( string key)
    {

    }
}

/*
 * Eliminate skill that, while active, sets every merge it affects to a fixed merge time ratio. It
 * also adds a drop gravity ratio keyed by its id and removes that same key on deactivation.
 */
using FSTower;

public class ELS_Acceleration : BaseEliminateSkill
{
    private AntiCheatTools.ProtectedTypes.floatProtected _dropRatio;
    private AntiCheatTools.ProtectedTypes.floatProtected _mergeRatio;

    /// <summary>
    /// When the skill is created through EliminateSkillManager.CreateSkill, the type, icon and
    /// bonus set here are overwritten from the card data.
    /// </summary>
    public ELS_Acceleration(float dropRatio, float mergeRatio)
    {
        _dropRatio = dropRatio;
        _mergeRatio = mergeRatio;

        eliminateSkillType = 5;
        eliminateSkillIcon = 4;
        eliminateSkillBonus = 2;
    }

    public override MergeEnhancer SkillTrigger(MergeEnhancer mergeEnchancer)
    {
        mergeEnchancer = base.SkillTrigger(mergeEnchancer);
        mergeEnchancer.MergeTimeRatio = _mergeRatio;
        return mergeEnchancer;
    }

    public override void ActivateSkill()
    {
        base.ActivateSkill();
        BaseSingleton<FSTower.FSTowerController>.GetInstance().AddGravityRatio("ELS_Acceleration" + id, _dropRatio);
    }

    public override void DeactivateSkill(bool isDisableEffect = true)
    {
        base.DeactivateSkill();
        BaseSingleton<FSTower.FSTowerController>.GetInstance().RemoveGravityRatio("ELS_Acceleration" + id);
    }
}

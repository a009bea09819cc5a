/*
 * Sets the merge enhancer's bonus time to a fixed amount after the base skill has handled it,
 * replacing any value the base step set.
 */
using FSTower;

public class ELS_MergeBonusTime : BaseEliminateSkill
{
    private AntiCheatTools.ProtectedTypes.floatProtected _amount;

    public ELS_MergeBonusTime(float amount)
    {
        _amount = amount;
        eliminateSkillType = 5;
        eliminateSkillIcon = 4;
        eliminateSkillBonus = 3;
    }

    public override MergeEnhancer SkillTrigger(MergeEnhancer mergeEnchancer)
    {
        mergeEnchancer = base.SkillTrigger(mergeEnchancer);
        mergeEnchancer.MergeBonusTime = _amount;

        return mergeEnchancer;
    }
}

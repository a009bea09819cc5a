/*
 * Every skill trigger overwrites the merge time ratio with magnitude.
 */
using FSTower;

public class Buff_MergeAcceleration : BaseBuff
{
    public Buff_MergeAcceleration()
    { }

    public override MergeEnhancer SkillTrigger(MergeEnhancer mergeEnhancer)
    {
        mergeEnhancer.MergeTimeRatio = magnitude;
        return mergeEnhancer;
    }
}

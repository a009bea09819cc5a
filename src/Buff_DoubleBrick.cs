/*
 * Sets the merge multiplier to magnitude, truncated, for every block when parameter is null or
 * empty; otherwise it applies only to the listed blocks.
 */
using FSTower;

public class Buff_DoubleBrick : BaseBuff
{
    public Buff_DoubleBrick()
    { }

    public override MergeEnhancer SkillTrigger(MergeEnhancer mergeEnhancer)
    {
        if (parameter == null || parameter.Count == 0 || parameter.Contains(mergeEnhancer.MergeBlock))
        {
            mergeEnhancer.MergeMultiplier = (int)magnitude;
        }
        return mergeEnhancer;
    }
}

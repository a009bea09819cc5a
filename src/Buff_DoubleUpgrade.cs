/*
 * For listed blocks, or for all blocks when parameter has at most one entry, it forces merge level
 * 2. It also caps the level limit at parameter[0] when the level is 1 or the current limit is
 * higher.
 */
using FSTower;

public class Buff_DoubleUpgrade : BaseBuff
{
    public Buff_DoubleUpgrade()
    { }

    public override MergeEnhancer SkillTrigger(MergeEnhancer mergeEnhancer)
    {
        if (parameter.Count <= 1 || parameter.Contains(mergeEnhancer.MergeBlock))
        {
            int limit = (int)parameter[0];
            if (mergeEnhancer.MergeLevel == 1 || mergeEnhancer.MergeLevelLimit > limit)
            {
                mergeEnhancer.MergeLevelLimit = limit;
                mergeEnhancer.MergeLevel = 2;
            }
        }
        return mergeEnhancer;
    }
}

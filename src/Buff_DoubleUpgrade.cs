using FSTower;

/// <summary>
/// 指定方塊合成時升兩級。parameter[0] 為可重複套用的方塊數上限（0 不限），其後為目標方塊。
/// </summary>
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

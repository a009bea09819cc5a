using FSTower;

/// <summary>
/// 合成時間比例改為 magnitude。
/// </summary>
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

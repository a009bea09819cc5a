using FSTower;

/// <summary>
/// 指定方塊（parameter，空表示全部）合成時，升級方塊的產出數乘以 magnitude。
/// </summary>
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

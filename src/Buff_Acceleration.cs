using FSTower;

/// <summary>
/// 加速：方塊落下加速 parameter[0]，合成時間比例 parameter[1]。
/// </summary>
public class Buff_Acceleration : BaseBuff
{
    public Buff_Acceleration()
    { }

    public override void OnEnter()
    {
        FSTowerController.GetInstance().AddGravityRatio("Buff_Acceleration", (float)parameter[0]);
    }

    public override void OnExit()
    {
        FSTowerController.GetInstance().RemoveGravityRatio("Buff_Acceleration");
    }

    public override MergeEnhancer SkillTrigger(MergeEnhancer mergeEnhancer)
    {
        mergeEnhancer.MergeTimeRatio = (float)parameter[1];
        return mergeEnhancer;
    }
}

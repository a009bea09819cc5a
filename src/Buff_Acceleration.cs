/*
 * While active, registers parameter[0] as a gravity ratio under a fixed key and removes it on
 * exit. Each skill trigger sets the merge time ratio to parameter[1].
 */
using FSTower;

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

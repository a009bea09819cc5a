/*
 * Leader skill that adds a whole-number extension to the round time limit on enter and removes the
 * same amount on exit.
 */
using AntiCheatTools.ProtectedTypes;


public class LS_TimeLimitExtend : BaseLeaderSkill
{
    intProtected _extendTime;

    public LS_TimeLimitExtend(int extendTime)
    {
        _extendTime = extendTime;
    }

    public override void OnEnter()
    {
        RoundTimeController.GetInstance().AddLimit(_extendTime);
    }

    public override void OnExit()
    {
        RoundTimeController.GetInstance().ReduceLimit(_extendTime);
    }
}

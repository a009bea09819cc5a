/// <summary>
/// Sets the shared TOWER_ASYNC_MERGE flag on enter and clears it on exit.
/// </summary>
public class LS_AsyncMerge : BaseLeaderSkill
{
    public LS_AsyncMerge() { }

    public override void OnEnter()
    {
        GlobalStatus.TOWER_ASYNC_MERGE = true;
    }

    public override void OnExit()
    {
        GlobalStatus.TOWER_ASYNC_MERGE = false;
    }
}

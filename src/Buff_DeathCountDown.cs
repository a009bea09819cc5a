/// <summary>
/// Shows the duration, truncated, as a death countdown on entry and on each update. When the buff
/// ends, it sets team hp to 0 and updates the hp display by minus the max hp. Exit hides the
/// countdown.
/// </summary>
public class Buff_DeathCountDown : BaseBuff
{
    public Buff_DeathCountDown()
    { }

    public override void OnEnter()
    {
        BaseSingleton<Battle2DGui>.GetInstance().ShowDeathCount((int)duration);
    }

    public override void OnDurationUpdate()
    {
        BaseSingleton<Battle2DGui>.GetInstance().ShowDeathCount((int)duration);
    }

    public override void OnEndBuff()
    {
        TeamController.GetInstance().Hp = 0;
        TeamController.GetInstance().UpdatePlayerHpUi(-TeamController.GetInstance().TeamMaxHp, true, true);
    }

    public override void OnExit()
    {
        BaseSingleton<Battle2DGui>.GetInstance().HideDeathCount();
    }
}

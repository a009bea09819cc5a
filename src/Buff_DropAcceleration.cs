using FSTower;

/// <summary>
/// 方塊落下加速 magnitude 倍。
/// </summary>
public class Buff_DropAcceleration : BaseBuff
{
    public Buff_DropAcceleration()
    { }

    public override void OnEnter()
    {
        FSTowerController.GetInstance().AddGravityRatio("Buff_DropAcceleration", magnitude);
    }

    public override void OnExit()
    {
        FSTowerController.GetInstance().RemoveGravityRatio("Buff_DropAcceleration");
    }
}

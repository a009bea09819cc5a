/*
 * Adds magnitude as a gravity ratio under its own key on entry and removes that key on exit.
 */
using FSTower;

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

/*
 * Re-initialises the drag time when the buff enters, and again on exit after magnitude has been
 * zeroed.
 */
using UnityEngine;

public class Buff_BonusTime : BaseBuff
{
    public Buff_BonusTime()
    { }

    public override void OnEnter()
    {
        RoundTimeController.GetInstance().InitCurrentDragTime();
    }

    public override void OnExit()
    {
        magnitude = 0;
        RoundTimeController.GetInstance().InitCurrentDragTime();
    }
}

/*
 * Adds magnitude to the tower stat chainDurationExtend on enter and subtracts magnitude on exit,
 * so magnitude must not change in between or the stat keeps a leftover offset.
 */
using AntiCheatTools.ProtectedTypes;
using UnityEngine;
using FSTower;


public class Buff_ComboChainDurationIncrease : BaseBuff
{
    public Buff_ComboChainDurationIncrease()
    { }

    public override void OnEnter()
    {
        //延長 ComboChain 的持續時間
        FSTowerStat stat = FSTowerController.GetInstance().stat;
        stat.chainDurationExtend = (float)stat.chainDurationExtend + magnitude;
    }

    public override void OnExit()
    {
        FSTowerStat stat = FSTowerController.GetInstance().stat;
        stat.chainDurationExtend = (float)stat.chainDurationExtend - magnitude;
    }
}

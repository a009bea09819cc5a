/*
 * Registers an IncreaseRequire buff on one block type for _duration units of _timeType.
 */
using UnityEngine;
using System.Collections.Generic;
using AntiCheatTools.ProtectedTypes;
/// <summary>
/// <para> 요구치 증가 </para>
/// </summary>
public class AS_DropRate : BaseActiveSkill
{
    BlockType _brick;
    floatProtected _magnitude;
    BuffTime _timeType;
    intProtected _duration;
    public AS_DropRate(BlockType brick, floatProtected magnitude, int duration, BuffTime timeType)
    {
        _brick = brick;
        _magnitude = magnitude;
        _timeType = timeType;
        _duration = duration;
    }

    protected override void OnSuccess()
    {
        // The magnitude is scaled by 100 before it is passed, so 0.25 arrives as 25. The single
        // target block travels in the value list.
        BaseSingleton<PlayerBuffManager>.GetInstance().AddActiveSkillBuff(-1, this.iconId, BuffState.IncreaseRequire, BuffType.FallBrickWeight, _magnitude * 100, _duration, _timeType, description, new List<object>() { _brick });
        base.OnSuccess();
    }

}

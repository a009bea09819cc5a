/*
 * Registers a RecoveryEnhance buff with _factor as magnitude for _duration units of _timeType,
 * then completes through the base callback.
 */
using UnityEngine;
using AntiCheatTools.ProtectedTypes;
public class AS_RecoveryEnhance : BaseActiveSkill
{
    floatProtected _factor;
    intProtected _duration;
    BuffTime _timeType;
    public AS_RecoveryEnhance(float factor, int duration, BuffTime timeType)
    {
        _factor = factor;
        _duration = duration;
        _timeType = timeType;
    }

    protected override void OnSuccess()
    {
        BaseSingleton<PlayerBuffManager>.GetInstance().AddActiveSkillBuff(-1, this.iconId, BuffState.RecoveryEnhance, BuffType.RecoveryEnhance, _factor, _duration, _timeType, description);
        base.OnSuccess();
    }
}

/*
 * Registers a DropAcceleration buff with _dropRatio as its magnitude and _time as its duration in
 * _buffType units, then runs the self-boost base.
 */
using UnityEngine;
using AntiCheatTools.ProtectedTypes;
/// <summary>
/// 일정 턴 동안 브릭 낙하 속도 up
/// </summary>
public class AS_DropAcceleration : AS_SelfBoost
{

    floatProtected _dropRatio; //드랍 스피드 배율
    floatProtected _time;
    BuffTime _buffType;
    /// <summary>
    /// Only the first three arguments shape the buff; the trailing ones configure the AS_SelfBoost
    /// base.
    /// </summary>
    public AS_DropAcceleration(float dropRatio, float time, BuffTime buffType, int duration = 0, int boostType = 0, float boostRatio = 0, int skillMagnitudeType = -1) : base(duration, boostType, boostRatio, skillMagnitudeType)
    {
        
        _dropRatio = dropRatio;
        _time = time;
        _buffType = buffType;
    }

    protected override void OnSuccess()
    {
        BaseSingleton<PlayerBuffManager>.GetInstance().AddActiveSkillBuff(-1, this.iconId, BuffState.DropAcceleration, BuffType.Acceleration, _dropRatio, _time, _buffType, description);
        base.OnSuccess();
    }

}

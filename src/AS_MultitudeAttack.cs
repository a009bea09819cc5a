/*
 * Registers a MultitudeAttack buff lasting _time units of _type, passing 0 as its magnitude, then
 * runs the self-boost base.
 */
using UnityEngine;
using AntiCheatTools.ProtectedTypes;
public class AS_MultitudeAttack : AS_SelfBoost
{
    intProtected _time;
    BuffTime _type;
    public AS_MultitudeAttack(int time, BuffTime type, int duration = 0, int boostType = 0, float boostRatio = 0, int skillMagnitudeType = -1) : base(duration, boostType, boostRatio, skillMagnitudeType)
    {
        _time = time;
        _type = type;
    }

    protected override void OnSuccess()
    {
        BaseSingleton<PlayerBuffManager>.GetInstance().AddActiveSkillBuff(-1, this.iconId, BuffState.MultitudeAttack, BuffType.MultitudeAttack, 0, _time, _type, description);
        base.OnSuccess();
    }
}

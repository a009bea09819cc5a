/*
 * Registers a MergeAcceleration buff of type Acceleration, using _mergeRatio as magnitude and
 * _duration in _buffType units, then fires the completion callback through the base.
 */
using UnityEngine;
using AntiCheatTools.ProtectedTypes;
public class AS_MergeAcceleration : BaseActiveSkill
{
    floatProtected _mergeRatio;
    floatProtected _duration;
    BuffTime _buffType;
    public AS_MergeAcceleration(float mergeRatio, float duration, BuffTime buffType)
    {
        _mergeRatio = mergeRatio;
        _duration = duration;
		_buffType = buffType;
    }

    protected override void OnSuccess()
    {
        BaseSingleton<PlayerBuffManager>.GetInstance().AddActiveSkillBuff(-1, this.iconId, BuffState.MergeAcceleration, BuffType.Acceleration, _mergeRatio, _duration, _buffType, description);
        base.OnSuccess();
    }
}

/*
 * Registers a ForcedUpgrade buff for one block type, with _factor as magnitude and _duration in
 * _timeType units.
 */
using UnityEngine;
using System.Collections.Generic;
using AntiCheatTools.ProtectedTypes;
public class AS_EliminateInsert : BaseActiveSkill
{
    BlockType _blockType;
    floatProtected _factor; //증가배율;
    floatProtected _duration;
    BuffTime _timeType;
    public AS_EliminateInsert(BlockType blockType, float factor, float duration, BuffTime timeType)
    {
        _blockType = blockType;
        _factor = factor;
        _duration = duration;
        _timeType = timeType;
    }

    protected override void OnSuccess()
    {
        // Target index -1 is used here, as in every AddActiveSkillBuff call in these skills except
        // AS_SelfAttackEnhance, which passes the owner's team index.
        BaseSingleton<PlayerBuffManager>.GetInstance().AddActiveSkillBuff(-1, this.iconId, BuffState.ForcedUpgrade, BuffType.ForcedUpgrade, _factor, _duration, _timeType, description, new List<object>() { _blockType } as List<object>);
        base.OnSuccess();
    }
}

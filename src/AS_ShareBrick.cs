/*
 * Adds a ShareBrick buff that carries the chosen block types and attributes, with _factor as
 * magnitude and a duration always counted in rounds.
 */
using UnityEngine;
using System.Collections.Generic;
using AntiCheatTools.ProtectedTypes;
/// <summary>
/// <para> 효과 공유 </para>
/// </summary>
public class AS_ShareBrick : BaseActiveSkill
{
    List<BlockType> _blocks;
    List<AttributeType> _attributes;

    floatProtected _factor;
    intProtected _duration;
    public AS_ShareBrick(List<BlockType> blocks, List<AttributeType> attributes, float factor, int duration)
    {
        _blocks = blocks;
        _attributes = attributes;
        _factor = factor;
        _duration = duration;
    }

    protected override void OnSuccess()
    {
        // Both lists go into one value list, blocks first and then attributes. A null list is
        // skipped, so the buff may carry an empty list.
        List<object> value = new List<object>();
        if (_blocks != null)
        {
            for (int i = 0; i < _blocks.Count; i++)
                value.Add(_blocks[i]);
        }
        if (_attributes != null)
        {
            for (int i = 0; i < _attributes.Count; i++)
                value.Add(_attributes[i]);
        }
        BaseSingleton<PlayerBuffManager>.GetInstance().AddActiveSkillBuff(-1, this.iconId, BuffState.ShareBrick, BuffType.ShareBrick, _factor, _duration, BuffTime.Round, description, value);
        base.OnSuccess();
    }
}

/*
 * Adds a brick buff that multiplies the gain from the chosen block types by _multiplier for
 * _duration units of the given BuffTime, then completes through the time-bonus base.
 */
using System.Collections.Generic;
using AntiCheatTools.ProtectedTypes;
/// <summary>
///  일정 턴 동안 특정 이펙트 획득량 2배
/// </summary>
public class AS_DoubleBrick : AS_TimeBonus
{
    intProtected _duration;
    List<BlockType> _targetBrick;
    BuffTime _type;
    intProtected _multiplier;

    public AS_DoubleBrick(List<BlockType> targetBrick, int duration, BuffTime type, int multiplier,
                          int round = 0, float extendTime = 0, int extendType = 0) : base(round, extendTime, extendType)
    {
        _targetBrick = targetBrick;
        _duration = duration;
        _type = type;
        _multiplier = multiplier;
    }

    protected override void OnSuccess()
    {
        // The buff manager takes its extra values as a List<object>, so each BlockType is copied
        // in one by one.
        List<object> blocks = new List<object>();

        for (int i = 0; i < _targetBrick.Count; i++)
        {
            blocks.Add(_targetBrick[i]);
        }

        BaseSingleton<PlayerBuffManager>.GetInstance().AddActiveSkillBuff(-1, this.iconId, BuffState.DoubleBrick, BuffType.BrickBuff, _multiplier, _duration, _type, description, blocks);
        base.OnSuccess();
    }
}

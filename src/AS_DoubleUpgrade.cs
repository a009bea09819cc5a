using System.Collections.Generic;
using AntiCheatTools.ProtectedTypes;
/// <summary>
///  특정 브릭의 진화시 일정 턴 동안 랜덤으로 추가로 하급 브릭 획득
/// </summary>
public class AS_DoubleUpgrade : BaseActiveSkill
{
    intProtected _duration;
    List<BlockType> _targetBrick;
    /// <summary> 중복 적용 가능 브릭 갯수제한 </summary>
    /// <remarks> 0인 경우 중복 적용 제한 없네요 </remarks>
    int _limitBrickCount;
    BuffTime _type;

    public AS_DoubleUpgrade(List<BlockType> targetBrick, int duration,
        BuffTime type, int limitBrickCount = 0)
    {
        _targetBrick = targetBrick;
        _duration = duration;
        _type = type;
        _limitBrickCount = limitBrickCount;
    }
    
    protected override void OnSuccess()
    {
        // Order matters. Element 0 is _limitBrickCount, and the target brick types follow, so
        // readers must take the limit first.
        List<object> valueList = new List<object>();
        valueList.Add(_limitBrickCount);

        for (int i = 0; i < _targetBrick.Count; i++)
        {
            valueList.Add(_targetBrick[i]);
        }

        // The magnitude is 0. The limit and the bricks carry the effect.
        BaseSingleton<PlayerBuffManager>.GetInstance().AddActiveSkillBuff(-1, this.iconId, BuffState.DoubleUpgrade, BuffType.BrickBuff, 0, _duration, _type, description, valueList);
        base.OnSuccess();
    }
}

/*
 * Weakens the guard of the current wave's enemies. It adds a GuardBreak buff to the enemy buff
 * manager and plays an effect on each living enemy. An optional block cost gates the skill:
 * CanCast checks that the blocks are present, and OnSuccess consumes them before adding the buff.
 * The self-boost base runs whether or not the buff was added.
 */
using UnityEngine;
using AntiCheatTools.ProtectedTypes;
/// <summary>
/// <para> 수비 견고함 깨기 </para>
/// </summary>
public class AS_GuardBreak : AS_SelfBoost
{
    floatProtected _factor; //증가배율;
    intProtected _duration;
    BuffTime _timeType;
    BlockType _consumeBrickType;
    intProtected _consumeAmount;



    public AS_GuardBreak(float factor, int duration, BuffTime timeType, BlockType consumeBrickType = BlockType.None,
                         int consumeAmount = 0, int selfBoostDuration = 0, int boostType = 0, float boostRatio = 0, int skillMagnitudeType = -1) :
                                        base(selfBoostDuration, boostType, boostRatio, skillMagnitudeType)
    {
        // The stored factor is the complement of the argument: factor 0.3 is kept as 0.7.
        _factor = 1 - factor;
        _duration = duration;
        _timeType = timeType;
        _consumeBrickType = consumeBrickType;
        _consumeAmount = consumeAmount;
    }
    public override bool CanCast()
    {
        if(_consumeBrickType != BlockType.None)
        {
            // A consume amount of -1 means spend every block of the type, so only one is required
            // to cast.
            if((int)_consumeAmount == -1)
            {
                return _ContainsBlocks(_consumeBrickType, 1);
            }
            else
            {
                return _ContainsBlocks(_consumeBrickType, _consumeAmount);
            }
        }
        return true;
    }
    
    protected override void OnSuccess()
    {
        if(_consumeBrickType != BlockType.None)
        {
            if((int)_consumeAmount == -1)
            {
                _ConsumeAllBlocks(_consumeBrickType);
                _AddBuff();
                
            }
            else
            {
                // The count is checked again before consuming. If it falls short, no blocks are
                // spent and no buff is added.
                if(_ContainsBlocks(_consumeBrickType, _consumeAmount))
                {
                    _ConsumeBlocks(_consumeBrickType, _consumeAmount);
                    _AddBuff();
                    
                }
            }
            
        }
        else
        {
            _AddBuff();
        }
        
        base.OnSuccess();
    }

    void _AddBuff()
    {
        EnemyBuffManager.GetInstance().AddBuff(iconId, BuffState.GuardBreak, BuffType.GuardBreak,
                                               _factor, _duration, _timeType, id);
        foreach (var enemy in BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic.Values)
        {
            // Null or dead enemies get no effect, and positions are mapped into the perspective
            // camera first.
            if (enemy != null && !enemy.IsDead)
            {
                SkillEffectController.GetInstance().ShowGuardBreak(
                    Battle2DGui.GetInstance().ConvertToPerspCameraPos(enemy.hitPoint.position));
            }
        }
    }
}

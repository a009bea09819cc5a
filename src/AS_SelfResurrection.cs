/*
 * Adds a SelfResurrection buff with _factor as magnitude for _duration units of _timeType,
 * optionally costing blocks of the listed types. A null list means no cost. A consume amount of -1
 * spends all matching blocks and needs only one present to cast.
 */
using UnityEngine;
using System.Collections.Generic;
using AntiCheatTools.ProtectedTypes;


// <para>자버프</para>
public class AS_SelfResurrection : BaseActiveSkill
{

    floatProtected _factor; //증가배율;
    intProtected _duration;
    BuffTime _timeType;
    List<BlockType> _consumeBrickType;
    intProtected _consumeAmount;

    public AS_SelfResurrection(float factor, int duration, BuffTime timeType, 
                               List<BlockType> consumeBrickType = null, int consumeAmount = 0)
    {
        _factor = factor;
        _duration = duration;
        _timeType = timeType;
        _consumeBrickType = consumeBrickType;
        _consumeAmount = consumeAmount;
    }
    /// <summary>
    /// Casting depends only on the block cost; with no cost it is always allowed.
    /// </summary>
    public override bool CanCast()
    {
        if (_consumeBrickType != null)
        {
            if ((int)_consumeAmount == -1)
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
        if(_consumeBrickType != null)
        {

            if((int)_consumeAmount == -1)
            {
                _ConsumeAllBlocks(_consumeBrickType);
                _AddBuff();
            }
            else
            {
                // The count is checked again before spending. When it falls short, no blocks are
                // consumed and no buff is added, yet base.OnSuccess still runs.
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
        // The target is -1 here, whereas AS_SelfAttackEnhance aims its buff at the owner's team
        // index.
        BaseSingleton<PlayerBuffManager>.GetInstance().AddActiveSkillBuff(-1, this.iconId, BuffState.SelfResurrection, BuffType.SelfResurrection, _factor, _duration, _timeType, description);
    }

}

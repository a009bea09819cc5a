/*
 * Restores team HP by an amount chosen by SkillMagnitudeType, optionally paying a block cost and
 * reducing bind afterwards. CanCast refuses when the team is at full HP or the required blocks are
 * missing. OnSuccess consumes blocks, computes and applies the heal, and starts the battle
 * calculation. It then applies the bind reduction and calls QABattle.HideAndShow before
 * completing.
 */
using UnityEngine;
using FSTower;

using AntiCheatTools.ProtectedTypes;
/// <summary>
/// <para> 체력 회복 </para>
/// </summary>
public class AS_Heal : BaseActiveSkill
{


    /// <summary> 고정 수치 혹은 잔체 최대 체력의 비율 </summary>
    SkillMagnitudeType _type;
    floatProtected _healAmount;
    intProtected _reduceBind;
    BlockType _consumeBrickType;
    intProtected _consumeAmount;

    public AS_Heal(SkillMagnitudeType type, float healAmount, int reduceBind = 0, BlockType consumeBrickType = BlockType.None, int consumeAmount = 0)
    {
        _type = type;
        _healAmount = healAmount;
        _reduceBind = reduceBind;
        _consumeBrickType = consumeBrickType;
        _consumeAmount = consumeAmount;
    }
    public override bool CanCast()
    {
        if (BaseSingleton<TeamController>.GetInstance().TeamMaxHp == BaseSingleton<TeamController>.GetInstance().Hp)
        {
            return false;
        }
        if (_consumeBrickType != BlockType.None)
        {
            // -1 means consume all blocks of the type, so one block is enough to cast.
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
        if (_consumeBrickType != BlockType.None)
        {
            if ((int)_consumeAmount == -1)
            {
                _ConsumeAllBlocks(_consumeBrickType);

            }
            else
            {
                _ConsumeBlocks(_consumeBrickType, _consumeAmount);

            }
        }
        // Ratio scales the owner's Recovery: Recovery 200 with 1.5 gives 300 before RoundUp.
        // MaxRatio scales the team's maximum HP. Fixed truncates the stored value, so 12.9 heals
        // 12. Any other type leaves the heal at 0.
        int healAmount = 0;
        switch (_type)
        {
            case SkillMagnitudeType.Ratio:
                healAmount = GameMaths.RoundUp((float)owner.Recovery * _healAmount);
                break;
            case SkillMagnitudeType.MaxRatio:
                healAmount = GameMaths.RoundUp(BaseSingleton<TeamController>.GetInstance().TeamMaxHp * _healAmount);
                break;
            case SkillMagnitudeType.Fixed:
                healAmount = (int)(float)_healAmount;
                break;
        }
        BaseSingleton<AttackController>.GetInstance().RestoreHpSkill(healAmount);
        
        BaseSingleton<AttackController>.GetInstance().StartBattleCalculation();
        // Zero skips the bind reduction.
        if (_reduceBind != 0)
        {
            BaseSingleton<TeamController>.GetInstance().ReduceBind(_reduceBind);
        }
        QABattle.GetInstance().HideAndShow(2f);
        base.OnSuccess();
    }
}

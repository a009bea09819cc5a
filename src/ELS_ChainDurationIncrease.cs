/*
 * Adds a fixed amount to the tower's chain duration extension on activation and subtracts the same
 * amount on deactivation. The stat returns to its earlier value only if the two calls come in
 * pairs.
 */
using FSTower;

public class ELS_ChainDurationIncrease : BaseEliminateSkill
{
    private AntiCheatTools.ProtectedTypes.floatProtected _increase;

    public ELS_ChainDurationIncrease(float increase)
    {
        _increase = increase;
        eliminateSkillType = 5;
        eliminateSkillIcon = 4;
        eliminateSkillBonus = 2;
    }

    public override void ActivateSkill()
    {
        base.ActivateSkill();

        FSTowerStat stat = FSTowerController.GetInstance().stat;

        stat.chainDurationExtend += _increase;
    }

    public override void DeactivateSkill(bool isDisableEffect = true)
    {
        base.DeactivateSkill(true);

        FSTowerStat stat = FSTowerController.GetInstance().stat;

        stat.chainDurationExtend -= _increase;
    }
}

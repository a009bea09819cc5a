/*
 * Starts the tower's solid mode on activation and ends it on deactivation, each after the base
 * skill's own handling.
 */
using FSTower;

public class ELS_SolidTower : BaseEliminateSkill
{
    public ELS_SolidTower()
    {
    }

    public override void ActivateSkill()
    {
        base.ActivateSkill();

        FSTowerController.GetInstance().StartSolidTower();
    }

    public override void DeactivateSkill(bool isDisableEffect = true)
    {
        base.DeactivateSkill(true);

        FSTowerController.GetInstance().EndSolidTower();
    }
}

/*
 * Adds a gravity ratio to the tower while the skill is active and removes it on exit.
 */
using AntiCheatTools;
using ProtectedTypes = AntiCheatTools.ProtectedTypes;
using FSTower;

public class ES_DropAcceleration : BaseEnemySkill
{
    private ProtectedTypes.floatProtected _dropRatio;
    public ES_DropAcceleration(float dropRatio)
    {
        _dropRatio = dropRatio;
    }

    public override void OnEnter()
    {
        // The key includes id so that several instances add separate entries, and OnExit must
        // build the same key to remove this one.
        BaseSingleton<FSTowerController>.GetInstance().AddGravityRatio("ES_DropAcceleration" + @id, _dropRatio);
    }

    public override void OnExit()
    {
        BaseSingleton<FSTowerController>.GetInstance().RemoveGravityRatio("ES_DropAcceleration" + @id);
    }
}

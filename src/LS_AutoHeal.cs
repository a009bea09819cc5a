/*
 * Heals the team after each enemy skill phase by an amount that is decided during the round.
 * OnStartRound sets the amount to zero. Any block assignment of three or more main blocks sets it
 * to healFactor times one teammate's Recovery. The amount passes through GameMaths.RoundUp.
 */
using ProtectedTypes = AntiCheatTools.ProtectedTypes;

public class LS_AutoHeal : BaseLeaderSkill
{
    private ProtectedTypes.floatProtected _healFactor;
    private ProtectedTypes.intProtected _healAmount;

    public LS_AutoHeal(float healFactor)
    {
        _healFactor = new ProtectedTypes.floatProtected(healFactor);
    }

    public override void OnEnter()
    {
        AttackController.GetInstance().AssignBlockEvent += OnAssignBlock;
    }

    public override void OnExit()
    {
        AttackController.GetInstance().AssignBlockEvent -= OnAssignBlock;
    }

    public override void OnStartRound()
    {
        _healAmount = new ProtectedTypes.intProtected(0);
    }

    /// <summary>
    /// Slot 0 supplies Recovery for the zero type and slot 5 for every other type. For example,
    /// factor 1.5 with Recovery 100 gives RoundUp(150). A later qualifying assignment overwrites
    /// the amount and does not add to it.
    /// </summary>
    private void OnAssignBlock(object sender, AssignBlockEventArgs e)
    {
        if (e.mainBlockCount >= 3)
        {
            if (teamMemberType == 0)
                _healAmount = new ProtectedTypes.intProtected(GameMaths.RoundUp(_healFactor * TeamController.GetInstance().GetTeammate(0).Recovery));
            else
                _healAmount = new ProtectedTypes.intProtected(GameMaths.RoundUp(_healFactor * TeamController.GetInstance().GetTeammate(5).Recovery));
        }
    }

    /// <summary>
    /// Skips the heal when the team is dead. Otherwise it sends the round's amount, which is still
    /// zero if no assignment qualified.
    /// </summary>
    public override void OnEnemySkillEnd()
    {
        if (!TeamController.GetInstance().IsDead())
        {
            TeamController.GetInstance().AssignAutoHeal(_healAmount);
        }

    }
}

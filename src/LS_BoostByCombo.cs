/*
 * Leader skill that adds a fixed number of combos after every merge outside Fever, while
 * subscribed between OnEnter and OnExit.
 */
using FSTower;
using AntiCheatTools.ProtectedTypes;

public class LS_BoostByCombo : BaseLeaderSkill
{
    intProtected _combo;

    public LS_BoostByCombo(int combo)
    {
        _combo = combo;
    }

    public override void OnEnter()
    {
        FSTowerController.GetInstance().MergeFinishEvent += _MergeFinish;
    }

    public override void OnExit()
    {
        FSTowerController.GetInstance().MergeFinishEvent -= _MergeFinish;
    }

    private void _MergeFinish(object sender, MergeFinishEventArgs e)
    {
        // Merges during Fever add nothing from this skill.
        if (BaseSingleton<BattleController>.GetInstance().state != BattleState.Fever)
        {
            FSTowerController.GetInstance().AddCombo(_combo);
        }
    }
}

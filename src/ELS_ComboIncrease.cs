/*
 * Gives merges credited to this skill outside Fever a chance to add extra combo. The constructor
 * attaches the handler and the finalizer detaches it.
 */
using FSTower;

public class ELS_ComboIncrease : BaseEliminateSkill
{
    private AntiCheatTools.ProtectedTypes.floatProtected _chance;
    private AntiCheatTools.ProtectedTypes.intProtected _increase;

    public ELS_ComboIncrease(float chance, int increase)
    {
        _chance = chance;
        _increase = increase;
        eliminateSkillType = 6;
        eliminateSkillIcon = 4;
        eliminateSkillBonus = 0;

        FSTowerController.GetInstance().MergeFinishEvent += _MergeFinish;
    }

    ~ELS_ComboIncrease()
    {
        FSTowerController.GetInstance().MergeFinishEvent -= _MergeFinish;
    }

    private void _MergeFinish(object sender, MergeFinishEventArgs e)
    {
        if (e.eliminateSkillUnderEffect == this &&
            BaseSingleton<BattleController>.GetInstance().state != BattleState.Fever &&
            Rand.Range(0, 1f, Rand.SKILL) < _chance)
        {
            // Calls AddCombo(1) _increase times instead of passing the full amount once. A zero or
            // negative _increase adds nothing.
            for (int i = 0; i < _increase; i++)
            {
                FSTowerController.GetInstance().AddCombo(1);
            }
        }
    }
}

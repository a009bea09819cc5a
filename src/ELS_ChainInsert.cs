/*
 * Outside Fever, each merge credited to this skill may queue an insert drop of one block type.
 * This happens when the chain count is a positive multiple of the interval and a draw falls under
 * the chance. The constructor attaches the handler and OnExit removes it.
 */
using FSTower;

public class ELS_ChainInsert : BaseEliminateSkill
{
    private BlockType _block;
    private AntiCheatTools.ProtectedTypes.intProtected _chain;
    private AntiCheatTools.ProtectedTypes.floatProtected _chance;

    public ELS_ChainInsert(BlockType block, int chain, float chance)
    {
        _block = block;
        _chain = chain;
        _chance = chance;
        eliminateSkillType = 4;
        eliminateSkillIcon = 3;
        eliminateSkillBonus = 0;

        FSTowerController.GetInstance().MergeFinishEvent += _MergeFinish;
    }

    public override void OnExit()
    {
        FSTowerController.GetInstance().MergeFinishEvent -= _MergeFinish;
    }

    private void _MergeFinish(object sender, MergeFinishEventArgs e)
    {
        if (e.eliminateSkillUnderEffect == this &&
            BaseSingleton<BattleController>.GetInstance().state != BattleState.Fever &&
            FSTowerController.GetInstance().stat.chainCount > 0 &&
            FSTowerController.GetInstance().stat.chainCount % _chain == 0 &&
            Rand.Range(0, 1f, Rand.SKILL) < _chance)
        {
            FSTowerController.GetInstance().blockDropHandler.AddInsertDrop(_block);
        }
    }
}

/*
 * An eliminate skill that, after a qualifying merge, may queue a replacement block to drop in. It
 * subscribes to the tower's merge-finish event when constructed and unsubscribes in OnExit, so
 * OnExit must run or the handler stays attached.
 */
using System.Collections.Generic;
using FSTower;

public class ELS_BrickInsertCountConditional : BaseEliminateSkill
{
    private AntiCheatTools.ProtectedTypes.intProtected _count;
    private List<BlockType> _fromBlock;
    private List<BlockType> _toBlock;
    private AntiCheatTools.ProtectedTypes.floatProtected _chance;
    private bool _changeHint;

    public ELS_BrickInsertCountConditional(int count, List<BlockType> fromBlock, List<BlockType> toBlock, float chance, bool changeHint = false)
    {
        _count = count;
        _fromBlock = fromBlock;
        _toBlock = toBlock;
        _chance = chance;
        _changeHint = changeHint;
        eliminateSkillType = 4;
        eliminateSkillIcon = 3;
        eliminateSkillBonus = 4;

        FSTowerController.GetInstance().MergeFinishEvent += _MergeFinish;
    }

    public override void OnExit()
    {
        FSTowerController.GetInstance().MergeFinishEvent -= _MergeFinish;
    }

    private void _MergeFinish(object sender, MergeFinishEventArgs e)
    {
        // Acts only when this skill is the one in effect, the battle is not in Fever, and the
        // merge's main block count reaches _count.
        if (e.eliminateSkillUnderEffect == this &&
            BaseSingleton<BattleController>.GetInstance().state != BattleState.Fever &&
            e.mainBlockCount >= _count)
        {
            // fromBlock and toBlock are parallel lists: with fromBlock [A, B] and toBlock [C, D],
            // a main block of B queues D.
            int index = _fromBlock.IndexOf(e.mainBlockType);

            if (index >= 0 && Rand.Range(0, 1f, Rand.SKILL) < _chance)
            {
                if (_changeHint)
                {
                    FSTowerController.GetInstance().blockDropHandler.AddInsertDrop(_toBlock[index], Rand.Range(1, 5, Rand.SKILL));
                }
                else
                {
                    FSTowerController.GetInstance().blockDropHandler.AddInsertDrop(_toBlock[index]);
                }
            }
        }
    }
}

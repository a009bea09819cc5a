/*
 * Turns merges of listed blocks into a chance of queuing an insert drop of a paired block. The two
 * lists are matched by position: a merge whose main block sits at index i of the source list
 * queues the block at index i of the target list. The handler is attached in the constructor and
 * detached in the finalizer.
 */
using System;
using System.Collections.Generic;
using FSTower;

public class ELS_BrickInsertConditional : BaseEliminateSkill
{
    private List<BlockType> _fromBlock;
    private List<BlockType> _toBlock;
    private AntiCheatTools.ProtectedTypes.floatProtected _chance;
    private bool _changeHint;

    public ELS_BrickInsertConditional(List<BlockType> fromBlock, List<BlockType> toBlock, float chance, bool changeHint = false)
    {
        _fromBlock = fromBlock;
        _toBlock = toBlock;
        _chance = chance;
        _changeHint = changeHint;
        eliminateSkillType = 4;
        eliminateSkillIcon = 3;
        eliminateSkillBonus = 4;

        FSTowerController.GetInstance().MergeFinishEvent += _MergeFinish;
    }

    ~ELS_BrickInsertConditional()
    {
        FSTowerController.GetInstance().MergeFinishEvent -= _MergeFinish;
    }

    private void _MergeFinish(object sender, MergeFinishEventArgs e)
    {
        if (e.eliminateSkillUnderEffect == this &&
            BaseSingleton<BattleController>.GetInstance().state != BattleState.Fever)
        {
            // IndexOf returns -1 for an unlisted block, which skips the roll. The target list must
            // be at least as long as the source list.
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

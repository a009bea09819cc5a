/*
 * Counts bricks cleared by merges credited to this skill. Each time the running total reaches a
 * threshold, it rolls a chance to queue an insert drop of the configured block. Activation queues
 * one such drop straight away. OnEnter and OnExit attach and detach the merge-finish handler, so
 * merges only count between those two calls. The running total is saved and loaded under the
 * caller's key, so a partial count survives a restore.
 */
using System;
using FSTower;
using UnityEngine;

public class ELS_BrickInsert : BaseEliminateSkill
{
    private BlockType _block;
    private AntiCheatTools.ProtectedTypes.floatProtected _mainChance;
    private AntiCheatTools.ProtectedTypes.floatProtected _chance;
    private bool _changeHint;
    private AntiCheatTools.ProtectedTypes.intProtected _count;
    private AntiCheatTools.ProtectedTypes.intProtected _totalCount;

    /// <summary>
    /// The plain count and chances are assigned to the protected fields through their implicit
    /// conversions. The running total starts at zero.
    /// </summary>
    public ELS_BrickInsert(BlockType block, int count, float mainChance, float chance, bool changeHint = false)
    {
        _block = block;
        mainBlock = block;
        _count = count;
        _mainChance = mainChance;
        _chance = chance;
        _changeHint = changeHint;
        _totalCount = 0;
        eliminateSkillType = 4;
        eliminateSkillIcon = 3;
        eliminateSkillBonus = 4;
    }

    public override void OnEnter()
    {
        FSTowerController.GetInstance().MergeFinishEvent += _MergeFinish;
    }

    public override void OnExit()
    {
        FSTowerController.GetInstance().MergeFinishEvent -= _MergeFinish;
    }

    public override void ActivateSkill()
    {
        base.ActivateSkill();

        FSTowerController.GetInstance().blockDropHandler.AddInsertDrop(_block);
    }

    private void _MergeFinish(object sender, MergeFinishEventArgs e)
    {
        // A merge counts only if its result names this instance as the skill in effect and the
        // battle is not in the Fever state.
        if (e.eliminateSkillUnderEffect == this &&
            BaseSingleton<BattleController>.GetInstance().state != BattleState.Fever)
        {
            _totalCount += e.mainBlockCount;

            // One large merge can trigger several rolls. With _count 3 and a total of 7, it rolls
            // twice and carries 1 to the next merge. A positive _count is expected.
            while (_totalCount >= _count)
            {
                float chance;

                // The main chance applies when the merge's main block matches the configured
                // block; any other block uses the general chance.
                if (e.mainBlockType == _block)
                {
                    chance = _mainChance;
                }
                else
                {
                    chance = _chance;
                }

                // Each pass makes its own draw, and the threshold is used up whether or not the
                // drop is queued. With chance 0.4, a draw of 0.25 queues a drop and a draw of 0.6
                // does not.
                if (Rand.Range(0, 1f, Rand.SKILL) < chance)
                {
                    if (_changeHint)
                    {
                        FSTowerController.GetInstance()
                            .blockDropHandler.AddInsertDrop(_block, Rand.Range(1, 5, Rand.SKILL));
                    }
                    else
                    {
                        FSTowerController.GetInstance().blockDropHandler.AddInsertDrop(_block);
                    }
                }

                _totalCount -= _count;
            }
        }
    }

    public override void SaveParameter(string key)
    {
        base.SaveParameter(key);

        // Only the running total is stored; the count and chances come back from the constructor.
        Restore.GetInstance().AddData("Parse5", key + "kg#", (int)_totalCount);
    }

    public override void LoadParameter(string key)
    {
        base.LoadParameter(key);

        _totalCount = Restore.GetInstance().LoadData<int>("Parse5", key + "kg#");
    }
}

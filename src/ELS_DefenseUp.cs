/*
 * Raises the skill's defense buff by a fixed factor whenever a merge credited to it meets one of
 * up to three triggers. The triggers are a merge of at least three bricks, a merge of at least
 * five bricks, or every Nth qualifying merge. With the main-block option, only merges whose main
 * block belongs to the owner's attribute count, and that list is filled at round start. In
 * accumulate mode, brick counts carry over between merges instead of being judged per merge. The
 * brick and merge tallies are saved and restored under the caller's key.
 */
using System.Collections.Generic;
using FSTower;
using UnityEngine;

public class ELS_DefenseUp : BaseEliminateSkill
{
    private AntiCheatTools.ProtectedTypes.intProtected _factor;
    private bool _isMerge3;
    private bool _isMerge5;
    private bool _isMainBlock;
    private List<BlockType> _mainBlock;
    private AntiCheatTools.ProtectedTypes.intProtected _comboCount;
    private AntiCheatTools.ProtectedTypes.boolProtected _isAccumulate;
    private AntiCheatTools.ProtectedTypes.intProtected _accumulateBrickCount;
    private AntiCheatTools.ProtectedTypes.intProtected _accumulateCombo;

    /// <summary>
    /// isEliminate3 and isEliminate5 switch on the two size triggers. A comboCount of zero or less
    /// turns off the Nth-merge trigger.
    /// </summary>
    public ELS_DefenseUp(int factor, bool isEliminate3, bool isEliminate5, bool isMainBlock, int comboCount, bool isAccumulate)
    {
        _factor = factor;
        _isMerge3 = isEliminate3;
        _isMerge5 = isEliminate5;
        _isMainBlock = isMainBlock;
        _comboCount = comboCount;
        _isAccumulate = isAccumulate;
        _accumulateBrickCount = 0;
        _accumulateCombo = 0;
        eliminateSkillType = 2;
        eliminateSkillIcon = 2;
        eliminateSkillBonus = 0;

        FSTowerController.GetInstance().MergeFinishEvent += _MergeFinish;
    }

    public override void OnExit()
    {
        FSTowerController.GetInstance().MergeFinishEvent -= _MergeFinish;
    }

    public override void OnStartRound()
    {
        if (_isMainBlock)
        {
            // Rebuilt at every round start. With the main-block option on, this must run before
            // any merge is checked, because each trigger reads this list.
            _mainBlock = GameUtils.AttributeTypeToBlockType(owner.Attribute);
        }
    }

    private void _MergeFinish(object sender, MergeFinishEventArgs e)
    {
        if (e.eliminateSkillUnderEffect == this &&
            BaseSingleton<BattleController>.GetInstance().state != BattleState.Fever)
        {
            if (_isMerge3 &&
                (!_isMainBlock || _mainBlock.Contains(e.mainBlockType)))
            {
                if (!_isAccumulate)
                {
                    if (e.mainBlockCount >= 3)
                    {
                        _AddDefenseBuff();
                    }
                }
                else
                {
                    // Leftovers carry over between merges. Starting from 0, merges of 2 and then 2
                    // bricks reach 4, grant one buff and leave 1.
                    _accumulateBrickCount += e.mainBlockCount;

                    while (_accumulateBrickCount >= 3)
                    {
                        _AddDefenseBuff();

                        _accumulateBrickCount -= 3;
                    }
                }
            }

            if (_isMerge5 &&
                (!_isMainBlock || _mainBlock.Contains(e.mainBlockType)))
            {
                if (!_isAccumulate)
                {
                    if (e.mainBlockCount >= 5)
                    {
                        _AddDefenseBuff();
                    }
                }
                else
                {
                    // This adds to the same tally the three-brick branch just used. With both
                    // triggers on, a 4-brick merge from an empty tally gives a buff there (leaving
                    // 1), then reaches 5 here for a second buff.
                    _accumulateBrickCount += e.mainBlockCount;

                    while (_accumulateBrickCount >= 5)
                    {
                        _AddDefenseBuff();

                        _accumulateBrickCount -= 5;
                    }
                }
            }

            if (_comboCount > 0 &&
                (!_isMainBlock || _mainBlock.Contains(e.mainBlockType)))
            {
                // Counts qualifying merges, not bricks. With _comboCount 3, every third qualifying
                // merge grants a buff.
                _accumulateCombo++;

                while (_accumulateCombo >= _comboCount)
                {
                    _AddDefenseBuff();

                    _accumulateCombo -= _comboCount;
                }
            }
        }
    }

    private void _AddDefenseBuff()
    {
        defenseBuff += _factor;

        // Kept within 0..100. With factor 30, the fourth buff stops at 100 instead of 120.
        defenseBuff = Mathf.Clamp(defenseBuff, 0, 100);
    }

    public override void SaveParameter(string key)
    {
        base.SaveParameter(key);

        List<object> list = new List<object>();
        list.Add((int)_accumulateBrickCount);
        list.Add((int)_accumulateCombo);

        // Both tallies go into one serialized list in a fixed order, and LoadParameter reads them
        // back by index.
        Restore.GetInstance().AddData("Parse5", key + "kg#", ObjectSerializer.SerializeObject(list));
    }

    public override void LoadParameter(string key)
    {
        base.LoadParameter(key);

        string listString = Restore.GetInstance().LoadData<string>("Parse5", key + "kg#");
        // An empty string means nothing was stored, so the tallies keep their current values.
        if (listString != string.Empty)
        {
            List<object> list = ObjectSerializer.DeserializeObject<List<object>>(listString);
            _accumulateBrickCount = (int)list[0];
            _accumulateCombo = (int)list[1];
        }
    }
}

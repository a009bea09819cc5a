/*
 * Builds a heal amount in magnitude during a drag. Single removals of the chosen block types, and
 * merges of three or more of them, add shares of the team's max HP, and each merge also clamps the
 * running total. The handlers are attached in the constructor and detached in OnExit.
 */
using System;
using System.Collections.Generic;
using AntiCheatTools.ProtectedTypes;
using FSTower;
using UnityEngine;

public class Buff_AutoHealByBrickAmount : BaseBuff
{
    private List<BlockType> _brickType = new List<BlockType>();
    public Buff_AutoHealByBrickAmount()
    {
        BattleController.StartDragEvent += _StartDrag;
        BaseSingleton<FSTowerController>.GetInstance().SingleRemoveEvent += _SingleRemove;
        BaseSingleton<FSTowerController>.GetInstance().MergeFinishEvent += _MergeFinish;
    }

    public override void OnExit()
    {
        BattleController.StartDragEvent -= _StartDrag;
        BaseSingleton<FSTowerController>.GetInstance().SingleRemoveEvent -= _SingleRemove;
        BaseSingleton<FSTowerController>.GetInstance().MergeFinishEvent -= _MergeFinish;
    }

    private void _StartDrag()
    {
        magnitude = 0;
        // Resets the total on each drag and reads block types as boxed ints from parameter[3]
        // onward. _brickType is never cleared, so each drag appends the same types again; the
        // Contains checks are unaffected.
        for (int i = 3; i < parameter.Count; i++)
        {
            _brickType.Add((BlockType)(int)parameter[i]);
        }
    }
    /// <summary>
    /// 單一方塊消除時
    /// </summary>
    private void _SingleRemove(object sender, SingleRemoveEventArgs e)
    {
        if (_brickType.Contains(e.blockProperty.type))
        {
            magnitude += GameMaths.RoundUp((float)parameter[0] * BaseSingleton<TeamController>.GetInstance().TeamMaxHp);
        }
    }

    private void _MergeFinish(object sender, MergeFinishEventArgs e)
    {
        if (_brickType.Contains(e.mainBlockType) && e.mainBlockCount >= 3)
        {
            // Example: TeamMaxHp 1000, parameter[1] of 0.01 and a 4-block merge give 0.01 × 4 ×
            // 1000 = 40 before GameMaths.RoundUp. The parameter[2] cap is checked only here, not
            // after single removals.
            magnitude += GameMaths.RoundUp(e.mainBlockCount * (float)parameter[1] * BaseSingleton<TeamController>.GetInstance().TeamMaxHp);
        }
        if (magnitude > GameMaths.RoundUp((float)parameter[2] * BaseSingleton<TeamController>.GetInstance().TeamMaxHp))
        {
            magnitude = GameMaths.RoundUp((float)parameter[2] * BaseSingleton<TeamController>.GetInstance().TeamMaxHp);
        }
    }
}

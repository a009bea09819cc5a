/*
 * Runs a timed phase in which the tower is in NoMergeDragging state and upgraded blocks cannot be
 * dragged. OnSuccess hands a coroutine to the manager through GameTools.DoAction with a 0.3f
 * argument. The coroutine switches battle and tower states, counts down, restores the blocks and
 * states, and only then fires the completion callback. StopTimer ends the countdown early by
 * zeroing the shared _timer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AntiCheatTools.ProtectedTypes;
using FSTower;
/// <summary>
/// <para> 야바위 </para>
/// </summary>
public class AS_ElimiateStop : AS_TimeBonus
{
    intProtected _duration;
    /// <summary>
    /// Seconds left in the phase, written by both the coroutine and StopTimer.
    /// </summary>
    float _timer;


    public AS_ElimiateStop(int duration, int round = 0, float extendTime = 0, int extendType = 0) : base(round, extendTime, extendType)
    {
        _duration = duration;
    }

    protected override void OnSuccess()
    {
        GameTools.DoAction(() => { manager.RunCoroutine(_EliminateStop_Co(_duration)); }, 0.3f);
    }

    protected IEnumerator _EliminateStop_Co(int time)
    {
		_timer = time;
		BaseSingleton<BattleController>.GetInstance().state = BattleState.ActiveSkillAttack;
        BaseSingleton<FSTowerController>.GetInstance().state = TowerState.NoMergeDragging;
		_DisableUpgradedBlocks();
        BaseSingleton<FSTowerController>.GetInstance().visual.DraggingBackgroundOn();
        UiTimer.GetInstance().StartTimeStopMode();
        SkillEffectController.GetInstance().ShowEliminateStopEffect();
		// Ticks once per frame. The bar fraction starts at 1 (5 of 5, for example) and falls
		// toward 0.
		while( _timer > 0)
		{
			_timer -= Time.deltaTime;
            UiTimer.GetInstance().SetTimerBar(_timer / (int)_duration);
            UiTimer.GetInstance().UpdateDragTimer(_timer);
			yield return null;
		}
        
        SkillEffectController.GetInstance().HideEliminateStopEffect();
        UiTimer.GetInstance().EndTimeStopMode();
		
        // A one-frame wait separates hiding the UI from re-enabling the blocks, and another
        // follows before completion.
        yield return 0;
		
		_EnableUpgradedBlocks();
		
        yield return 0;
		base.OnSuccess();

		// States return to normal only after the completion callback has run.
		BaseSingleton<BattleController>.GetInstance().state = BattleState.Dragging;
        BaseSingleton<FSTowerController>.GetInstance().state = TowerState.Dragging;
    }



    public override void StopTimer()
    {
        _timer = 0;
    }


    void _DisableUpgradedBlocks()
    {
        for (int i = 0; i < BaseSingleton<FSTowerController>.GetInstance().towerBlocks.Count; i++)
        {
            FSTowerBlock block = BaseSingleton<FSTowerController>.GetInstance().towerBlocks[i];
            if (FSTowerSettings.IsUpgradedBlock(block))
            {
                block.DisableDrag();
            }
        }
    }
    void _EnableUpgradedBlocks()
    {
        for (int i = 0; i < BaseSingleton<FSTowerController>.GetInstance().towerBlocks.Count; i++)
        {
            FSTowerBlock block = BaseSingleton<FSTowerController>.GetInstance().towerBlocks[i];
            if (FSTowerSettings.IsUpgradedBlock(block))
            {
                block.EnableDrag();
            }
        }
    }
}

/*
 * Gives the player an extra timed drag phase with the tower in UpDownDragging state. OnSuccess
 * starts a coroutine on the manager that switches battle and tower states, counts down each frame
 * with UI updates, then restores both states. Completion fires only after the countdown, and
 * StopTimer ends it early by zeroing _timer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AntiCheatTools.ProtectedTypes;
using FSTower;
/// <summary>
/// <para> 드래그 가능 시간 증가 </para>
/// UiTimer, UiTimer.prefab
/// </summary>
public class AS_TimeStop : AS_TimeBonus
{
    intProtected _duration;
    float _timer;

    
    public AS_TimeStop(int duration, int round = 0, float extendTime = 0, int extendType = 0) : base(round, extendTime, extendType)
    {
        _duration = duration;
    }

    protected override void OnSuccess()
    {
        manager.RunCoroutine(_TimeStop_Co(_duration));
    }
    protected IEnumerator _TimeStop_Co(int time)
    {
        // Adds 0.3 seconds of slack, so with _duration 5 the bar starts at 5.3 / 5 = 1.06.
        _timer = time + 0.3f;
        BaseSingleton<BattleController>.GetInstance().state = BattleState.ActiveSkillAttack;
        BaseSingleton<FSTowerController>.GetInstance().state = TowerState.UpDownDragging;
        BaseSingleton<FSTowerController>.GetInstance().visual.DraggingBackgroundOn();
        UiTimer.GetInstance().StartTimeStopMode();
        SkillEffectController.GetInstance().ShowTimeStopEffect();
    
        while( _timer > 0)
        {
            _timer -= Time.deltaTime;
            UiTimer.GetInstance().SetTimerBar(_timer / (int)_duration);
            UiTimer.GetInstance().UpdateDragTimer(_timer);
            yield return null;
        }
        
        SkillEffectController.GetInstance().HideTimeStopEffect();
        UiTimer.GetInstance().EndTimeStopMode();
        // One frame passes before the completion callback and the return to Dragging.
        yield return 0;
        base.OnSuccess();

        BaseSingleton<BattleController>.GetInstance().state = BattleState.Dragging;
        BaseSingleton<FSTowerController>.GetInstance().state = TowerState.Dragging;
		
        
    }
    public override void StopTimer()
    {
        _timer = 0;
    }
}

/*
 * Fades the tower in or out each frame, but only while some enemy in the current wave is Size4x4.
 * In WaitDrag, a touch that begins with no monster touched fades the tower in, and a stationary
 * touch while a monster is touched fades it out. Outside WaitDrag, it fades in once when the tower
 * is Dragging, and _isDone stops repeats until WaitDrag runs again.
 */
using UnityEngine;
using FSTower;

public class FSTowerFading : MonoBehaviour
{
    /// <summary>
    /// Set after the one-shot fade-in and cleared on every WaitDrag frame, so each drag gets one
    /// fade-in.
    /// </summary>
    bool _isDone = false;
    public void Update()
    {
        bool showTower = false;
        if (BaseSingleton<BattleEnemyController>.GetInstance() != null)
        {
            foreach (var node in BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic)
            {
                if (node.Value.size == MonsterSize.Size4x4)
                {
                    showTower = true;
                    break;
                }
            }
        }
        if (showTower)
        {
            if(BaseSingleton<FSTowerController>.GetInstance().state == TowerState.WaitDrag)
            {
                // Every active touch is handled in turn, so two touches in one frame can fade the
                // tower both in and out in the same Update.
                foreach (Touch touch in Input.touches)
                {
                    switch (touch.phase)
                    {
                        case TouchPhase.Began:
                            if (!BaseSingleton<FSTowerController>.GetInstance().isMonsterTouched)
                                BaseSingleton<FSTowerController>.GetInstance().TowerFadeIn();
                            break;
                        case TouchPhase.Stationary:
                            if (BaseSingleton<FSTowerController>.GetInstance().isMonsterTouched)
                                BaseSingleton<FSTowerController>.GetInstance().TowerFadeOut();
                            break;
                    }
                }
                _isDone = false;
            } else if(!_isDone)
            {
                if(BaseSingleton<FSTowerController>.GetInstance().state == TowerState.WaitDrag ||
                    BaseSingleton<FSTowerController>.GetInstance().state == TowerState.Dragging)
                {
                    BaseSingleton<FSTowerController>.GetInstance().TowerFadeIn();
                    _isDone = true;
                }
            }
        }
    }
}

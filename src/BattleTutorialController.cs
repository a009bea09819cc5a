/*
 * Runs the guided battle on floor 1. OnInit turns tutorial mode on only for that floor. OnEnter
 * then zeroes one drop rate entry, queues a fixed block sequence into the drop handler's tip list,
 * and subscribes to battle and tower events. When a wave waits for a drag, waves 0 to 3 freeze
 * every block but one type, make all blocks unconnectable, and show a finger, arrow and mask over
 * the allowed block. Wave 4 instead fills every teammate's skill cooldown. Starting a drag hides
 * the pointers and re-enables dragging, and a single removal restores merging and movement.
 * isShowHint gates the setup and is set again on every NextWaveEvent.
 */
using UnityEngine;
using FSTower;
using System.Collections.Generic;

public class BattleTutorialController : BaseStageController<BattleTutorialController>
{
    /// <summary>
    /// Kept so _HideFinger can destroy the looping tween started in _ShowFinger.
    /// </summary>
    private GoTween _fingerTween;

    /// <summary>
    /// Decided in OnInit; OnEnter and OnDestroy both check it, so the event handlers are added and
    /// removed as a pair.
    /// </summary>
    [HideInInspector]
    public bool isTutorial;

    /// <summary>
    /// Shown and animated over the allowed block in waves 0 to 3, and hidden when a drag starts.
    /// </summary>
    public GameObject goFinger;

    public GameObject goArrow;

    public GameObject goMask;

    /// <summary>
    /// True after OnInit and after each NextWaveEvent; cleared once the wave 4 setup has run.
    /// </summary>
    [HideInInspector]
    public bool isShowHint = false;

    #region Init
    public override void OnInit()
    {
            //教学引导
            isTutorial = false;
            // Only floor id 1 enables the tutorial; every other floor leaves isTutorial false.
            if (YPData.curFloorData.floorId == 1)
            {
                isTutorial = true;
            }
        isShowHint = true;
    }

    public override void OnEnter()
    {
        if (isTutorial)
        {
            //没有黑块
            AddressProtectedManager.GetInstance().GetData().blockDropRate[8] = 0;

            // These five properties are added to blockDropHandler.tipBlockList 46 times in a fixed
            // order; heal appears once, as the 24th entry.
            TowerBlockProperty w = TowerBlockProperty.CreateFromType(BlockType.Water);
            TowerBlockProperty f = TowerBlockProperty.CreateFromType(BlockType.Fire);
            TowerBlockProperty n = TowerBlockProperty.CreateFromType(BlockType.Wind);
            TowerBlockProperty t = TowerBlockProperty.CreateFromType(BlockType.Thunder);
            TowerBlockProperty h = TowerBlockProperty.CreateFromType(BlockType.Heal);
                  
            FSTowerController.GetInstance().blockDropHandler.tipBlockList.Add(t);
            FSTowerController.GetInstance().blockDropHandler.tipBlockList.Add(t);
            FSTowerController.GetInstance().blockDropHandler.tipBlockList.Add(f);
            FSTowerController.GetInstance().blockDropHandler.tipBlockList.Add(f);
            FSTowerController.GetInstance().blockDropHandler.tipBlockList.Add(w);
            FSTowerController.GetInstance().blockDropHandler.tipBlockList.Add(w);
            FSTowerController.GetInstance().blockDropHandler.tipBlockList.Add(n);
            FSTowerController.GetInstance().blockDropHandler.tipBlockList.Add(w);
            FSTowerController.GetInstance().blockDropHandler.tipBlockList.Add(f);
            FSTowerController.GetInstance().blockDropHandler.tipBlockList.Add(t);
            FSTowerController.GetInstance().blockDropHandler.tipBlockList.Add(f);
            FSTowerController.GetInstance().blockDropHandler.tipBlockList.Add(w);
            FSTowerController.GetInstance().blockDropHandler.tipBlockList.Add(w);
            FSTowerController.GetInstance().blockDropHandler.tipBlockList.Add(f);
            FSTowerController.GetInstance().blockDropHandler.tipBlockList.Add(f);
            FSTowerController.GetInstance().blockDropHandler.tipBlockList.Add(n);
            FSTowerController.GetInstance().blockDropHandler.tipBlockList.Add(n);
            FSTowerController.GetInstance().blockDropHandler.tipBlockList.Add(t);
            FSTowerController.GetInstance().blockDropHandler.tipBlockList.Add(n);
            FSTowerController.GetInstance().blockDropHandler.tipBlockList.Add(n);
            FSTowerController.GetInstance().blockDropHandler.tipBlockList.Add(n);
            FSTowerController.GetInstance().blockDropHandler.tipBlockList.Add(t);
            FSTowerController.GetInstance().blockDropHandler.tipBlockList.Add(t);
            FSTowerController.GetInstance().blockDropHandler.tipBlockList.Add(h);
            FSTowerController.GetInstance().blockDropHandler.tipBlockList.Add(n);
            FSTowerController.GetInstance().blockDropHandler.tipBlockList.Add(n);
            FSTowerController.GetInstance().blockDropHandler.tipBlockList.Add(n);
            FSTowerController.GetInstance().blockDropHandler.tipBlockList.Add(t);
            FSTowerController.GetInstance().blockDropHandler.tipBlockList.Add(t);
            FSTowerController.GetInstance().blockDropHandler.tipBlockList.Add(f);
            FSTowerController.GetInstance().blockDropHandler.tipBlockList.Add(f);
            FSTowerController.GetInstance().blockDropHandler.tipBlockList.Add(w);
            FSTowerController.GetInstance().blockDropHandler.tipBlockList.Add(n);
            FSTowerController.GetInstance().blockDropHandler.tipBlockList.Add(n);
            FSTowerController.GetInstance().blockDropHandler.tipBlockList.Add(f);
            FSTowerController.GetInstance().blockDropHandler.tipBlockList.Add(f);
            FSTowerController.GetInstance().blockDropHandler.tipBlockList.Add(t);
            FSTowerController.GetInstance().blockDropHandler.tipBlockList.Add(t);
            FSTowerController.GetInstance().blockDropHandler.tipBlockList.Add(w);
            FSTowerController.GetInstance().blockDropHandler.tipBlockList.Add(w);
            FSTowerController.GetInstance().blockDropHandler.tipBlockList.Add(w);
            FSTowerController.GetInstance().blockDropHandler.tipBlockList.Add(t);
            FSTowerController.GetInstance().blockDropHandler.tipBlockList.Add(f);
            FSTowerController.GetInstance().blockDropHandler.tipBlockList.Add(n);
            FSTowerController.GetInstance().blockDropHandler.tipBlockList.Add(f);
            FSTowerController.GetInstance().blockDropHandler.tipBlockList.Add(f);



            // Removed again in OnDestroy under the same isTutorial check.
            BattleController.NextWaveEvent += _SetHint;
            BattleController.WaitDragEvent += _SetTutorialCondition;
            BattleController.StartDragEvent += _StartDrag;
            FSTowerController.GetInstance().SingleRemoveEvent += _SingleRemove;
        }
    }

    /// <summary>
    /// FSTowerController is null-checked because it may already be gone; the BattleController
    /// events are static, so they need no instance.
    /// </summary>
    protected override void OnDestroy()
    {
        if (isTutorial)
        {
            BattleController.NextWaveEvent -= _SetHint;
            BattleController.WaitDragEvent -= _SetTutorialCondition;
            BattleController.StartDragEvent -= _StartDrag;
            if (FSTowerController.GetInstance() != null)
            {
                FSTowerController.GetInstance().SingleRemoveEvent -= _SingleRemove;
            }
        }
        
        base.OnDestroy();
    }
    #endregion

    #region Battle Tutorial Process
    private void _SetHint()
    {
        isShowHint = true;
    }

    /// <summary>
    /// For waves 0 to 3, blocks of other types lose drag and are frozen, while blocks of the chosen
    /// type keep drag. pos ends as the position of the last matching block, or stays zero if none
    /// matches. Later waves with no case do nothing.
    /// </summary>
    private void _SetTutorialCondition()
    {
        #region Tutorial
        Vector3 pos = Vector3.zero;
        if (isShowHint)
        {
            switch (BattleController.GetInstance().CurrentWave)
            {
                case 0:
                    for (int i = 0; i < FSTowerController.GetInstance().towerBlocks.Count; i++)
                    {
                        if (!FSTowerSettings.IsBlockType(FSTowerController.GetInstance().towerBlocks[i], BlockType.Wind))
                        {
                            FSTowerController.GetInstance().towerBlocks[i].DisableDrag();
                            FSTowerController.GetInstance().towerBlocks[i].FreezeMovement = true;
                        }
                        else
                        {
                            FSTowerController.GetInstance().towerBlocks[i].EnableDrag();
                            pos = FSTowerController.GetInstance().towerBlocks[i].transform.position;
                        }

                        // Every block, the allowed one included, becomes Unconnectable;
                        // _SingleRemove sets them all back to Mergable.
                        FSTowerController.GetInstance().blockOpHelper.MakeBrickMergable(FSTowerController.GetInstance().towerBlocks[i], MergableType.Unconnectable);
                    }
                    // The hint visuals live in the 2D GUI space, so the tower-space block position
                    // is converted before placing them.
                    pos = _TowerToBattle2D(pos);
                    _ShowFinger(pos, 1);
                    _ShowArrow(pos, 1);
                    _ShowMask(pos);
                    break;
                case 1:
                    for (int i = 0; i < FSTowerController.GetInstance().towerBlocks.Count; i++)
                    {
                        if (!FSTowerSettings.IsBlockType(FSTowerController.GetInstance().towerBlocks[i], BlockType.Thunder))
                        {
                            FSTowerController.GetInstance().towerBlocks[i].DisableDrag();
                            FSTowerController.GetInstance().towerBlocks[i].FreezeMovement = true;
                        }
                        else
                        {
                            FSTowerController.GetInstance().towerBlocks[i].EnableDrag();
                            pos = FSTowerController.GetInstance().towerBlocks[i].transform.position;
                        }

                        FSTowerController.GetInstance().blockOpHelper.MakeBrickMergable(FSTowerController.GetInstance().towerBlocks[i], MergableType.Unconnectable);
                    }
                    pos = _TowerToBattle2D(pos);
                    _ShowFinger(pos, 1);
                    _ShowArrow(pos, 1);
                    _ShowMask(pos);
                    break;
                case 2:
                    for (int i = 0; i < FSTowerController.GetInstance().towerBlocks.Count; i++)
                    {
                        if (!FSTowerSettings.IsBlockType(FSTowerController.GetInstance().towerBlocks[i], BlockType.Heal))
                        {
                            FSTowerController.GetInstance().towerBlocks[i].DisableDrag();
                            FSTowerController.GetInstance().towerBlocks[i].FreezeMovement = true;
                        }
                        else
                        {
                            FSTowerController.GetInstance().towerBlocks[i].EnableDrag();
                            pos = FSTowerController.GetInstance().towerBlocks[i].transform.position;
                        }

                        FSTowerController.GetInstance().blockOpHelper.MakeBrickMergable(FSTowerController.GetInstance().towerBlocks[i], MergableType.Unconnectable);
                    }
                    pos = _TowerToBattle2D(pos);
                    _ShowFinger(pos, 1);
                    _ShowArrow(pos, 1);
                    _ShowMask(pos);
                    break;
                case 3:
                    for (int i = 0; i < FSTowerController.GetInstance().towerBlocks.Count; i++)
                    {
                        if (!FSTowerSettings.IsBlockType(FSTowerController.GetInstance().towerBlocks[i], BlockType.Silver))
                        {
                            FSTowerController.GetInstance().towerBlocks[i].DisableDrag();
                            FSTowerController.GetInstance().towerBlocks[i].FreezeMovement = true;
                        }
                        else
                        {
                            FSTowerController.GetInstance().towerBlocks[i].EnableDrag();
                            pos = FSTowerController.GetInstance().towerBlocks[i].transform.position;
                        }

                        FSTowerController.GetInstance().blockOpHelper.MakeBrickMergable(FSTowerController.GetInstance().towerBlocks[i], MergableType.Unconnectable);
                    }
                    pos = _TowerToBattle2D(pos);
                    // Wave 3 passes dir -1, so the finger moves left and the arrow is mirrored;
                    // waves 0 to 2 use 1.
                    _ShowFinger(pos, -1);
                    _ShowArrow(pos, -1);
                    _ShowMask(pos);
                    break;
                case 4:
                    for (int i = 0; i < FSTowerController.GetInstance().towerBlocks.Count; i++)
                    {
                        // Wave 4 shows no pointer; it re-enables dragging on every block.
                        FSTowerController.GetInstance().towerBlocks[i].EnableDrag();
                    }
                    if (BattleController.GetInstance() != null)
                    {
                        // Each teammate gets skill level 1 and a cooldown equal to LongestSkillCD,
                        // with an effect shown at its icon, found by TeamIndex.
                        foreach (KeyValuePair<int, TeammateData> pair in TeamController.GetInstance().teamData)
                        {
                                SkillEffectController.GetInstance().ShowIncreaseCdEffect(Battle2DGui.GetInstance().charIcon[pair.Value.TeamIndex].transform.position);
                                pair.Value.Card.currentSkillLevel = 1;
                                pair.Value.CurrentSkillCD = pair.Value.LongestSkillCD;
                        }
                    }
                    AudioManager.GetInstance().PlaySfx(SFXBattle.ES_IncreaseCD);
                    // CheckTeammateSkillComplete runs 1.7 seconds later instead of right away.
                    GameTools.DoAction(delegate() 
                    {
                            TeamController.GetInstance().CheckTeammateSkillComplete();
                    }, 1.7f);
                    
                    // Clearing the flag makes the wave 4 setup run once; the next NextWaveEvent
                    // sets it again.
                    isShowHint = false;
                    break;
            }
        }
        #endregion
    }

    /// <summary>
    /// On the first drag the finger, arrow and mask disappear together, and control is then
    /// unlocked.
    /// </summary>
    private void _StartDrag()
    {
        _HideFinger();
        _HideArrow();
        _HideMask();
        _LockControlTime();
    }

    /// <summary>
    /// While fewer than three turns have been played, the round timer is force-ended. Drag is then
    /// enabled on every block, undoing DisableDrag from the wave setup; FreezeMovement stays set
    /// until _SingleRemove.
    /// </summary>
    private void _LockControlTime()
    {
        if (BattleStatController.GetTotalTurns() < 3)
        {
            RoundTimeController.GetInstance().ForceEndTimer();
        }
        for (int i = 0; i < FSTowerController.GetInstance().towerBlocks.Count; i++)
        {
            FSTowerController.GetInstance().towerBlocks[i].EnableDrag();
        }
    }
    #endregion
    
    #region Utility
    /// <summary>
    /// Moves the point to the tower world's z and projects it through the tower camera to viewport
    /// coordinates. It then unprojects through the Battle2DGui orthographic camera, so the hint
    /// lands over the block on screen.
    /// </summary>
    private Vector3 _TowerToBattle2D(Vector3 pos)
    {
        pos.z = FSTowerController.GetInstance().towerWorld.transform.position.z;
        pos = FSTowerController.GetInstance().towerCamera.WorldToViewportPoint(pos);
        pos = Battle2DGui.GetInstance().GetOrthoCamera().ViewportToWorldPoint(pos);
        return pos;
    }

    private void _ShowFinger(Vector3 pos, int dir)
    {
        goFinger.SetActive(true);
        goFinger.transform.position = pos;

       

        // The target is computed from the local position after the world placement: 140 units
        // along x times dir, over 1.2 seconds with SineIn. It repeats with iterations -1 after a
        // 0.5 second delay.
        _fingerTween = Go.to(goFinger.transform, 1.2f, new GoTweenConfig().localPosition(goFinger.transform.localPosition + GameTools.V3(140 * dir, 0, 0), false).setEaseType(GoEaseType.SineIn).setIterations(-1).setDelay(0.5f));
    }

    private void _HideFinger()
    {
        if (_fingerTween != null)
        {
            _fingerTween.destroy();
        }
        goFinger.SetActive(false);
    }

    private void _ShowArrow(Vector3 pos, int dir)
    {
        goArrow.SetActive(true);
        goArrow.transform.position = pos;
        // An x scale of 1 or -1 mirrors the arrow to match the finger's direction.
        goArrow.transform.localScale = GameTools.V3(1 * dir, 1, 1);
    }

    private void _HideArrow()
    {
        goArrow.SetActive(false);
    }

    private void _ShowMask(Vector3 pos)
    {
        goMask.SetActive(true);
        goMask.transform.position = pos;
    }

    private void _HideMask()
    {
        goMask.SetActive(false);
    }
    #endregion

    #region Listener
    /// <summary>
    /// After any single removal, all blocks become Mergable again and every block's FreezeMovement
    /// is cleared.
    /// </summary>
    private void _SingleRemove(object sender, SingleRemoveEventArgs e)
    {
        FSTowerController.GetInstance().blockOpHelper.MakeBrickMergable(FSTowerController.GetInstance().towerBlocks, MergableType.Mergable);
        FSTowerController.GetInstance().towerBlocks.ForEach(delegate(FSTowerBlock b, int i) 
        { 
            b.FreezeMovement = false; 
        });
    }
    #endregion
}

/*
 * Runs the tower half of a battle. It builds a set of handler objects in OnInit (stats, visuals,
 * block operations, drops, drag and merges) and ticks them in a fixed order from Update. It drives
 * a TowerState machine whose setter applies the side effects of each state: frame rate, ground
 * rotation, physics start and stop, and world fade in or out. The setter can also chain into
 * further states from callbacks. A list of TowerEvent records acts as shared flags that
 * UpdateTowerState and CanEndRound poll to decide when to hand control back to BattleController.
 * Finished merges go through HandleMergeFinish, which sends blocks to AttackController, raises
 * events and may start the fever coroutines.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using UnityEngine;

namespace FSTower
{
    /// <summary>
    /// Derives from BaseStageController with itself as the type argument, and other code reaches it
    /// through BaseSingleton&lt;FSTowerController&gt;.GetInstance(), as RemoveBlock does. OnInit
    /// must run before anything else here, because it creates the handlers and the event list that
    /// every other member uses.
    /// </summary>
    public class FSTowerController : BaseStageController<FSTowerController>
    {
        #region Constant Variables

        /// <summary>
        /// Length in seconds of the rebuild animation. RebuildProcessCo adds deltaTime divided by
        /// this value to its progress each frame, so progress reaches 1 after about 0.8 seconds of
        /// scaled time.
        /// </summary>
        const float _rebuildProcessDuration = 0.8f;
        /// <summary>
        /// Upper bound in seconds on the wait for rebuild locators to settle after the animation.
        /// Once it is exceeded the wait ends even if some locators have not reported stable.
        /// </summary>
        const float _rebuildWaitStableTimeout = 1f;

        #endregion

        #region Public Events
        /// <summary>
        /// Raised by TriggerMergeFinishEvent after a non-heal merge is processed. It is never
        /// raised while isPreloading is true, and its args come from the merge group.
        /// </summary>
        public event EventHandler<MergeFinishEventArgs> MergeFinishEvent;
        /// <summary>
        /// Raised from RemoveBlock for a single block removed outside FeverEffect, unless
        /// isRemoveOnly is set or a preload is running.
        /// </summary>
        public event EventHandler<SingleRemoveEventArgs> SingleRemoveEvent;
        /// <summary>
        /// Invoked straight after MergeFinishEvent with the raw merge group and under the same
        /// preload guard. It is a plain delegate field, so an assignment replaces any earlier
        /// subscriber.
        /// </summary>
        public Action<MergeGroup> MergeFinishWithMergeGroupEvent;
        #endregion

        #region Private Variables

        #region Handlers
        /// <summary>
        /// All handlers are created in OnInit with this controller passed in, exposed read-only
        /// through the properties below, and nulled in OnDestroy.
        /// </summary>
        FSTowerStat _stat;
        FSTowerVisualHandler _visual;
        FSTowerBlockOpHelper _blockOpHelper;
        FSTowerBlockHandler _blockHandler;
        FSTowerDropHandler _blockDropHandler;
        FSTowerDragHandlerRaycast _blockDragHandler;
        FSBlockMergeHandler _blockMergeHandler;
        #endregion
        Transform _transform;

        #region Public GameObjects
        /// <summary>
        /// Renders the tower. The FadingIn state switches it on and the end of FadingOut switches
        /// it off. Merges and removals also use it to turn world positions into screen points for
        /// the attack controller.
        /// </summary>
        public Camera towerCamera;
        public Transform BlockPoolStorage;
        public GameObject goBlockHolder;
        public TowerGround ground;
        public TowerWorld towerWorld;
        public Transform chargeHolder;
        public TowerMask mrTowerBackMask;
        #endregion

        #region Misc Script Control
        /// <summary>
        /// Counts of saved drop-queue blocks and saved tip blocks. OnRestore loads them, and they
        /// decide how many properties are read back.
        /// </summary>
        AntiCheatTools.ProtectedTypes.intProtected _restoreBlockCount = 0;
        AntiCheatTools.ProtectedTypes.intProtected _restoreTipCount = 0;
        bool isShowStatusBar = false;
        /// <summary>
        /// A value of -1 means no preload is active. Otherwise it holds the id of the Preload tower
        /// event, which isPreloading tests and PreloadCleanup clears one second after cleanup
        /// starts.
        /// </summary>
        public int preloadEventId = -1;
        /// <summary>
        /// PreloadCleanup sets this to true on every call, even when no preload was running.
        /// </summary>
        public bool readyForRealDrop = false;
        List<TowerEvent> _towerBlockEvents;
        /// <summary>
        /// Seconds spent in EndDrag. UpdateTowerState resets it in any other state and forces the
        /// round on once it reaches 5. HandleMergeFinish zeroes it, so each merge restarts that
        /// wait.
        /// </summary>
        AntiCheatTools.ProtectedTypes.floatProtected _endDragTimeout = 0;
        /// <summary>
        /// Node positions in the merge chain where the search for blocks to turn into produced
        /// types begins. HandleMergeFinish picks an entry by type index modulo the number of
        /// three-node groups.
        /// </summary>
        int[] _startingIndex = { 1, 4, 7, 10 };
        /// <summary>
        /// Reused by every HandleMergeFinish call to avoid allocation and cleared at its start. The
        /// merged list is the same object later handed to MergeDiamondEffect_NoFever_Co.
        /// </summary>
        List<FSTowerBlock> handleMergeFinish_mergedBlocks = new List<FSTowerBlock>();
        List<FSTowerBlock> handleMergeFinish_changeBlocks = new List<FSTowerBlock>();
        public bool isMonsterTouched = false;
        /// <summary>
        /// OnInit creates 26 locators. RebuildProcessCo indexes them by tower block position, so
        /// the block count must not exceed 26 when a rebuild starts.
        /// </summary>
        RebuildLocator[] _rebuildLocator;
        /// <summary>
        /// Collects the comma-separated type names of removed blocks inside
        /// AssignBlockToAttackController. It is emptied before that method returns.
        /// </summary>
        StringBuilder _assignBlock_sb = new StringBuilder();
        /// <summary>
        /// True while a saved battle is being restored. It makes towerBlockProperties return the
        /// restore drop list and changes the InitDrag handling in UpdateTowerState. RestoreBlocks,
        /// UpdateTowerState or OnRestore itself clear it again.
        /// </summary>
        bool haveRestore = false;
        /// <summary>
        /// Set for the whole run of either fever coroutine. It stops UpdateTowerState from ending
        /// the round early through CanEndRound, but not through the 5-second EndDrag timeout.
        /// </summary>
        bool _isPlayingFeverEffect = false;
        List<FSTowerBlock> feverEffectCo_basicList = new List<FSTowerBlock>();
        List<FSTowerBlock> feverEffectCo_upgradeList = new List<FSTowerBlock>();
        List<FeverSideEffect> feverEffectCo_effect = new List<FeverSideEffect>();
        AntiCheatTools.ProtectedTypes.intProtected mergeDiamondEventId = 0;
        List<FSTowerBlock> mergeDiamondEffect_NoFever_Co_changeList = new List<FSTowerBlock>();

        /// <summary>
        /// Priority of the last accepted ground rotation request. It starts at -1, so the first
        /// request at priority 0 or higher always applies.
        /// </summary>
        internal int _groundRotateSpeedPriority = -1;

        /// <summary>
        /// One named gravity request. AddGravityRatio replaces an existing node with the same name,
        /// so the list holds at most one node per name.
        /// </summary>
        struct GravityRatioNode
        {
            public string name;
            public float ratio;
        }
        List<GravityRatioNode> _gravityRatioList = new List<GravityRatioNode>();
        /// <summary>
        /// Multiplier most recently written into physics gravity by the GravityRatio setter.
        /// </summary>
        AntiCheatTools.ProtectedTypes.floatProtected _gravityRatio = 1f;


        /// <summary>
        /// The state setter copies the old state here before overwriting it, so transitions can
        /// depend on where they came from, such as FadingIn from Stand or Dragging from a fever
        /// state.
        /// </summary>
        TowerState _state;
        TowerState _lastState;
        #endregion
        #endregion

        #region Public Variables

        #region properties
        public FSTowerStat stat { get { return _stat; } }
        public FSTowerVisualHandler visual { get { return _visual; } }
        public FSTowerBlockOpHelper blockOpHelper { get { return _blockOpHelper; } }
        public FSTowerBlockHandler blockHandler { get { return _blockHandler; } }
        public FSTowerDropHandler blockDropHandler { get { return _blockDropHandler; } }
        public FSTowerDragHandlerRaycast blockDragHandler { get { return _blockDragHandler; } }
        public FSBlockMergeHandler blockMergeHandler { get { return _blockMergeHandler; } }
        public List<FSTowerBlock> towerBlocks { get { return _blockHandler.towerBlocks; } }
        /// <summary>
        /// During a restore, returns the drop handler's insertDropList itself. Otherwise it refills
        /// the shared assignPropList with the live block properties in tower order. That list is
        /// overwritten by the next call and emptied by AssignBlockToAttackController.
        /// </summary>
        public List<TowerBlockProperty> towerBlockProperties
        {
            get
            {
                if (haveRestore)
                    return _blockDropHandler.insertDropList;
                assignPropList.Clear();
                for (int i = 0; i < towerBlocks.Count; i++)
                    assignPropList.Add(towerBlocks[i].property);
                return assignPropList;
            }
        }
        public bool isTouchingBlock { get { return _blockDragHandler.isTouchingAndDetechedSomething; } }
        /// <summary>
        /// Does no bounds check. Valid indices are 0 to 25, as created in OnInit.
        /// </summary>
        public RebuildLocator GetRebuildLocator(int index) { return this._rebuildLocator[index]; }

        /// <summary>
        /// The setter is the state machine: it stores the previous state, assigns the new one, then
        /// runs the case for the new value. Several cases assign state again, either directly or in
        /// a completion callback, which re-enters this setter. In that case _lastState holds the
        /// intermediate state. Assigning the current value again re-runs its case.
        /// </summary>
        public TowerState state
        {
            get { return _state; }
            set
            {
                _lastState = _state;
                _state = value;

                Debug.Log("Tower State: " + value.ToString() + ", LastState: " + _lastState.ToString() + ", isDragable: " + blockDragHandler.isDragEnable);

                switch (_state)
                {
                    // Dragging runs at 60 fps with priority-2 ground rotation. After a fever state
                    // it sets every block falling. If the battle is already TowerStable it
                    // re-enters the setter as EndDrag, and otherwise it starts merge checks. The
                    // background-on call runs on every path, after any nested transition has
                    // returned.
                    case TowerState.Dragging:
                        Application.targetFrameRate = 60;
                        SetGroundRotate(40f, priority: 2);
                        if (_lastState == TowerState.Fever || _lastState == TowerState.FeverEffect)
                        {
                            towerBlocks.ForEach((b, i) =>
                            {
                                b.Falling(immediately: false);
                            });
                        }
                        else if (BaseSingleton<BattleController>.GetInstance().state == BattleState.TowerStable)
                        {
                            state = TowerState.EndDrag;
                        }
                        else
                            _blockMergeHandler.StartCheckMerge();
                        visual.DraggingBackgroundOn();
                        break;
                    // These two drag modes share the frame rate and rotation of Dragging, but
                    // start no merge checks and do not change the background.
                    case TowerState.NoMergeDragging:
                    case TowerState.UpDownDragging:
                        Application.targetFrameRate = 60;
                        SetGroundRotate(40f, priority: 2);

                        break;
                    case TowerState.InitDrag:
                        break;
                    // WaitDrag enables dragging and starts the ground's ready effect. It also
                    // removes the initial drop event, which makes Update return the drop speed cap
                    // to its normal value.
                    case TowerState.WaitDrag:
                        blockDragHandler.isDragEnable = true;
                        // Priority 1000 outranks every other request made in this class, so the
                        // later priority-2 and priority-8 calls are rejected unless the stored
                        // priority is lowered.
                        SetGroundRotate(0, priority: 1000);
                        ground.groundColorMask.ReadyDragEffect();
                        blockHandler.RemoveInitDropEvent();
                        break;
                    // FadingIn resets the ground colour and shows the camera. If a preload is
                    // still active it cleans it up and drops the restored blocks. It then starts
                    // physics and, when the recentre or fade-in completes, moves to CollapseReform
                    // if a Collapsed event exists, or to InitDrag otherwise.
                    case TowerState.FadingIn:
                        ground.groundColorMask.RGB = PublicColor.towerGroundDefaultColor[0];

                        towerCamera.gameObject.SetActive(true);
                        // Cleanup has to come before RestoreBlocks so the preload blocks are sent
                        // away before the saved blocks drop.
                        if (isPreloading())
                        {
                            PreloadCleanup();
                            Application.targetFrameRate = 60;
                            RestoreBlocks();
                        }
                        Phy.StartPhysics();
                        if (_lastState == TowerState.Stand)
                        {
                            // Coming from Stand, the tower recentres instead of fading in. If a
                            // recentre is already running, MoveToCenterWithDuration returns at
                            // once and this callback is not invoked.
                            MoveToCenterWithDuration(() =>
                            {
                                if (ContainsTowerEvent(TowerEventType.Collapsed))
                                {
                                    state = TowerState.CollapseReform;
                                }
                                else
                                {
                                    state = TowerState.InitDrag;
                                }

                            });
                        }
                        else
                        {
                            towerWorld.FadeIn(() =>
                            {
                                if (ContainsTowerEvent(TowerEventType.Collapsed))
                                {
                                    state = TowerState.CollapseReform;
                                }
                                else
                                {
                                    state = TowerState.InitDrag;
                                }

                            });
                        }

                        break;
                    // EndDrag stops input and clears drag visuals. UpdateTowerState then waits
                    // here for CanEndRound or for the 5-second timeout.
                    case TowerState.EndDrag:
                        blockDragHandler.isDragEnable = false;
                        visual.DraggingBackgroundOff();
                        visual.RemoveAllTimeBonusUI();
                        ground.groundColorMask.StopReadyDragEffect();
                        break;
                    // Stand runs at 30 fps, or at 60 when the low-FPS bit is set in the machine
                    // settings. It stops rotation, merge checks and physics, and updates heal
                    // state.
                    case TowerState.Stand:
                        Application.targetFrameRate = 30;
                        // A bitwise AND against the flag value, so any other bits set in
                        // curMachineSettings do not affect the test.
                        if ((YPData.curMachineSettings & (uint)MachineSettings.EHT_LowFPS) > 0)
                        {
                            Application.targetFrameRate = 60;
                        }
                        SetGroundRotate(0, priority: 1000);
                        _blockMergeHandler.StopCheckMerge();
                        _blockDropHandler.UpdateHeal();
                        Phy.StopPhysics();
                        ground.ResetSpotLight();
                        break;
                    // FadingOut cancels any running _TowerFadeIn coroutine. After the world
                    // fade-out it centres the blocks unless the tower collapsed, stops physics,
                    // sets Hidden and hides the camera.
                    case TowerState.FadingOut:

                        Application.targetFrameRate = 30;
                        if ((YPData.curMachineSettings & (uint)MachineSettings.EHT_LowFPS) > 0)
                        {
                            Application.targetFrameRate = 60;
                        }
                        SetGroundRotate(0, priority: 1000);
                        TowerStopFadeIn();
                        visual.DraggingBackgroundOff();
                        towerWorld.FadeOut(() =>
                        {
                            _blockDropHandler.UpdateHeal();
                            if (!ContainsTowerEvent(TowerEventType.Collapsed))
                                _blockHandler.CenterBlocksImmediate();
                            Phy.StopPhysics();
                            state = TowerState.Hidden;
                            towerCamera.gameObject.SetActive(false);
                            ground.ResetSpotLight();
                        });

                        break;
                    // Ground rotation ratio -180 at priority 8. It is accepted only if no request
                    // with a priority above 8 has been stored.
                    case TowerState.Fever:
                        SetGroundRotate(-180, 8);
                        TowerFeverController.StartFeverEffect();
                        // Dragging is re-enabled only when fever starts straight from EndDrag,
                        // where it had been turned off.
                        if (_lastState == TowerState.EndDrag)
                        {
                            blockDragHandler.isDragEnable = true;
                            visual.RenderBackgroundOn();
                        }
                        break;
                    // When the tower has not collapsed, the coroutine converts the blocks.
                    // Otherwise fever ends at once and the fever buff is shown one second later if
                    // an icon id is set and a buff is present.
                    case TowerState.FeverEffect:
                        if (!ContainsTowerEvent(TowerEventType.Collapsed))
                        {
                            StartCoroutine(FeverEffectCo());
                        }
                        else
                        {
                            BaseSingleton<BattleController>.GetInstance().EndFeverAction();
                            GameTools.DoAction(() =>
                            {
                                if (BaseSingleton<FeverSkillManager>.GetInstance().GetIconId() != 0 && BaseSingleton<FeverSkillManager>.GetInstance().containBuff)
                                {
                                    BaseSingleton<Battle2DGui>.GetInstance().ShowFeverBuff();
                                }
                            }, duration: 1f);
                        }
                        break;
                    // Rebuilds, then clears every Collapsed event and returns to InitDrag. If a
                    // rebuild is already running, RebuildTower returns without queuing this
                    // callback.
                    case TowerState.CollapseReform:
                        RebuildTower(() =>
                        {
                            RemoveTowerEvent(TowerEventType.Collapsed);
                            state = TowerState.InitDrag;
                        });

                        break;
                }
            }
        }
        #endregion

        #endregion

        public override void OnPreLoad()
        {
        }

        #region Methods

        #region Init / Destroy
        /// <summary>
        /// Only -1 counts as not preloading. Every other id, including 0 from the first generated
        /// event, counts as preloading.
        /// </summary>
        public bool isPreloading()
        {
            if (preloadEventId == -1) return false;
            return true;
        }

        /// <summary>
        /// Call this method in GoToBattle
        /// </summary>
        public void Preload()
        {
            // A second call while a preload is registered returns before doing anything. The event
            // id is stored first, so the merge and removal events raised below are suppressed by
            // isPreloading.
            if (preloadEventId == -1)
            {
                preloadEventId = AddTowerEvent(TowerEventType.Preload, this);
            }
            else return;

            Watchdog.Log("<color=#8181FEff>FSTowerController.Preload: " + Watchdog.ReadTimer("GoToBattle", true) + " ms ***</color>");

            var rt = RenderTextureHolder.Current;
            blockHandler.StartDropBlocks();
            // Both counters are set to 3 for the three preload drops. The lines after them read
            // towerBlocks[0] to [2], so these drops must leave at least three blocks in the list.
            blockDropHandler.blockOnSceneCount = 3;
            blockDropHandler.blockNeedToDrop = 3;
            _blockHandler.HandleDropBlock(true, false);
            _blockHandler.HandleDropBlock(true, false);
            _blockHandler.HandleDropBlock(true, false);
            // The three blocks are placed 0.25 apart at y -10, -9.75 and -9.5, and each is handed
            // to the drag handler's first-drag preload.
            var pos = towerBlocks[0].gameObject.transform.position;
            pos.y = -10f;
            towerBlocks[0].gameObject.transform.position = pos;
            blockDragHandler.OnTouchPreloadForFirstDrag(towerBlocks[0]);
            pos = towerBlocks[1].gameObject.transform.position;
            pos.y = -9.75f;
            towerBlocks[1].gameObject.transform.position = pos;
            blockDragHandler.OnTouchPreloadForFirstDrag(towerBlocks[1]);
            pos = towerBlocks[2].gameObject.transform.position;
            pos.y = -9.5f;
            towerBlocks[2].gameObject.transform.position = pos;
            blockDragHandler.OnTouchPreloadForFirstDrag(towerBlocks[2]);

            blockDropHandler.blockOnSceneCount = 0;
            // Steps physics for 1 second and starts merge checks, so the preload blocks settle and
            // can be tested for merges before cleanup.
            Phy.RunPhysics(1f);
            _blockMergeHandler.StartCheckMerge();

            // Cleanup runs 1 second later. FadingIn may call it sooner, and the preloadEventId
            // guard inside PreloadCleanup covers both paths.
            GameTools.DoAction(PreloadCleanup, 1f);
        }

        public void PreloadCleanup()
        {
            // Starts a RemoveMove for block 0 until the list is empty. The loop ends only because
            // each removal takes the block out of towerBlocks.
            if (preloadEventId != -1)
            {
                while (towerBlocks.Count > 0)
                {
                    var b = towerBlocks[0];
                    StartCoroutine(b.RemoveMove(speedRatio: 10));
                }
                _blockMergeHandler.StopCheckMerge();
                // The Preload event and its id stay for one more second, so isPreloading keeps
                // suppressing events, stats and sounds until then.
                GameTools.DoAction(() =>
                {
                    RemoveTowerEvent(preloadEventId);
                    preloadEventId = -1;
                }, 1f);
            }
            Debug.Log("RemoveAllTimeBonusUI");
            visual.RemoveAllTimeBonusUI();
            readyForRealDrop = true;

            Watchdog.Log("<color=#8181FEff>FSTowerController.PreloadCleanup: " + Watchdog.ReadTimer("GoToBattle", true) + " ms ***</color>");
        }

        /// <summary>
        /// Creates the event list and shared lists, then the handlers, with the block handler
        /// before the others. The drag handler receives the z distance from the camera to the block
        /// holder as its depth.
        /// </summary>
        public override void OnInit()
        {
            UpdateCameraForResulotionNStatusBar(forceUpdate: true);
            Phy.GetWorld();
            // Default cap on downward drop speed. Update swaps in -4.44 while an InitDrop event
            // exists and restores this value afterwards.
            PhySettings.MaxDropVelocityY = -2.96f;

            _towerBlockEvents = new List<TowerEvent>();
            this.assignPropList = new List<TowerBlockProperty>();
            this.assignTypeList = new List<BlockType>();

            this._stat = new FSTowerStat(this);
            this._blockHandler = new FSTowerBlockHandler(this);
            this._blockHandler.Init(this.goBlockHolder, 6);
            this._blockDropHandler = new FSTowerDropHandler(this);
            this._blockDragHandler = new FSTowerDragHandlerRaycast(this, towerCamera, goBlockHolder.transform.position.z - towerCamera.transform.position.z);
            this._blockMergeHandler = new FSBlockMergeHandler(this);

            _blockOpHelper = new FSTowerBlockOpHelper(this);
            _visual = new FSTowerVisualHandler(this);
            ground.Init();

            RebuildLocator.ResetCounter();
            // One tiny 0.01 by 0.01 box shape is shared by all 26 locator bodies.
            B2Shape shape = new B2Shape();
            shape.AddShape(BoxShape.Create(size: new Vector2(0.01f, 0.01f)));
            _rebuildLocator = new RebuildLocator[26];
            for (int i = 0; i < 26; i++)
            {
                _rebuildLocator[i] = new RebuildLocator(B2Body.Create(shape));
            }

            // Fades the world out with an empty callback, so the tower starts hidden with mask
            // alpha 0 until FadingIn.
            towerWorld.FadeOut(() => { });
            visual.maskAlpha = 0f;

        }

        /// <summary>
        /// Sets gravity to the base (0, -3.5) and subscribes to two static BattleController events,
        /// which OnDestroy unsubscribes. OnRestore must run before the drop handler's OnEnter,
        /// because that call receives the haveRestore result.
        /// </summary>
        public override void OnEnter()
        {
            Phy.StartPhysics();
            GravityRatio = 1;

            BattleController.NextWaveEvent += TowerFeverController.NextWave;
            BattleController.WaitDragEvent += _StartWaitDrag;

            OnRestore();
            _blockDropHandler.OnEnter(haveRestore);
            blockHandler.StartDropBlocks();

        }
        /// <summary>
        /// Does nothing unless a restore is running for battle init. Example: a saved block count
        /// of 4 and tip count of 0 loads four properties into insertDropList at indices 0 to 3,
        /// sets the on-scene count to 4, and leaves the tip list and next-block icons untouched.
        /// </summary>
        void OnRestore()
        {
            haveRestore = Restore.GetInstance().isRunRestore && Restore.GetInstance().isInitBattle;
            if (!haveRestore) return;

            this._restoreBlockCount = Restore.GetInstance().LoadData<int>("Parse5", "cg#da#");
            this._restoreTipCount = Restore.GetInstance().LoadData<int>("Parse5", "ch#da#");
            // Stats are loaded before the zero-count check, so they are restored even when no
            // blocks were saved.
            stat.LoadData("cy#");
            if (this._restoreBlockCount == 0 && this._restoreTipCount == 0)
            {
                haveRestore = false;
                return;
            }
            if (this._restoreBlockCount > 0)
            {
                int restoreCount = this._restoreBlockCount;
                for (int i = 0; i < restoreCount; i++)
                {
                    TowerBlockProperty prop = new TowerBlockProperty();
                    prop.LoadData("cg#", i);
                    blockDropHandler.insertDropList.Add(prop);
                }
                blockDropHandler.UpdateBlockOnSceneCount(this._restoreBlockCount);
            }
            else
            {
                blockDropHandler.UpdateBlockOnSceneCount();
            }

            if (this._restoreTipCount > 0)
            {
                // Saved tips replace the current tip list rather than adding to it.
                blockDropHandler.tipBlockList.Clear();
                int restoreCount = this._restoreTipCount;
                for (int i = 0; i < restoreCount; i++)
                {
                    TowerBlockProperty prop = new TowerBlockProperty();
                    prop.LoadData("ch#", i);
                    blockDropHandler.tipBlockList.Add(prop);
                }
                // isEnterBattle is true only when no drop-queue blocks were restored.
                NextBlockUiManager.GetInstance().UpdateNextBlockIcon(isAnimate: false, isEnterBattle: (this._restoreBlockCount <= 0));
            }
            BaseSingleton<Battle2DGui>.GetInstance().UpdateHealIcon();
        }

        /// <summary>
        /// Called only from FadingIn while preloading. It lets the drop handler drop the restored
        /// blocks once, then clears the restore flag.
        /// </summary>
        void RestoreBlocks()
        {
            if (!haveRestore) return;
            blockDropHandler.canDropBlock = true;
            blockHandler.HandleDropBlock(preload: false, restore: true);
            haveRestore = false;
        }

        /// <summary>
        /// Unsubscribes from the static battle events first, so those events no longer hold this
        /// instance. It then destroys the handlers and locators with null checks, drops references,
        /// clears the MergeRule instance and calls the base.
        /// </summary>
        protected override void OnDestroy()
        {
            BattleController.NextWaveEvent -= TowerFeverController.NextWave;
            BattleController.WaitDragEvent -= _StartWaitDrag;

            if (_blockHandler != null)
            {
                _blockHandler.OnDestroy();
                _blockHandler = null;
            }

            if (_blockDropHandler != null)
                _blockDropHandler.OnDestroy();
            if (_visual != null)
                _visual.OnDestroy();
            if (_stat != null)
                _stat.Destroy();
            _stat = null;
            _visual = null;
            _blockOpHelper = null;
            _blockHandler = null;
            _blockDropHandler = null;
            _blockDragHandler = null;
            if (_blockMergeHandler != null)
                _blockMergeHandler.Destroy();
            _blockMergeHandler = null;

            _towerBlockEvents = null;

            // Slots that are already null are skipped, so running this twice on the same array is
            // harmless.
            if (_rebuildLocator != null)
                for (int i = 0; i < _rebuildLocator.Length; i++)
                {
                    if (_rebuildLocator[i] == null) continue;
                    _rebuildLocator[i].Destroy();
                    _rebuildLocator[i] = null;
                }
            _rebuildLocator = null;
            _transform = null;
            towerCamera = null;
            BlockPoolStorage = null;
            goBlockHolder = null;
            ground = null;
            towerWorld = null;
            chargeHolder = null;
            mrTowerBackMask = null;

            this._towerBlockEvents = null;
            MergeRule.ClearInstance ();

            base.OnDestroy();
        }
        #endregion

        /// <summary>
        /// Per-frame order: camera update, then the pause check, then the drop, drag, merge, block
        /// and stat handlers, then the state machine. While paused only the camera update runs, so
        /// bomb timeout, drop speed cap and the death check are frozen too.
        /// </summary>
        void Update()
        {
            UpdateCameraForResulotionNStatusBar(forceUpdate: true);
            if (isPause) return;

            _blockDropHandler.Update();
            _blockDragHandler.Update();

            _blockMergeHandler.Update();
            _blockHandler.Update();
            _stat.Update();

            UpdateTowerState();

            if (bombImpulseTimeout > 0f)
            {
                // Counts the 1.5-second bomb window set by DoBombActionCo down to zero or just
                // below.
                bombImpulseTimeout -= Time.deltaTime;
            }

            // While the initial drop event exists, blocks may fall faster, with a cap of -4.44
            // instead of -2.96.
            if (ContainsTowerEvent(TowerEventType.InitDrop))
            {
                PhySettings.MaxDropVelocityY = -4.44f;
            }
            else
            {
                PhySettings.MaxDropVelocityY = -2.96f;
            }

            // If the team dies mid-drag, a drag time of -1 hands the remaining round time back and
            // further dragging is disabled.
            if (state == TowerState.Dragging && BaseSingleton<TeamController>.GetInstance().IsDead())
            {
                RoundTimeController.GetInstance().CurrentDragTime = -1; // Let A Dragging Playing Jump Back;
                blockDragHandler.isDragEnable = false; // Stop Player Dragging
            }

            // Pressing M logs every tower event with its data and creation stack.
            if (Input.GetKeyDown(KeyCode.M))
                PrintTowerEvent();

        }

        public void UpdateCameraForResulotionNStatusBar(bool forceUpdate = false)
        {
        }

        /// <summary>
        /// Runs once per frame from Update. First it keeps the EndDrag timer, then it branches on
        /// the current state.
        /// </summary>
        void UpdateTowerState()
        {
            if (state == TowerState.EndDrag)
            {
                _endDragTimeout += Time.deltaTime;
            }
            else
            {
                _endDragTimeout = 0;
            }
            if (state == TowerState.InitDrag)
            {
                // InitDrag waits until enough blocks exist and a TowerStable event is present.
                // During a restore, the first stable frame finishes the restore and clears the
                // flag, so the PreWaitDrag transition happens on a later frame.
                if (towerBlocks.Count >= blockDropHandler.blockOnSceneCount)
                    if (ContainsTowerEvent(TowerEventType.TowerStable) && haveRestore)
                    {
                        blockDropHandler.UpdateBlockOnSceneCount();
                        blockMergeHandler.HandleStableGroupEvent(0);
                        blockHandler.RemoveInitDropEvent();
                        haveRestore = false;
                    }
                    else if (ContainsTowerEvent(TowerEventType.TowerStable))
                    {
                        state = TowerState.PreWaitDrag;
                        // The next battle state is chosen by priority. An active skill goes to
                        // WaitDrag. A tutorial hint goes to the start-wave conversation. A revive
                        // round goes to WaitDrag and clears the revive flag. Otherwise the enemy
                        // skill phase runs.
                        if (BaseSingleton<BattleController>.GetInstance().state == BattleState.ActiveSkillAttack)
                        {
                            BaseSingleton<BattleController>.GetInstance().state = BattleState.WaitDrag;
                        }
                        else if (BaseSingleton<BattleTutorialController>.GetInstance().isTutorial && BaseSingleton<BattleTutorialController>.GetInstance().isShowHint)
                        {
                            BaseSingleton<BattleController>.GetInstance().state = BattleState.ConversationStartWave;
                        }
                        else if (BaseSingleton<BattleController>.GetInstance().IsReviveRound)
                        {
                            BaseSingleton<BattleController>.GetInstance().state = BattleState.WaitDrag;
                            BaseSingleton<BattleController>.GetInstance().IsReviveRound = false;
                        }
                        else
                        {
                            BaseSingleton<BattleController>.GetInstance().state = BattleState.EnemySkillTower;
                        }
                    }
            }
            else if (state == TowerState.EndDrag)
            {
                // After 5 seconds in EndDrag the round moves on even if merge or spawn events are
                // pending. Both branches stop the combo chain and merge checks before the battle
                // enters FeverSkillAttack.
                if (_endDragTimeout >= 5)
                {
                    _stat.EndComboChainTimer();
                    _blockMergeHandler.StopCheckMerge();
                    BaseSingleton<BattleController>.GetInstance().state = BattleState.FeverSkillAttack;
                }
                else if (!_isPlayingFeverEffect && CanEndRound(!ContainsTowerEvent(TowerEventType.Collapsed)))
                {
                    _stat.EndComboChainTimer();
                    _blockMergeHandler.StopCheckMerge();
                    BaseSingleton<BattleController>.GetInstance().state = BattleState.FeverSkillAttack;
                }
            }
            else if (state == TowerState.WaitDrag)
            {
                // The combo chain timer is reopened on every WaitDrag frame.
                _stat.OpenComboChainTimer();

                // A collapse before dragging pushes the battle to Dragging, freezes the tower and
                // ends the round timer so the rebuild path can take over.
                if (ContainsTowerEvent(TowerEventType.Collapsed))
                {
                    BaseSingleton<BattleController>.GetInstance().state = BattleState.Dragging;
                    blockDragHandler.isDragEnable = false;
                    Phy.StopPhysics();
                    FSTowerBlock.IsMoveToCenter = false;
                    RoundTimeController.GetInstance().ForceEndTimer();
                }
            }
            else if (state == TowerState.Dragging || state == TowerState.EndDrag)
            {
                // On collapse, every merging group is cleared, including ones mid-merge, and
                // input, recentring and physics are stopped.
                if (ContainsTowerEvent(TowerEventType.Collapsed))
                {
                    blockMergeHandler.ClearAllMergingGroups(includeMerging: true, exceptGroup: null);
                    blockDragHandler.isDragEnable = false;
                    FSTowerBlock.IsMoveToCenter = false;
                    Phy.StopPhysics();
                    RoundTimeController.GetInstance().ForceEndTimer();
                }
            }
            else if (state == TowerState.Fever)
            {
                if (ContainsTowerEvent(TowerEventType.Collapsed))
                {
                    blockMergeHandler.ClearAllMergingGroups(includeMerging: true, exceptGroup: null);
                    blockDragHandler.isDragEnable = false;
                    FSTowerBlock.IsMoveToCenter = false;
                    Phy.StopPhysics();
                    RoundTimeController.GetInstance().ForceEndTimer();
                }
            }
            else
                if (state == TowerState.UpDownDragging || state == TowerState.NoMergeDragging)
            {
                // For these drag modes, a collapse stops the time-based active skills instead of
                // ending the round timer.
                if (ContainsTowerEvent(TowerEventType.Collapsed))
                {
                    blockMergeHandler.ClearAllMergingGroups(includeMerging: true, exceptGroup: null);
                    blockDragHandler.isDragEnable = false;
                    FSTowerBlock.IsMoveToCenter = false;
                    Phy.StopPhysics();
                    BaseSingleton<ActiveSkillManager>.GetInstance().StopAllTimeBasedSkill();
                }
            }
        }
        /// <summary>
        /// Ticks each block's status countdown. At exactly 0, a bomb in the Normal state explodes
        /// and a heal block notifies the group handler. Positive values drop by deltaTime unless
        /// the block is merging, and heal blocks tick only once stable. Values under 0.0001 snap to
        /// 0, and negative values are left alone.
        /// </summary>
        public void HandleBlockStatus()
        {
            //go over towerBlocks statusCountDown
            List<FSTowerBlock> blocks = this.towerBlocks;
            for (int i = 0; i < this.towerBlocks.Count; i++)
            {
                TowerBlockProperty prop = blocks[i].property;
                if (prop.StatusCountDown == 0)
                {
                    if (prop.status == BlockStatus.Bomb && prop.StatusEffectState == (int)TowerBlockProperty.BombState.Normal)
                    {
                        // StartCoroutine runs DoBombActionCo up to its first yield, so the bomb's
                        // state becomes Exploding before this returns and the bomb is not
                        // triggered again next frame.
                        DoBombImpulse(blocks[i], false);
                    }
                    if (FSTowerSettings.IsBlockType(prop, BlockType.Heal))
                    {
                        blockMergeHandler.groupHandle.OnBrickStatusChange(blocks[i]);
                    }
                }
                else if (prop.StatusCountDown > 0)
                {
                    if (!blocks[i].isMergeing)
                    {
                        if(FSTowerSettings.IsBlockType(prop, BlockType.Heal))
                        {
                            if (blocks[i].didStable)
                                prop.StatusCountDown -= Time.deltaTime;
                        }
                        else prop.StatusCountDown -= Time.deltaTime;

                        if (prop.StatusCountDown < .0001f)
                        {
                            prop.StatusCountDown = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ignored entirely when the user data is flagged as memory-modified. Heal groups only end
        /// and drop their merge event. Otherwise it ends the merge, credits stats and events, adds
        /// time, sends blocks to the attack controller, and turns some merged blocks into produced
        /// types while removing the rest.
        /// </summary>
        public void HandleMergeFinish(MergeGroup mergeGroup)
        {
            if (YPData.userData.IsMemoryModified == true)
            {
                return;
            }

            if (mergeGroup.mainType == BlockType.Heal)
            {
                mergeGroup.OnEndMerge();
                mergeGroup.RemoveMergeBlockEvent();

                return;
            }

            handleMergeFinish_changeBlocks.Clear();
            handleMergeFinish_mergedBlocks.Clear();
            _endDragTimeout = 0;

            // Returns the block types this merge produces. The length of that array sets how many
            // merged blocks are changed instead of removed.
            BlockType[] types = mergeGroup.OnEndMerge();
            var mergedBlocks = handleMergeFinish_mergedBlocks;
            var changeBlocks = handleMergeFinish_changeBlocks;
            // mergedBlocks and handleMergeFinish_mergedBlocks are the same list object, so later
            // removals from mergedBlocks change the shared field too.
            mergeGroup.GetMergedNodes(ref mergedBlocks);
            // Captured before any removals, so the sound choice at the end uses the full merged
            // count.
            int mergeCount = mergedBlocks.Count;
            bool canFever = TowerFeverController.canFever;
            // A diamond merge while fever is unavailable and not already running enters fever
            // through the no-fever coroutine. It returns before stats, events, time bonus or
            // attack assignment.
            if (!canFever && mergeGroup.mainType == BlockType.Diamond && !TowerFeverController.isFever)
            {
                EndMergeMoveToCenter();
                GoFever();

                StartCoroutine(MergeDiamondEffect_NoFever_Co(handleMergeFinish_mergedBlocks));
                return;
            }

            stat.AddComboChain(1);

            stat.StartChainDuration();
            if (!isPreloading())
                stat.AddMergeCount(mergeGroup);
            TriggerMergeFinishEvent(mergeGroup);

            // During Fever, a diamond merge adds a flat 5 seconds of drag time.
            if (state == TowerState.Fever && mergeGroup.mainType == BlockType.Diamond)
            {
                EliminateSkillTime skill = new EliminateSkillTime();
                skill.timeToAdd = 5f;
                skill.duration = 0f;
                RoundTimeController.GetInstance().TowerAddDragTime(-1, skill, true, false, mergeGroup.mainType, 0);
            }

            // Outside the fever states, the bonus time is the group's enhancer value plus the
            // player buff bonus.
            if (state != TowerState.Fever && state != TowerState.FeverEffect)
            {
                EliminateSkillTime skill = new EliminateSkillTime();
                skill.timeToAdd = mergeGroup.enhancer.MergeBonusTime + BaseSingleton<PlayerBuffManager>.GetInstance().GetBonusMergeTime();
                skill.duration = 0f;
                RoundTimeController.GetInstance().TowerAddDragTime(-1, skill, true, false, mergeGroup.mainType, 0);
            }

            // All merged blocks go to the attack controller, including ones later kept or changed,
            // from the group's screen centre.
            AssignBlockToAttackController(mergedBlocks, mergeGroup.GetScreenCenterPoint(towerCamera));

            // Exceptions from the UI calls are swallowed, so a UI failure cannot stop the rest of
            // the merge handling.
            try
            {
                visual.StartMoveTimeBonusUI(mergeGroup);
                visual.RemoveComboEffectUI(mergeGroup);
            }
            catch (Exception)
            {
            }
            EndMergeMoveToCenter();

            // A diamond merge with fever available unpauses the timer, enters fever and removes
            // every bad block at once. The bad blocks are collected first so the removals do not
            // disturb the iteration.
            if (canFever && mergeGroup.mainType == BlockType.Diamond && !TowerFeverController.isFever)
            {
                RoundTimeController.GetInstance().Pause(false);
                GoFever();
                var badList = new List<FSTowerBlock>();
                towerBlocks.ForEach((FSTowerBlock brick) =>
                {
                    if (FSTowerSettings.IsBadBlock(brick))
                        badList.Add(brick);
                });
                badList.ForEach((FSTowerBlock brick) => { brick.OnBlockRemove(false, false); });
                badList = null;
            }

            // Blocks that cannot be merge-removed are set falling, unmarked and taken out of the
            // list. The i-- keeps the index on the element that moved into slot i. Null entries
            // are skipped and stay in the list.
            for (int i = 0; i < mergedBlocks.Count; i++)
            {
                if (mergedBlocks[i] == null)
                {
                    continue;
                }
                if (FSTowerSettings.IsBlockType(mergedBlocks[i], BlockType.Heal))
                {
                    stat.mergedHealCount++;
                }

                bool needRemove = mergedBlocks[i].canMergeRemove;
                mergedBlocks[i].baseBlock.OnMergeEnd(isRemove: needRemove);

                if (!needRemove)
                {
                    mergedBlocks[i].Falling();
                    mergedBlocks[i].isMergeing = false;
                    mergedBlocks.RemoveAt(i);
                    i--;
                }
            }
            TowerBlockProperty[] properties = new TowerBlockProperty[types.Length];
            types.ForEach((BlockType t, int i) => { properties[i] = TowerBlockProperty.CreateFromType(t); });
            if (types.Length > 0)
            {
                // One change group per three connected nodes. Example: 9 nodes gives 3 groups, so
                // types 0, 1 and 2 start searching at nodes 1, 4 and 7, each taking the first
                // eligible block not yet chosen. A non-empty types array needs at least 3 nodes
                // for the modulo.
                int changeGropuCount = mergeGroup.connectedNodes.Count / 3;

                for (int i = 0; i < types.Length; i++)
                {
                    int bid = _startingIndex[i % changeGropuCount];

                    // If no eligible block is found before the end of the chain, that type gets no
                    // block, and changeBlocks ends up shorter than types.
                    while (bid <= mergeGroup.connectedNodes.Count - 1)
                    {
                        var b = mergeGroup.connectedNodes[bid].block;
                        if (b != null && b.canMergeRemove && mergedBlocks.Contains(b) && !changeBlocks.Contains(b))
                        {
                            changeBlocks.Add(b);
                            break;
                        }
                        bid++;
                    }
                }
            }

            // The i-th chosen block receives the i-th produced property and leaves mergedBlocks.
            // Every block still in mergedBlocks is then merge-removed.
            changeBlocks.ForEach((FSTowerBlock b, int i) => { _blockHandler.ChangeBlock(b, properties[i]); mergedBlocks.Remove(b); });
            mergedBlocks.ForEach((FSTowerBlock b, int i) => { b.OnMergeRemove(false); });
            mergeGroup.RemoveMergeBlockEvent();

            if (!isPreloading())
            {
                // Upgraded merges play their own sound. Otherwise 5 or more merged blocks, counted
                // before removals, play the larger merge sound.
                if (FSTowerSettings.IsUpgradedBlock(mergeGroup.mainType))
                    BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.UpgradeMergeEndNormal);
                else if (mergeCount >= 5)
                    BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.BlockMergeEndMore);
                else BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.BlockMergeEndNormal);
            }
        }

        /// <summary>
        /// Unless isRemoveOnly is set, the first removal during WaitDrag starts dragging in both
        /// controllers. Outside FeverEffect, the block is also sent to attack from its screen
        /// position with its removal direction. The block always leaves the list and the blocks
        /// above it fall.
        /// </summary>
        public void RemoveBlock(FSTowerBlock block, bool isRemoveOnly = false)
        {
            if (!isRemoveOnly)
            {
                if (state == TowerState.WaitDrag && BaseSingleton<BattleController>.GetInstance().state == BattleState.WaitDrag)
                {
                    BaseSingleton<BattleController>.GetInstance().state = BattleState.Dragging;
                    this.state = TowerState.Dragging;
                }

                if (state != TowerState.FeverEffect)
                {
                    var blocks = new List<FSTowerBlock> { block };
                    AssignBlockToAttackController(blocks,towerCamera.WorldToScreenPoint(block.transform.position), block.removeDirection);
                    TriggerSingleRemoveEvent(block);
                }
            }

            RemoveBlockFromList(block);

            // Each removal outside preload adds one to the blocks owed to the drop handler.
            if (!BaseSingleton<FSTowerController>.GetInstance().isPreloading()) blockDropHandler.blockNeedToDrop++;
        }

        /// <summary>
        /// Used for merge-group removals. It skips the attack, the event and the drop counter, and
        /// only detaches the block and lets the blocks above it fall.
        /// </summary>
        public void RemoveBlockFromMergeGroup(FSTowerBlock block)
        {
            RemoveBlockFromList(block);
        }

        void RemoveBlockFromList(FSTowerBlock block)
        {
            _blockHandler.RemoveBlockFromList(block);
            FallTheBricks(block);
        }

        /// <summary>
        /// Every block whose list position is at or above brick.Index starts falling. This runs
        /// after the removal, so it covers the blocks that were above the removed one.
        /// </summary>
        public void FallTheBricks(FSTowerBlock brick)
        {
            towerBlocks.ForEach((b, i) => { if (i >= brick.Index) b.Falling(); });
        }

        /// <summary>
        /// Both lists are created in OnInit and shared with the towerBlockProperties getter, which
        /// also refills assignPropList.
        /// </summary>
        List<TowerBlockProperty> assignPropList;
        List<BlockType> assignTypeList;

        /// <summary>
        /// An empty list is ignored. Properties and types are collected in block order and handed
        /// to AttackController, then both lists are cleared, so any reference kept to them is
        /// emptied afterwards.
        /// </summary>
        void AssignBlockToAttackController(List<FSTowerBlock> blocks, Vector3 centerPoint, RemoveBlockDirection dir = RemoveBlockDirection.None)
        {
            if (blocks.Count < 1) return;
            assignPropList.Clear();
            assignTypeList.Clear();
            _assignBlock_sb.Append("[Battle] Removed Block(s): ");
            blocks.ForEach((block, i) =>
            {
                assignPropList.Add(block.property);
                assignTypeList.Add(block.property.type);

                if (i != 0) _assignBlock_sb.Append(",");
                _assignBlock_sb.Append(block.property.type.ToString());
            });

            BaseSingleton<AttackController>.GetInstance().AssignBlocks(assignPropList, assignTypeList, dir, centerPoint);

            assignPropList.Clear();
            assignTypeList.Clear();
            _assignBlock_sb.Remove(0, _assignBlock_sb.Length);
        }

        void TriggerMergeFinishEvent(MergeGroup merge)
        {
            if (isPreloading()) return;
            if (MergeFinishEvent != null)
                MergeFinishEvent(this, merge.GenMergeFinishEventArgs());

            if (MergeFinishWithMergeGroupEvent != null)
                MergeFinishWithMergeGroupEvent(merge);
        }

        void TriggerSingleRemoveEvent(FSTowerBlock block)
        {
            if (isPreloading()) return;
            if (SingleRemoveEvent != null)
                SingleRemoveEvent(this, block.GenSingleRemoveEventArgs());
        }

        /// <summary>
        /// Only records the stat and sets the battle state to Fever. The tower's own fever states
        /// are entered from outside this method.
        /// </summary>
        public void GoFever()
        {
            BattleStatController.RecordFeverModeEntered();

            BaseSingleton<BattleController>.GetInstance().state = BattleState.Fever;
            BaseSingleton<BattleController>.GetInstance().hasEnteredFeverMode = true;
        }

        /// <summary>
        /// Freezes the timer, physics, merges and input, and drops every merging group. After one
        /// frame, upgraded blocks get side effects and half-speed camera shakes, and basic blocks
        /// turn Bronze over 0.5 seconds. The tower is topped up to 7 Bronze with insert drops,
        /// upgraded blocks are removed, and everything resumes.
        /// </summary>
        IEnumerator FeverEffectCo()
        {
            _isPlayingFeverEffect = true;
            RoundTimeController.GetInstance().Pause(true);
            Phy.StopPhysics();
            blockMergeHandler.StopCheckMerge();
            blockDragHandler.isDragEnable = false;
            blockMergeHandler.ClearAllMergingGroups(includeMerging: true, exceptGroup: null);
            yield return 1;

            feverEffectCo_basicList.Clear();
            feverEffectCo_upgradeList.Clear();
            feverEffectCo_effect.Clear();
            var basicList = feverEffectCo_basicList;
            var upgradeList = feverEffectCo_upgradeList;
            var effectList = feverEffectCo_effect;

            ground.StopFeverModeEffect();
            bool hasBuff = false;
            for (int i = 0; i < towerBlocks.Count; i++)
            {
                if (FSTowerSettings.IsUpgradedBlock(towerBlocks[i]))
                {
                    upgradeList.Add(towerBlocks[i]);
                    hasBuff = true;
                }
            }

            for (int i = 0; i < upgradeList.Count; i++)
            {
                var effect = TowerResources.GetResource().AcquireFeverSideEffect();
                effect.StartEffect(upgradeList[i]);
                effectList.Add(effect);
                upgradeList[i].baseBlock.OnMerge();
            }
            BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.FeverModeEnd);

            // WaitForSeconds uses scaled time, so at timeScale 0.5 the one-second wait lasts about
            // two real seconds.
            Time.timeScale = 0.5f;
            Go.to(BaseSingleton<FSTowerController>.GetInstance().towerCamera.transform, 1, new GoTweenConfig().shake(new Vector3(0.1f, 0.1f), GoShakeType.Position));
            Go.to(BaseSingleton<Battle2DGui>.GetInstance().uiOrthoCamera.transform, 1, new GoTweenConfig().shake(new Vector3(0.025f, 0.025f), GoShakeType.Position));
            yield return new WaitForSeconds(1f);

            for (int i = 0; i < towerBlocks.Count; i++)
            {
                if (FSTowerSettings.IsBasicBlock(towerBlocks[i]))
                {
                    basicList.Add(towerBlocks[i]);
                }
            }
            yield return 1;

            Time.timeScale = 1f;
            float totalChangeTime = 0.5f;
            // With no basic blocks the division gives infinity, but the conversion loop then never
            // runs, so no such wait happens.
            float interval = totalChangeTime / basicList.Count;
            BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.ConvertBlockSkill);

            for (int i = 0; i < basicList.Count; i++)
            {
                // Stops the status countdown of bad blocks before they are converted.
                if (FSTowerSettings.IsBadBlock(basicList[i].property))
                {
                    basicList[i].property.IsStatusCountDownUpdate = false;
                }
            }

            for (int i = 0; i < basicList.Count; i++)
            {
                blockOpHelper.ChangeBlock(new FSTowerBlock[] { basicList[i] }, BlockType.Bronze, true);

                yield return new WaitForSeconds(interval);
            }
            // Example: 4 converted blocks queue 3 Bronze insert drops, and 7 or more queue none.
            if (basicList.Count < 7)
            {
                int insertCount = 7 - basicList.Count;
                for (int n = 0; n < insertCount; n++)
                {
                    _blockDropHandler.AddInsertDrop(BlockType.Bronze, 0, false);
                }
            }

            // Upgraded blocks are removed, each showing the buff effect when a fever icon and buff
            // exist. Without upgraded blocks, the fever buff is shown once instead.
            if (upgradeList.Count > 0)
            {
                for (int i = 0; i < upgradeList.Count; i++)
                {
                    if (BaseSingleton<FeverSkillManager>.GetInstance().GetIconId() != 0 && BaseSingleton<FeverSkillManager>.GetInstance().containBuff)
                    {
                        BaseSingleton<Battle2DGui>.GetInstance().ShowBuffEffect(upgradeList[i].gameObject.transform.position);
                    }
                    upgradeList[i].OnBlockRemove(false, true);
                }
            }
            else
            {
                if (BaseSingleton<FeverSkillManager>.GetInstance().GetIconId() != 0 && BaseSingleton<FeverSkillManager>.GetInstance().containBuff)
                {
                    BaseSingleton<Battle2DGui>.GetInstance().ShowFeverBuff();
                }
            }

            for (int i = 0; i < effectList.Count; i++)
            {
                effectList[i].EndEffect();
            }

            blockDragHandler.isDragEnable = true;
            blockMergeHandler.StartCheckMerge();
            Phy.StartPhysics();
            towerBlocks.ForEach((b, ind) => b.Falling(true));
            RoundTimeController.GetInstance().Pause(false);
            BaseSingleton<BattleController>.GetInstance().EndFeverAction();

            yield return 1;
            _isPlayingFeverEffect = false;
        }

        /// <summary>
        /// The diamond path used when fever is unavailable. It also halts drops and converts both
        /// basic and bad blocks to Bronze with a copper effect, spread over 0.5 seconds. It tops
        /// the tower up to 7, removes the merged diamonds, each adding a block to drop, then wakes
        /// every block and resumes.
        /// </summary>
        internal IEnumerator MergeDiamondEffect_NoFever_Co(List<FSTowerBlock> mergedDiamonds)
        {
            _isPlayingFeverEffect = true;

            mergeDiamondEffect_NoFever_Co_changeList.Clear();
            var changeList = mergeDiamondEffect_NoFever_Co_changeList;
            blockHandler.StopDropBlocks();
            RoundTimeController.GetInstance().Pause(true);
            Phy.StopPhysics();
            blockMergeHandler.StopCheckMerge();
            blockDragHandler.isDragEnable = false;

            for (int i = 0; i < mergedDiamonds.Count; i++)
                mergedDiamonds[i].baseBlock.OnMerge();

            for (int i = 0; i < towerBlocks.Count; i++)
            {
                if (FSTowerSettings.IsBasicBlock(towerBlocks[i]) || FSTowerSettings.IsBadBlock(towerBlocks[i]))
                {
                    changeList.Add(towerBlocks[i]);
                }
            }

            StartCoroutine(BaseSingleton<Battle2DGui>.GetInstance()._FeverFlash(0.01f, 0.6f));

            float totalChangeTime = 0.5f;
            float interval = totalChangeTime / changeList.Count;
            BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.ConvertBlockSkill);

            for (int i = 0; i < changeList.Count; i++)
            {
                // Null entries are skipped, since blocks may have been destroyed while the
                // coroutine waits.
                if (changeList[i] == null) continue;
                if (FSTowerSettings.IsBadBlock(changeList[i].property))
                {
                    changeList[i].property.IsStatusCountDownUpdate = false;
                }
            }

            for (int i = 0; i < changeList.Count; i++)
            {
                if (changeList[i] == null) continue;
                var effect = TowerResources.GetResource().AcquireMergeEffect(BlockType.Bronze);
                effect.gameObject.GetComponent<FSTower.Effect.ChangeToCopperEffect>().Play(changeList[i].transform.position);

                blockOpHelper.ChangeBlock(new FSTowerBlock[] { changeList[i] }, BlockType.Bronze, true);

                yield return new WaitForSeconds(interval);
            }
            if (changeList.Count < 7)
            {
                int insertCount = 7 - changeList.Count;
                for (int n = 0; n < insertCount; n++)
                {
                    _blockDropHandler.AddInsertDrop(BlockType.Bronze, 0, false);
                }
            }
            for (int i = 0; i < mergedDiamonds.Count; i++)
            {
                if (BaseSingleton<FeverSkillManager>.GetInstance().GetIconId() != 0 && BaseSingleton<FeverSkillManager>.GetInstance().containBuff)
                {
                    BaseSingleton<Battle2DGui>.GetInstance().ShowBuffEffect(mergedDiamonds[i].gameObject.transform.position);
                }
                mergedDiamonds[i].OnMergeRemove(changeColor: true);
                blockDropHandler.blockNeedToDrop++;
            }

            Phy.StartPhysics();
            towerBlocks.ForEach((b, ind) => { b.WakeUp(); b.Falling(true); });
            RoundTimeController.GetInstance().Pause(false);
            blockMergeHandler.StartCheckMerge();
            blockHandler.StartDropBlocks();
            blockDragHandler.isDragEnable = true;
            // Asks for priority-2 rotation again, which only applies if no higher-priority request
            // is stored.
            SetGroundRotate(40f, priority: 2);
            BaseSingleton<BattleController>.GetInstance().EndFeverAction();

            yield return 1;
            _isPlayingFeverEffect = false;
        }



        #region Ground

        public float getGroundRotateRatio()
        {
            return this._groundRotateSpeedRatio;
        }

        public float getGroundRotatePriority()
        {
            return this._groundRotateSpeedPriority;
        }

        float _groundRotateSpeedRatio;
        /// <summary>
        /// Priority -10 bypasses the priority check and starts the rotation without storing the
        /// ratio or priority. Otherwise a request at or above the stored priority replaces both.
        /// Nothing in this class lowers the stored priority, so after a priority-1000 call the
        /// priority-2 and priority-8 requests here are rejected.
        /// </summary>
        public void SetGroundRotate(float ratio = 0, int priority = 0)
        {
	        if( priority == -10 )
	        {
		        ground.StartRotate( ratio, true, 0.2f ) ;
		        return;
	        }
            if (priority >= _groundRotateSpeedPriority)
            {
                _groundRotateSpeedRatio = ratio;
                ground.StartRotate(ratio, false, duration: 0.2f);
                _groundRotateSpeedPriority = priority;
            }
        }
        #endregion

        #region Gravity

        /// <summary>
        /// The setter discards the current gravity vector and writes (0, -3.5) times the value.
        /// Example: 0.5 gives (0, -1.75).
        /// </summary>
        public float GravityRatio
        {
            get { return _gravityRatio; }
            internal set
            {
                _gravityRatio = value;
                Vector2 g = PhySettings.Gravity;
                g.x = 0;
                g.y = -3.5f;
                g *= value;
                PhySettings.Gravity = g;
            }
        }

        /// <summary>
        /// A Fever entry sets both factors to its ratio and stops the scan. Otherwise g is the
        /// smallest ratio capped at 1 and h the largest floored at 1, and the result is their
        /// product. Examples: ratios 0.5 and 2 give 1, ratios 0.6 and 0.8 give 0.6, and an empty
        /// list gives 1.
        /// </summary>
        void UpdateGravityRatio()
        {
            float g = 1;
            float h = 1;

            for (int i = 0; i < _gravityRatioList.Count; i++)
            {
                if (_gravityRatioList[i].name.Equals("Fever"))
                {
                    g = _gravityRatioList[i].ratio;
                    h = _gravityRatioList[i].ratio;
                    break;
                }

                g = (_gravityRatioList[i].ratio < g) ? _gravityRatioList[i].ratio : g;
                h = (_gravityRatioList[i].ratio > h) ? _gravityRatioList[i].ratio : h;
            }

            if (g > 1)
            {
                g = 1;
            }

            if (h < 1)
            {
                h = 1;
            }

            GravityRatio = h * g;
        }

        /// <summary>
        /// Replaces the ratio of an existing node with the same name, or appends a new node, then
        /// recomputes gravity. Setting i to Count ends the loop after the first match.
        /// </summary>
        public void AddGravityRatio(string requestType, float gravity)
        {
            GravityRatioNode node;
            bool isInNode = false;
            for (int i = 0; i < _gravityRatioList.Count; i++)
            {
                if (_gravityRatioList[i].name.Equals(requestType.ToString()))
                {
                    node = _gravityRatioList[i];
                    node.ratio = gravity;
                    _gravityRatioList[i] = node;
                    isInNode = true;
                    i = _gravityRatioList.Count;
                }
            }
            if (!isInNode)
            {
                node = new GravityRatioNode();
                node.name = requestType.ToString();
                node.ratio = gravity;
                _gravityRatioList.Add(node);
            }
            UpdateGravityRatio();
        }

        /// <summary>
        /// Removes the first node with the name. Gravity is recomputed only if something was
        /// removed.
        /// </summary>
        public void RemoveGravityRatio(string requestType)
        {
            bool isDelete = false;
            for (int i = 0; i < _gravityRatioList.Count; i++)
            {
                if (_gravityRatioList[i].name.Equals(requestType.ToString()))
                {
                    _gravityRatioList.RemoveAt(i);
                    isDelete = true;
                    i = _gravityRatioList.Count;
                }
            }
            if (isDelete)
            {
                UpdateGravityRatio();
            }
        }
        #endregion

        #region Tower Event
        /// <summary>
        /// Returns a fresh id for later RemoveTowerEvent(id). It starts the count at 0 and stores
        /// the call stack for PrintTowerEvent.
        /// </summary>
        public int AddTowerEvent(TowerEventType type, object obj)
        {
            TowerEvent towerEvent = new TowerEvent();
            towerEvent.id = GenTowerEventId();
            towerEvent.type = type;
            towerEvent.data = obj;
            towerEvent.count = 0;
            towerEvent.callStack = Environment.StackTrace;
            _towerBlockEvents.Add(towerEvent);
            return towerEvent.id;
        }

        /// <summary>
        /// Replaces the stored entry that has the same id. An unknown id only logs a warning.
        /// </summary>
        public void UpdateTowerEvent(TowerEvent eve)
        {
            int index = -1;
            for (int i = 0; i < _towerBlockEvents.Count; i++)
            {
                if (_towerBlockEvents[i].id == eve.id)
                {
                    index = i;
                    break;
                }
            }
            if (index == -1)
            {
                Debug.LogWarning("FSTowerController try update non-exist BlockEvent");
                return;
            }
            _towerBlockEvents[index] = eve;
        }

        /// <summary>
        /// Restarts the scan after each removal until no entry matches, so every entry with this id
        /// is removed.
        /// </summary>
        public void RemoveTowerEvent(int id)
        {
            int indexToRemove = 0;
            bool _findNextRemove = true;
            while (_findNextRemove)
            {
                _findNextRemove = false;
                for (indexToRemove = 0; indexToRemove < _towerBlockEvents.Count; indexToRemove++)
                {
                    if (_towerBlockEvents[indexToRemove].id == id)
                    {
                        _towerBlockEvents.RemoveAt(indexToRemove);
                        _findNextRemove = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The i-- after each removal re-checks the slot the next entry moved into, so every event
        /// of the type is removed.
        /// </summary>
        public void RemoveTowerEvent(TowerEventType type)
        {
            for (int i = 0; i < _towerBlockEvents.Count; i++)
            {
                if (_towerBlockEvents[i].type == type)
                {
                    _towerBlockEvents.Remove(_towerBlockEvents[i]);
                    i--;
                }
            }
        }

        /// <summary>
        /// An unknown id logs a warning and returns a new default TowerEvent instead of throwing.
        /// </summary>
        public TowerEvent GetTowerEvent(int id)
        {
            int index = -1;
            for (int i = 0; i < _towerBlockEvents.Count; i++)
            {
                if (_towerBlockEvents[i].id == id)
                {
                    index = i;
                    break;
                }
            }
            if (index == -1)
            {
                Debug.LogWarning("FSTowerController try get non-exist BlockEvent");
                return new TowerEvent();
            }
            return _towerBlockEvents[index];
        }

        public bool ContainsTowerEvent(TowerEventType type)
        {
            for (int i = 0; i < _towerBlockEvents.Count; i++)
            {
                if (_towerBlockEvents[i].type == type)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Fills a reused list with every event of the type and returns their data objects as an
        /// array in list order.
        /// </summary>
        public bool ContainsTowerEvent(TowerEventType type, out object[] obj)
        {
            containsTowerEvent_result.Clear();
            for (int i = 0; i < _towerBlockEvents.Count; i++)
            {
                if (_towerBlockEvents[i].type == type)
                {
                    containsTowerEvent_result.Add(_towerBlockEvents[i]);
                }
            }
            obj = containsTowerEvent_result.SelectArray((TowerEvent e) => e.data);
            return containsTowerEvent_result.Count > 0;
        }

        List<TowerEvent> containsTowerEvent_result = new List<TowerEvent>();


        /// <summary>
        /// The counter is static, so ids are unique across instances. After int.MaxValue it wraps
        /// back to 0.
        /// </summary>
        static int _towerEventIdCounter = 0;
        internal static int GenTowerEventId()
        {
            int counter = _towerEventIdCounter;
            _towerEventIdCounter = (_towerEventIdCounter == int.MaxValue) ? 0 : _towerEventIdCounter + 1;
            return counter;
        }

        public void PrintTowerEvent()
        {
            Debug.Log("event: \n" + string.Join("\n", _towerBlockEvents.SelectArray((eve) => eve.type.ToString() + ":" + eve.data.ToString() + ":<color=white>" + eve.callStack.ToString() + "</color>")));
        }
        #endregion

        /// <summary>
        /// Any merge, spawn, transform or explode event forbids ending the round. With checkStable,
        /// a TowerStable event and a TowerNoBlockRemove event with counts of at least 10 are also
        /// needed. Example: a lone TowerStable with count 12 gives false with checking and true
        /// without.
        /// </summary>
        public bool CanEndRound(bool checkStable = true)
        {
            bool canEndRound = true;
            bool needDurationClashCheck = false, needDurationBlowUpCheck = false;
            TowerEvent towerEvent;
            for (int i = 0, count = _towerBlockEvents.Count; i < count; i++)
            {
                towerEvent = _towerBlockEvents[i];

                if (towerEvent.type == TowerEventType.MergeBlock ||
                        towerEvent.type == TowerEventType.SpawnBlock ||
                        towerEvent.type == TowerEventType.Transforming ||
                        towerEvent.type == TowerEventType.Exploding)
                {
                    canEndRound = false;
                    break;
                }

                if (towerEvent.type == TowerEventType.TowerStable)
                {
                    if (towerEvent.count >= 10)
                    {
                        needDurationClashCheck = true;
                    }
                }
                else if (towerEvent.type == TowerEventType.TowerNoBlockRemove)
                {
                    if (towerEvent.count >= 10)
                    {
                        needDurationBlowUpCheck = true;
                    }
                }
            }

            // If we need checkStable, final computation will be (canEndRound && needDurationClash && needDurationBlowUp)
            // Else, (canEndRound);
            if (checkStable)
            {
                return canEndRound && needDurationClashCheck && needDurationBlowUpCheck;
            }
            else
                return canEndRound;
        }

        #region Move To center

        /// <summary>
        /// Reads a static flag on FSTowerBlock, shared by every block and cleared by several
        /// collapse and merge paths.
        /// </summary>
        public bool IsMovingToCenter { get { return FSTowerBlock.IsMoveToCenter; } }

        public void StartMergeMoveToCenter()
        {
            FSTowerBlock.IsMoveToCenter = true;
        }
        public void EndMergeMoveToCenter()
        {
            FSTowerBlock.IsMoveToCenter = false;
        }

        Coroutine _cMoveToCenterCor;
        /// <summary>
        /// Does nothing while the flag is already set, and then the callback is never invoked.
        /// </summary>
        public void MoveToCenterWithDuration(Action callback = null)
        {
            if (IsMovingToCenter) return;
            _cMoveToCenterCor = StartCoroutine(WaitFinishMoveToCenter(callback));
        }

        /// <summary>
        /// If any block already needs recentring, the callback runs at once without setting the
        /// flag. Otherwise the flag stays set for about 1 second of scaled frames, then clears
        /// before the callback runs.
        /// </summary>
        IEnumerator WaitFinishMoveToCenter(Action callback = null)
        {
            float time = 0;
            bool needMoveToCenter = false;
            for (int i = 0; i < towerBlocks.Count; i++)
            {
                if (towerBlocks[i].NeedMoveToCenter)
                {
                    needMoveToCenter = true;
                    break;
                }
            }
            if (needMoveToCenter)
            {
                if (callback != null) callback();
                yield break;
            }

            FSTowerBlock.IsMoveToCenter = true;

            float duration = 1f;
            while (time < duration)
            {
                yield return 1;
                time += Time.deltaTime;
            }

            FSTowerBlock.IsMoveToCenter = false;
            _cMoveToCenterCor = null;
            if (callback != null) callback();
        }
        #endregion

        #region Collapse & Rebuild

        /// <summary>
        /// Guards RebuildTower so only one rebuild coroutine runs at a time.
        /// </summary>
        internal bool building;
        float _rebuildAnimationProgress;

        public void RebuildTower(Action callback = null)
        {
            if (building) return;
            StartCoroutine(RebuildProcessCo(callback));
        }

        /// <summary>
        /// Connects locator i to tower block i and animates all 26 locators from progress 0 to 1,
        /// unconnected ones included. It then waits until every locator is stable or 1 second
        /// passes, and disconnects them all before the callback.
        /// </summary>
        IEnumerator RebuildProcessCo(Action callback = null)
        {
            building = true;

            _rebuildAnimationProgress = 0;

            int length = towerBlocks.Count;
            for (int i = 0; i < length; i++)
            {
                // A locator still in use is logged as an exception but is reconnected anyway.
                if (_rebuildLocator[i].isUsing)
                {
                    LogManager.Log(LogChannel.DebugLog, LogType.Exception, "[Tower] rebuild locator is using???? wtf");
                }
                _rebuildLocator[i].ConnectToBlock(towerBlocks[i]);
            }
            length = _rebuildLocator.Length;
            while (_rebuildAnimationProgress < 1)
            {
                for (int i = 0; i < length; i++)
                {
                    _rebuildLocator[i].UpdateAnimation(_rebuildAnimationProgress);
                }

                yield return 1;
                // Example: at 60 fps, deltaTime is about 0.0167, so progress grows by about 0.021
                // per frame and finishes in about 48 frames.
                _rebuildAnimationProgress += Time.deltaTime / _rebuildProcessDuration;
            }

            for (int i = 0; i < length; i++)
            {
                _rebuildLocator[i].UpdateAnimation(1);
            }

            // Wait for 1 second, figure out whether all block reaches it target position.
            float startTime = Time.timeSinceLevelLoad;
            bool isStable = false;
            while (!isStable)
            {
                yield return 1;
                int arriveCount = 0;
                for (int i = 0; i < length; i++)
                {
                    if (_rebuildLocator[i].isStable)
                    {
                        arriveCount++;
                    }
                }
                if (arriveCount >= length)
                {
                    isStable = true;
                }
                if (Time.timeSinceLevelLoad - startTime >= _rebuildWaitStableTimeout)
                {
                    // too long, gave up quick completion process!
                    isStable = true;
                }
            }

            // Next, cut all the connection
            length = _rebuildLocator.Length;
            for (int i = 0; i < length; i++)
            {
                _rebuildLocator[i].DisconnectBlock();
            }

            building = false;
            if (callback != null) callback();
        }
        #endregion

        #region Bomb

        /// <summary>
        /// Set to 1.5 after each bomb's impulse window and counted down in Update.
        /// </summary>
        public AntiCheatTools.ProtectedTypes.floatProtected bombImpulseTimeout = 0f;

        public void DoBombImpulse(FSTowerBlock bombBlock, bool impluseOnly)
        {
            StartCoroutine(DoBombActionCo(bombBlock, impluseOnly));
        }

        public void DoBombImpulse(int index, bool impluseOnly)
        {
            // An out-of-range index is ignored.
            if (index < 0 || index >= towerBlocks.Count) return;
            DoBombImpulse(towerBlocks[index], impluseOnly);
        }

        /// <summary>
        /// Start bomb impluse at the index-0 block
        /// </summary>
        public void DoBombImpulse(bool impluseOnly)
        {
            DoBombImpulse(0, impluseOnly);
        }

        /// <summary>
        /// The bomb's index is read before it is removed. Unless only the impulse is wanted, the
        /// team takes bomb damage and the bomb is removed. Blocks below that index start a bomb
        /// move and the rest fall. After a short wait, bomb mode ends for the blocks still below
        /// that index.
        /// </summary>
        public IEnumerator DoBombActionCo(FSTowerBlock bombBlock, bool impluseOnly = false)
        {
            int bombIndex = bombBlock.Index;
            BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.BombExplosion);

            bombBlock.property.StatusEffectState = (int)TowerBlockProperty.BombState.Exploding;

            if (!impluseOnly)
            {
                BaseSingleton<TeamController>.GetInstance().TeamDamage((int)GlobalStatus.BombDamage);
                bombBlock.OnBlockRemove(false, true);
            }

            float startTime = Time.timeSinceLevelLoad;
            Phy.BombMode = true;

            for (int i = 0; i < towerBlocks.Count; i++)
            {
                if (i < bombIndex)
                {
                    towerBlocks[i].StartBombMove(bombIndex);
                }
                else
                {
                    towerBlocks[i].Falling(false);
                }
            }
            yield return CoroutineReturnHelper.shortWait0050;
            bombImpulseTimeout = 1.5f;
            for (int i = 0; i < bombIndex; i++)
            {
                towerBlocks[i].EndBombMove();
            }

            Phy.BombMode = false;
        }
        #endregion


        /// <summary>
        /// Stops physics and sets isPause, which makes Update skip everything after the camera
        /// refresh.
        /// </summary>
        public void PauseTower()
        {
            Phy.StopPhysics();
            isPause = true;
        }
        public void ResumeTower()
        {
            Phy.StartPhysics();
            isPause = false;
        }
        /// <summary>
        /// These two only toggle dragging and leave physics and Update running.
        /// </summary>
        public void RoundResume()
        {
            blockDragHandler.isDragEnable = true;
        }
        public void RoundPause()
        {
            blockDragHandler.isDragEnable = false;
        }

        internal bool isPause;

        #region StartWaitDrag
        /// <summary>
        /// Handler for BattleController.WaitDragEvent. It enters WaitDrag only from PreWaitDrag and
        /// only when the tower has not collapsed.
        /// </summary>
        void _StartWaitDrag()
        {
            Debug.Log("state " + state + " " + ContainsTowerEvent(TowerEventType.Collapsed));
            if (ContainsTowerEvent(TowerEventType.Collapsed))
            {
                return;
            }
            else if (state == TowerState.PreWaitDrag)
            {
                state = TowerState.WaitDrag;
            }
        }
        #endregion

        #region Tower Extension
        #region Combo

        /// <summary>
        /// The loop compares an int counter with a float, so a fractional combo rounds up. Example:
        /// combo 2.5 runs for i = 0, 1 and 2, adding 3. Each counted step also resets the static
        /// merge block total and adds a chain link when isAddComboChain is set.
        /// </summary>
        public void AddCombo(float combo = 1, bool isAddComboChain = true)
        {
            for (int i = 0; i < combo; i++)
            {
                stat.comboCount++;
                if (isAddComboChain)
                {
                    MergeGroup.totalMergeBlocks = 0;
                    stat.AddComboChain(1);
                }
            }

        }

        #endregion

        #region Hidden
        /// <summary>
        /// Each call adds a new ES_HideBlock event carrying the percentage as its data.
        /// </summary>
        public void SetHiddenBlockPercentage(float percentage)
        {
            AddTowerEvent(TowerEventType.ES_HideBlock, percentage);
        }

        #endregion

        #region Solid Tower

        /// <summary>
        /// Sets a static flag on FSTowerBlock, so it affects every block.
        /// </summary>
        public void StartSolidTower()
        {
            FSTowerBlock.SolidTower = true;
        }
        public void EndSolidTower()
        {
            FSTowerBlock.SolidTower = false;
        }

        #endregion

        /// <summary>
        /// Only horizontal speed counts: a block is moving when its x velocity is outside -0.05 to
        /// 0.05.
        /// </summary>
        public bool IsAnyBrickMoving()
        {
            List<FSTowerBlock> blocks = towerBlocks;
            bool isMoving = false;
            for (int i = 0; i < blocks.Count; i++)
            {
                if (blocks[i].body.LinearVelocity.x < -0.05f || blocks[i].body.LinearVelocity.x > 0.05f)
                {
                    isMoving = true;
                    break;
                }
            }
            return isMoving;
        }
        #endregion

        /// <summary>
        /// The coroutines are started by name so they can be stopped by name. Each fade stops the
        /// opposite one before it starts.
        /// </summary>
        public void TowerFadeOut()
        {
            StopCoroutine("_TowerFadeIn");
            StartCoroutine("_TowerFadeOut");
        }

        public void TowerFadeIn()
        {
            StopCoroutine("_TowerFadeOut");
            StartCoroutine("_TowerFadeIn");
        }

        public void TowerStopFadeIn()
        {
            StopCoroutine("_TowerFadeIn");
        }

        /// <summary>
        /// Switches the blocks to alpha materials, then lowers alpha by 0.02 per frame. Blocks 0, 1
        /// and 2 stop near 0.5, 0.383 and 0.267, and the rest near 0.15. A step can end up to 0.02
        /// below its floor. The alpha materials are left in place afterwards.
        /// </summary>
        IEnumerator _TowerFadeOut()
        {
            for (int i = 0; i < towerBlocks.Count; i++)
            {
                towerBlocks[i].baseBlock.ChangeMaterial(Tower.GetInstance().towerMatWAlpha, Tower.GetInstance().towerMatSWAlpha);
            }

            bool completed = false;
            float alphaThreshold = 0.15f;
            float indexThreshold = 3f;

            while (!completed)
            {
                completed = true;
                for (int i = 0; i < towerBlocks.Count; i++)
                {
                    float alpha = towerBlocks[i].baseBlock.currentModel.alpha;

#region Alpha decay effect
                    // At first 3 block, decay faster.
                    if (i < indexThreshold)
                    {
                        if (alpha > ((indexThreshold - i) / indexThreshold) * (0.5f - alphaThreshold) + alphaThreshold)
                        {
                            completed = false;
                            towerBlocks[i].baseBlock.currentModel.alpha = alpha - 0.02f;
                        }

                    }
                    // Block which has index over threshold, decay at a constant rate
                    else
                    {
                        if (alpha > alphaThreshold)
                        {
                            completed = false;
                            towerBlocks[i].baseBlock.currentModel.alpha = alpha - 0.02f;
                        }
                    }
#endregion
                }
                yield return 1;
            }
        }

        /// <summary>
        /// Raises each block's alpha by 0.1 per frame up to 1, so it takes 10 frames from 0. Only
        /// after completion are the opaque materials restored, so a fade-in stopped early leaves
        /// the alpha materials in place.
        /// </summary>
        IEnumerator _TowerFadeIn()
        {
            bool completed = false;
            while (!completed)
            {
                completed = true;
                for (int i = 0; i < towerBlocks.Count; i++)
                {
                    float alpha = towerBlocks[i].baseBlock.currentModel.alpha;
#region Alpha decay effect
                    if (alpha < 1)
                    {
                        completed = false;
                        towerBlocks[i].baseBlock.currentModel.alpha = Mathf.Min(alpha + 0.1f, 1.0f);
                    }
#endregion
                }
                yield return 1;
            }

            for (int i = 0; i < towerBlocks.Count; i++)
            {
                towerBlocks[i].baseBlock.ChangeMaterial(Tower.GetInstance().towerMatNoAlpha, Tower.GetInstance().towerMatSNoAlpha);
            }

        }
        #endregion
    }
}

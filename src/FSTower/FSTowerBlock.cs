/*
 * Drives one tower block. A B2Body wrapping a Farseer body does the physics, LateUpdate makes the
 * transform follow it, and TowerBlockProperty holds game state that setters push into the current
 * model. Init must run first, and ResetBlock returns a reused block to its initial values.
 * FixedUpdate steers the body for dragging, centring or a solid tower, and the touch handlers turn
 * a far or fast outward drag into a sideways removal. Most removal paths detach the block, notify
 * the block handler and later call back into FSTowerController. SetTowerEvent and ClearTowerEvent
 * keep at most one tower event per block.
 */
using System.Collections;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using FSTower.Blocks;
using FSTower.Effect;
using UnityEngine;

namespace FSTower
{
    public class FSTowerBlock : MonoBehaviour, FSITouch
    {
        /// <summary>
        /// Removal slide: REMOVE_MOVE_SPEED times speedRatio for REMOVE_MOVE_DURATION divided by
        /// speedRatio, so the distance stays about 10 × 0.3 = 3 units whatever the ratio.
        /// </summary>
        const float REMOVE_MOVE_SPEED = 10f;
        const float REMOVE_MOVE_DURATION = 0.3f;
        /// <summary>
        /// Centring sets x velocity to -x times MOVE_TO_CENTER_SPEED, clamped to
        /// ±MAX_MOVE_TO_CENTER_SPEED: x = 0.2 gives -0.8, and x = 1 gives -4, clamped to -1.5.
        /// Within CENTER_TOLERANCE of x = 0 a block counts as centred.
        /// </summary>
        const float MOVE_TO_CENTER_SPEED = 4f;
        const float MAX_MOVE_TO_CENTER_SPEED = 1.5f;
        const float CENTER_TOLERANCE = 0.01f;
        const float MAX_DRAG_SPEED = 20f;
        /// <summary>
        /// Bomb push speed at distance 1; StartBombMove divides it by the distance in blocks.
        /// </summary>
        const float BOMB_MOVE_SPEED = 6f;

        /// <summary>
        /// Static switches shared by all blocks: IsMoveToCenter turns centring on, and SolidTower
        /// makes FixedUpdate zero sideways and angular velocity.
        /// </summary>
        public static bool IsMoveToCenter;
        public static bool SolidTower;

        public Block baseBlock;
        public TowerBlockProperty property;
        public B2Body body;
        public int Index;
        /// <summary>
        /// Tower event id this block registered, or -1 when it holds none.
        /// </summary>
        public int currentEventId = -1;
        public MergableType mergableType;
        public RemoveBlockDirection removeDirection;

        /// <summary>
        /// isInPool makes FixedUpdate, Update and LateUpdate skip the block. isGoingToRemove is set
        /// on detaching and refuses later removal and dragging. needDestroy marks a block that has
        /// been changed into another.
        /// </summary>
        public bool isInPool;
        public bool isCallWakeUp;
        public bool isMergeing;
        public bool isGoingToRemove;
        public bool needDestroy;
        public bool didStable;

        private FSTowerController _tower;
        private TowerEventType _eventType;
        private bool _isDragEnable;
        private bool _isDragging;
        /// <summary>
        /// The offset keeps the grab point under the finger instead of snapping the block's centre
        /// to it; FixedUpdate steers toward _dragTargetX.
        /// </summary>
        private float _dragOffsetX;
        private float _dragTargetX;
        /// <summary>
        /// Set by ForceStopMoveToCenter and cleared by FixedUpdate whenever IsMoveToCenter is off,
        /// so it suppresses only the current centring phase.
        /// </summary>
        private bool _isStopMoveToCenter;
        private bool _freezeMovement;
        private float _modelScale = 1f;
        /// <summary>
        /// Kept so SetBodyType can reapply the scale when the body turns dynamic again.
        /// </summary>
        private float _inertiaScale = 1f;

        #region Init

        /// <summary>
        /// Builds the body from shape and stores this block in its UserData, which OnCollision
        /// reads to recognise other blocks. Physics stays disabled until a caller enables it.
        /// </summary>
        public void Init(Block block, B2Shape shape)
        {
            _tower = FSTowerController.GetInstance();
            baseBlock = block;
            property = new TowerBlockProperty();
            body = B2Body.Create(shape);
            body.UserData = this;
            body.BodyType = BodyType.Dynamic;
            body.body.LinearDamping = FSTowerSettings.BLOCK_LINEAR_DAMPING;
            body.body.AngularDamping = FSTowerSettings.BLOCK_ANGULAR_DAMPING;
            // Assigned after the body exists, because the setter recomputes its mass data.
            InertiaScale = FSTowerSettings.BLOCK_INERTIA_SCALE_FACTOR;
            body.AddOnCollisionStartHandler(OnCollision);
            IsEnablePhysics = false;
        }

        /// <summary>
        /// Readies a reused block: stops coroutines such as a removal slide, drops the bomb timer
        /// UI, and puts flags, physics, angle and scale back to their initial values.
        /// </summary>
        public void ResetBlock()
        {
            StopAllCoroutines();
            _tower.visual.RemoveBombTimerUI(this);
            baseBlock.OnReset();
            property = new TowerBlockProperty();
            currentEventId = -1;
            mergableType = MergableType.Normal;
            removeDirection = RemoveBlockDirection.None;
            isCallWakeUp = false;
            isMergeing = false;
            isGoingToRemove = false;
            needDestroy = false;
            didStable = false;
            _isDragging = false;
            _isDragEnable = false;
            _isStopMoveToCenter = false;
            FreezeMovement = false;
            body.body.IsSensor = false;
            body.GravityScale = 1f;
            body.ResetPhysics(false);
            IsEnablePhysics = false;
            Degree = 0f;
            ModelScale = 1f;
        }

        /// <summary>
        /// Removes the body from its physics world so it stops simulating once the block is gone.
        /// </summary>
        private void OnDestroy()
        {
            if (body != null)
            {
                body.body.World.RemoveBody(body.body);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Setting writes the body and the transform together, so they agree even while physics is
        /// off and LateUpdate is not syncing.
        /// </summary>
        public Vector2 Position2D // in the block holder's space (the tower on x = 0)
        {
            get { return body.Position; }
            set
            {
                body.Position = value;
                _PlaceModel(value);
            }
        }

        /// <summary>
        /// Like Position2D, sets the body angle and the transform's z rotation together.
        /// </summary>
        public float Degree
        {
            get { return body.Angle; }
            set
            {
                body.Angle = value;
                _TurnModel(value);
            }
        }

        public float ModelScale
        {
            get { return _modelScale; }
            set
            {
                _modelScale = value;
                baseBlock.blockTypeModelsHolder.localScale = new Vector3(value, value, value);
            }
        }

        /// <summary>
        /// ResetMassData restores the fixtures' own inertia before scaling, so repeated sets do not
        /// compound: setting 2 and then 3 gives three times, not six.
        /// </summary>
        public float InertiaScale
        {
            get { return _inertiaScale; }
            set
            {
                _inertiaScale = value;
                body.body.ResetMassData();
                body.body.Inertia *= value;
            }
        }

        public bool IsEnablePhysics
        {
            get { return body.Enabled; }
            set { body.Enabled = value; }
        }

        /// <summary>
        /// Freezing makes the body kinematic so gravity and collisions stop moving it. Unfreezing
        /// restores a dynamic body and its inertia scale through SetBodyType.
        /// </summary>
        public bool FreezeMovement
        {
            get { return _freezeMovement; }
            set
            {
                _freezeMovement = value;
                SetBodyType(value ? BodyType.Kinematic : BodyType.Dynamic);
                body.ResetPhysics(!value);
            }
        }

        public int healLevel
        {
            get { return property.healLevel; }
            set
            {
                property.healLevel = value;
                HealBlock model = baseBlock.currentModel as HealBlock;
                if (model != null)
                {
                    model.heartLevel = value;
                }
            }
        }

        public int healEnergy
        {
            get { return property.energy; }
            set
            {
                property.energy = value;
                HealBlock model = baseBlock.currentModel as HealBlock;
                if (model != null)
                {
                    model.energy = value;
                }
            }
        }

        public int currentNeedMergeCount
        {
            get { return property.currentNeedMergeCount; }
            set
            {
                property.currentNeedMergeCount = value;
                BombBlock model = baseBlock.currentModel as BombBlock;
                if (model != null)
                {
                    model.level = value;
                }
            }
        }

        /// <summary>
        /// True once no merges are still needed, including when the count has dropped below zero.
        /// </summary>
        public bool canMergeRemove
        {
            get { return property.currentNeedMergeCount <= 0; }
        }

        /// <summary>
        /// The setter notifies the current model on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public bool isMarked
        {
            get { return property.isMarked; }
            set
            {
                property.isMarked = value;
                if (value)
                {
                    baseBlock.currentModel.OnMarked();
                }
                else
                {
                    baseBlock.currentModel.OnUnmarked();
                }
            }
        }

        public bool isConvertable
        {
            get { return !isMergeing && !isGoingToRemove && !_isDragging; }
        }

        /// <summary>
        /// Blocks that are leaving or whose bomb state is Exploding cannot connect. Heal blocks
        /// whose status countdown is still running also cannot merge.
        /// </summary>
        public bool isCurrentStatusCanConnect
        {
            get { return !isGoingToRemove && property.StatusEffectState != (int)TowerBlockProperty.BombState.Exploding; }
        }

        public bool isCurrentStatusCanMerge
        {
            get { return isCurrentStatusCanConnect && !(FSTowerSettings.IsBlockType(property, BlockType.Heal) && property.StatusCountDown > 0f); }
        }

        /// <summary>
        /// True only while global centring is on, this block's centring was not force-stopped, it
        /// is not being dragged and it sits more than 0.01 from x = 0.
        /// </summary>
        public bool NeedMoveToCenter
        {
            get { return IsMoveToCenter && !_isStopMoveToCenter && !_isDragging && Mathf.Abs(Position2D.x) > CENTER_TOLERANCE; }
        }

        #endregion

        /// <summary>
        /// Switches the model type first, so the setters that follow push heal, bomb-level and mark
        /// values into the right model. The bomb timer UI is created again when the copied status
        /// is Bomb.
        /// </summary>
        public void UpdateFromProperty(TowerBlockProperty other)
        {
            if (baseBlock.blockType != other.type)
            {
                baseBlock.ToBlockType(other.type);
            }
            property.UpdateFromOther(other);
            healLevel = other.healLevel;
            healEnergy = other.energy;
            currentNeedMergeCount = other.currentNeedMergeCount;
            isMarked = other.isMarked;
            if (property.status == BlockStatus.Bomb)
            {
                _tower.visual.CreateBombTimerUI(this);
            }
        }

        #region Physics

        /// <summary>
        /// Does nothing when the type is unchanged. On a switch to dynamic it reapplies the stored
        /// inertia scale.
        /// </summary>
        private void SetBodyType(BodyType type)
        {
            if (body.BodyType == type)
            {
                return;
            }
            body.BodyType = type;
            if (type == BodyType.Dynamic)
            {
                InertiaScale = _inertiaScale;
            }
        }

        /// <summary>
        /// Clears the pending wake request that FixedUpdate acts on, then wakes the body.
        /// </summary>
        public void WakeUp()
        {
            isCallWakeUp = false;
            body.Awake = true;
        }

        /// <summary>
        /// An inserted block registers a SpawnBlock event, which its first collision clears, and is
        /// launched down at BLOCK_INIT_SPEED. With immediately, y velocity is lowered to at most
        /// MaxDropVelocityY. Frozen or dragged blocks keep their velocity and are not woken, though
        /// insertion bookkeeping still runs.
        /// </summary>
        public void Falling(bool immediately = false, bool isInsert = false)
        {
            didStable = false;
            if (isInsert)
            {
                SetTowerEvent(TowerEventType.SpawnBlock);
                baseBlock.OnInsertBlock(null);
            }
            if (_freezeMovement || _isDragging)
            {
                return;
            }
            Vector2 v = body.LinearVelocity;
            if (isInsert)
            {
                v.y = -FSTowerSettings.BLOCK_INIT_SPEED;
            }
            else if (immediately)
            {
                v.y = Mathf.Min(v.y, PhySettings.MaxDropVelocityY);
            }
            body.LinearVelocity = v;
            WakeUp();
        }

        /// <summary>
        /// Stops centring until IsMoveToCenter is next turned off, and zeroes x velocity at once.
        /// </summary>
        public void ForceStopMoveToCenter()
        {
            _isStopMoveToCenter = true;
            Vector2 v = body.LinearVelocity;
            v.x = 0f;
            body.LinearVelocity = v;
        }

        /// <summary>
        /// The Exploding event is registered even for frozen or dragged blocks. Example: bombIndex
        /// 5 and Index 3 give distance 2, direction -1, x speed -3. Blocks at or above the bomb's
        /// index use distance 1 and move at +6.
        /// </summary>
        public void StartBombMove(int bombIndex)
        {
            SetTowerEvent(TowerEventType.Exploding);
            if (_freezeMovement || _isDragging)
            {
                return;
            }
            int distance = Mathf.Max(1, bombIndex - Index);
            float dir = (distance % 2 == 0) ? -1f : 1f;
            body.LinearVelocity = new Vector2(dir * BOMB_MOVE_SPEED / distance, body.LinearVelocity.y);
        }

        /// <summary>
        /// Clears the Exploding event and, unless the block is frozen or dragged, stops its
        /// sideways motion.
        /// </summary>
        public void EndBombMove()
        {
            ClearTowerEvent();
            if (_freezeMovement || _isDragging)
            {
                return;
            }
            Vector2 v = body.LinearVelocity;
            v.x = 0f;
            body.LinearVelocity = v;
        }

        /// <summary>
        /// Turns the block into a gravity-free sensor so it passes through others, and returns its
        /// slot in the rebuilt stack: x 0, y (Index + 0.5) block heights with a 5% gap. Index 2
        /// gives 2.625 heights. StopRebuildProcess restores collision and gravity.
        /// </summary>
        public Vector2 StartRebuildProccess()
        {
            body.body.IsSensor = true;
            body.GravityScale = 0f;
            body.ResetPhysics(true);
            return new Vector2(0f, (Index + 0.5f) * FSTowerSettings.BLOCK_HEIGHT * 1.05f);
        }

        public void RebuildStable()
        {
            body.ResetPhysics(true);
        }

        public void StopRebuildProcess()
        {
            body.body.IsSensor = false;
            body.GravityScale = 1f;
            body.ResetPhysics(true);
        }

        /// <summary>
        /// Reports block-to-block contacts to the merge group handler and plays the landing sound
        /// for hits faster than 2 units per second downward. Any contact ends a pending SpawnBlock
        /// event, and returning true keeps the contact active.
        /// </summary>
        private bool OnCollision(Fixture own, Fixture other, Contact contact)
        {
            FSTowerBlock otherBlock = other.Body.UserData as FSTowerBlock;
            if (otherBlock != null)
            {
                _tower.blockMergeHandler.groupHandle.OnBlockCollision(this, otherBlock);
                if (body.LinearVelocity.y < -2f)
                {
                    _tower.blockOpHelper.PlayBrickOnGroundSFX();
                }
            }
            if (currentEventId != -1 && _eventType == TowerEventType.SpawnBlock)
            {
                ClearTowerEvent();
            }
            return true;
        }

        /// <summary>
        /// Order matters. Dragging overrides everything, while bomb mode, removal and freezing
        /// leave the body alone. After that, SolidTower and centring adjust x velocity, which is
        /// written back only when it changed.
        /// </summary>
        private void FixedUpdate()
        {
            if (isInPool || !IsEnablePhysics)
            {
                return;
            }
            if (isCallWakeUp)
            {
                WakeUp();
            }
            if (_isDragging)
            {
                // Velocity that reaches the target in one step: 0.5 units with a 0.02 s step gives
                // 25, clamped to 20. Dragging keeps the body kinematic with y velocity zero.
                float vx = (_dragTargetX - Position2D.x) / Time.fixedDeltaTime;
                body.LinearVelocity = new Vector2(Mathf.Clamp(vx, -MAX_DRAG_SPEED, MAX_DRAG_SPEED), 0f);
                return;
            }
            if (!IsMoveToCenter)
            {
                _isStopMoveToCenter = false;
            }
            if (Phy.BombMode || isGoingToRemove || _freezeMovement)
            {
                return;
            }
            Vector2 v = body.LinearVelocity;
            if (SolidTower)
            {
                v.x = 0f;
                body.body.AngularVelocity = 0f;
            }
            if (NeedMoveToCenter)
            {
                v.x = Mathf.Clamp(-Position2D.x * MOVE_TO_CENTER_SPEED, -MAX_MOVE_TO_CENTER_SPEED, MAX_MOVE_TO_CENTER_SPEED);
            }
            if (v != body.LinearVelocity)
            {
                body.LinearVelocity = v;
            }
        }

        private void Update()
        {
            if (!isInPool && property.status == BlockStatus.Bomb)
            {
                _tower.visual.UpdateBombTimerUI(this);
            }
        }

        /// <summary>
        /// Copies the simulated pose to the model each frame. It is skipped while the block is
        /// pooled or physics is off, when the setters move the model directly.
        /// </summary>
        private void LateUpdate()
        {
            if (isInPool || !IsEnablePhysics)
            {
                return;
            }
            _PlaceModel(body.Position);
            _TurnModel(body.Angle);
        }

        /// <summary>
        /// Keeps the transform's own z, so only the 2D position changes.
        /// </summary>
        private void _PlaceModel(Vector2 p)
        {
            Vector3 pos = transform.localPosition;
            pos.x = p.x;
            pos.y = p.y;
            transform.localPosition = pos;
        }

        private void _TurnModel(float angle)
        {
            Vector3 rot = transform.localEulerAngles;
            rot.z = angle;
            transform.localEulerAngles = rot;
        }

        #endregion

        #region Tower event

        /// <summary>
        /// Clears any previous event first, so the block never holds more than one registered id.
        /// </summary>
        private void SetTowerEvent(TowerEventType type)
        {
            ClearTowerEvent();
            _eventType = type;
            currentEventId = _tower.AddTowerEvent(type, this);
        }

        /// <summary>
        /// Does nothing when no event is registered, so every exit path can call it.
        /// </summary>
        private void ClearTowerEvent()
        {
            if (currentEventId == -1)
            {
                return;
            }
            _tower.RemoveTowerEvent(currentEventId);
            currentEventId = -1;
        }

        #endregion

        #region Touch

        /// <summary>
        /// Also clears isMergeing, since IsDragable refuses blocks that are merging.
        /// </summary>
        public void EnableDrag()
        {
            _isDragEnable = true;
            isMergeing = false;
        }

        /// <summary>
        /// Ends an active drag as forced at the current position, so the drag cannot trigger a
        /// removal.
        /// </summary>
        public void DisableDrag()
        {
            _isDragEnable = false;
            if (_isDragging)
            {
                EndDrag(Position2D, Vector2.zero, true);
            }
        }

        public bool IsDetechable()
        {
            return !isInPool && !isGoingToRemove && !needDestroy;
        }

        public bool IsDragable()
        {
            return _isDragEnable && !isMergeing && IsDetechable();
        }

        public bool IsDragging()
        {
            return _isDragging;
        }

        /// <summary>
        /// Switches the body to kinematic so FixedUpdate can steer it straight to the finger, and
        /// records the grab offset.
        /// </summary>
        public void OnTouchDown(Vector2 worldpos)
        {
            _isDragging = true;
            _dragOffsetX = Position2D.x - worldpos.x;
            _dragTargetX = Position2D.x;
            SetBodyType(BodyType.Kinematic);
            body.ResetPhysics(true);
            _tower.blockMergeHandler.groupHandle.OnBlockTouchDown(this);
            baseBlock.OnTouchDown(worldpos);
        }

        public void OnTouchMove(Vector2 worldpos, Vector2 speed)
        {
            if (!_isDragging)
            {
                return;
            }
            _dragTargetX = worldpos.x + _dragOffsetX;
            baseBlock.OnTouchMove(worldpos, speed);
            float x = Position2D.x;
            // Removes the block mid-drag when it is at least the detect distance from centre,
            // moving further outward, and fast enough. For example, x = -1.2 with speed.x = -3
            // passes the direction test because the product is positive.
            if (Mathf.Abs(x) >= FSTowerSettings.DETECT_REMOVE_BLOCK_DRAG_DISTANCE && speed.x * x > 0f
                && Mathf.Abs(speed.x) >= FSTowerSettings.DETECT_REMOVE_BLOCK_DRAG_SPEED)
            {
                RemoveByDrag(worldpos, speed);
            }
        }

        public void OnTouchUp(Vector2 worldpos, Vector2 speed, bool isForce = false)
        {
            if (!_isDragging)
            {
                return;
            }
            // Releasing far enough out removes the block whatever its speed, but a forced release
            // never removes it.
            if (!isForce && Mathf.Abs(Position2D.x) >= FSTowerSettings.DETECT_REMOVE_BLOCK_DRAG_DISTANCE)
            {
                RemoveByDrag(worldpos, speed);
                return;
            }
            EndDrag(worldpos, speed, isForce);
            // Wakes the now-dynamic body so it drops back into the stack.
            Falling();
        }

        private void EndDrag(Vector2 worldpos, Vector2 speed, bool isForce)
        {
            _isDragging = false;
            // Frozen blocks stay kinematic after a drag.
            if (!_freezeMovement)
            {
                SetBodyType(BodyType.Dynamic);
            }
            body.ResetPhysics(true);
            _tower.blockMergeHandler.groupHandle.OnBlockTouchUp(this);
            baseBlock.OnTouchUp(worldpos, speed, isForce);
        }

        /// <summary>
        /// A heal block passes its heal to the attack controller before leaving. The side of x = 0
        /// picks the exit direction, and the slide runs at normal speed.
        /// </summary>
        private void RemoveByDrag(Vector2 worldpos, Vector2 speed)
        {
            EndDrag(worldpos, speed, false);
            if (FSTowerSettings.IsBlockType(property, BlockType.Heal))
            {
                BaseSingleton<AttackController>.GetInstance().AssignHealByDrag(this, _tower.isPreloading());
            }
            removeDirection = Position2D.x < 0f ? RemoveBlockDirection.Left : RemoveBlockDirection.Right;
            StartCoroutine(RemoveMove(1));
        }

        #endregion

        #region Remove and change

        private void LeaveTower(bool isMerge = true, bool isRemoveOnly = false)
        {
            _Detach();
            _tower.blockHandler.ReadyToRemove(this, isMerge, isRemoveOnly);
        }

        /// <summary>
        /// Marks the removal first so later touch and removal calls are refused, then ends any
        /// drag, turns physics off and drops the tower event.
        /// </summary>
        private void _Detach()
        {
            isGoingToRemove = true;
            DisableDrag();
            IsEnablePhysics = false;
            ClearTowerEvent();
        }

        private void PlaySingleRemoveEffect()
        {
            AbstractSingleRemoveEffect effect = TowerResources.GetResource().AcquireSingleRemoveEffect(property.type);
            if (effect != null)
            {
                effect.StartEffect(this);
            }
        }

        /// <summary>
        /// Slides the transform sideways by hand, since LeaveTower has turned physics off, and then
        /// hands the block to the tower. The preload state is read once, so the final call matches
        /// the choice to skip the effect.
        /// </summary>
        public IEnumerator RemoveMove(int speedRatio)
        {
            LeaveTower(false, false);
            bool isPreload = _tower.isPreloading();
            if (!isPreload)
            {
                PlaySingleRemoveEffect();
            }
            float dir = (removeDirection == RemoveBlockDirection.Left) ? -1f : 1f;
            float duration = REMOVE_MOVE_DURATION / speedRatio;
            for (float t = 0f; t < duration; t += Time.deltaTime)
            {
                transform.localPosition += new Vector3(dir * REMOVE_MOVE_SPEED * speedRatio * Time.deltaTime, 0f, 0f);
                yield return null;
            }
            _tower.RemoveBlock(this, isPreload);
        }

        /// <summary>
        /// Ignores blocks that are already leaving. The removal completes when the model's OnRemove
        /// calls back, passing isRemoveOnly on to the tower.
        /// </summary>
        public void OnBlockRemove(bool isMerge, bool isSkipEffect, bool isRemoveOnly = false)
        {
            if (isGoingToRemove)
            {
                return;
            }
            LeaveTower(isMerge, isRemoveOnly);
            if (!isSkipEffect)
            {
                PlaySingleRemoveEffect();
            }
            baseBlock.OnRemove(() => _tower.RemoveBlock(this, isRemoveOnly), isMerge);
        }

        /// <summary>
        /// With changeColor the block fades out instead of playing the model's remove animation;
        /// both paths end in RemoveBlockFromMergeGroup.
        /// </summary>
        public void OnMergeRemove(bool changeColor)
        {
            LeaveTower();
            if (changeColor)
            {
                FadeOut(() => _tower.RemoveBlockFromMergeGroup(this));
            }
            else
            {
                baseBlock.OnRemove(() => _tower.RemoveBlockFromMergeGroup(this), true);
            }
        }

        /// <summary>
        /// Detaches without notifying the block handler. The block is only flagged needDestroy when
        /// its animation ends, and whatever checks that flag does the destroying.
        /// </summary>
        public void OnChangeBlockRemove(bool isSlow)
        {
            _Detach();
            if (isSlow)
            {
                baseBlock.OnRemove(() => needDestroy = true, true);
            }
            else
            {
                baseBlock.OnChangeBlockRemove(() => needDestroy = true);
            }
        }

        /// <summary>
        /// Holds a Transforming event while the replacement starts at scale 0 and animates in.
        /// After the slow or normal transform time the event is cleared, and dragging is allowed
        /// unless the block has begun merging.
        /// </summary>
        public void OnChangeBlockCreate(bool enablePhysics, bool isSlow)
        {
            SetTowerEvent(TowerEventType.Transforming);
            IsEnablePhysics = enablePhysics;
            ModelScale = 0f;
            baseBlock.OnChangeBlockInsert(null);
            UpgradedBlockCopper copper = baseBlock.currentModel as UpgradedBlockCopper;
            if (copper != null)
            {
                copper.Ching();
            }
            StartCoroutine(ChangeBlockCreateCo(isSlow ? AnimationTime.TowerBlockTransformTime : AnimationTime.TowerBlockChangeBlockTransformTime));
        }

        private IEnumerator ChangeBlockCreateCo(float duration)
        {
            yield return new WaitForSeconds(duration);
            ClearTowerEvent();
            if (!isMergeing)
            {
                EnableDrag();
            }
        }

        /// <summary>
        /// Captures the property, the viewport position under the tower camera and the exit side.
        /// </summary>
        public SingleRemoveEventArgs GenSingleRemoveEventArgs()
        {
            SingleRemoveEventArgs args = new SingleRemoveEventArgs();
            args.blockProperty = property;
            args.removedPosition = GetViewPortPoint(_tower.towerCamera);
            args.removedDirection = removeDirection;
            return args;
        }

        #endregion

        #region Visual

        /// <summary>
        /// Returns to the opaque materials only after the fade-in finishes, while FadeOut switches
        /// to the alpha materials before fading so the transparency shows.
        /// </summary>
        public void FadeIn()
        {
            baseBlock.currentModel.FadeIn(() => baseBlock.ChangeMaterial(Tower.GetInstance().towerMatNoAlpha, Tower.GetInstance().towerMatSNoAlpha));
        }

        public void FadeOut(System.Action callback = null)
        {
            baseBlock.ChangeMaterial(Tower.GetInstance().towerMatWAlpha, Tower.GetInstance().towerMatSWAlpha);
            baseBlock.currentModel.FadeOut(callback);
        }

        public Vector3 GetScreenPoint()
        {
            return _tower.towerCamera.WorldToScreenPoint(transform.position);
        }

        public Vector3 GetViewPortPoint(Camera camera)
        {
            return camera.WorldToViewportPoint(transform.position);
        }

        #endregion
    }
}

/*
 * Keeps the queue of upcoming tower blocks and decides when the next one may fall. A preview list,
 * tipBlockList, is refilled to blockTipsCount entries by weighted random draws from the shared
 * blockDropRate table. Stage skips, fever limits, heal limits and a no-three-in-a-row rule narrow
 * each draw. GetNextDrop hands out blocks from insertDropList first and then from the front of
 * tipBlockList, and each block it returns lowers blockNeedToDrop, the count owed this round.
 * Update runs the cooldown behind _canDropBlock; round and fever events subscribed in OnEnter
 * raise, reset or zero the counters, and OnDestroy undoes those subscriptions and drops the lists.
 */
using System;
using System.Collections.Generic;
using AntiCheatTools;
using AntiCheatTools.ProtectedTypes;

namespace FSTower
{
    public class FSTowerDropHandler
    {
        /// <summary>
        /// Controller whose state gates dropping and whose towerBlocks count feeds the per-round
        /// top-up.
        /// </summary>
        private FSTowerController _tower;
        /// <summary>
        /// 最大截图数量 - 决定每次消除最大数量 = next count = Tips数量
        /// 可根据附加buff决定 上限
        /// </summary>
        public intProtected blockOnSceneCount;
        /// <summary>
        /// Target length of tipBlockList; FillBlockOnTipsList draws only the difference between
        /// this and the current count. It starts at MAX_BLOCK_TIPS_COUNT (16).
        /// </summary>
        public intProtected blockTipsCount;
        /// <summary>
        /// Blocks still owed. UpdateBlockOnSceneCount raises it, GetNextDrop lowers it by one for
        /// each block it returns, and CleanBlockNeedToDrop sets it to zero; canDropBlock stays
        /// false while it is zero or less.
        /// </summary>
        public intProtected blockNeedToDrop;

        /// <summary>
        /// Cooldown flag: Update sets it true once DROP_BLOCK_INTERVAL has passed, and only the
        /// internal setter clears it.
        /// </summary>
        private bool _canDropBlock;

        /// <summary>
        /// True only when the cooldown flag is set, at least one block is owed and the tower is in
        /// one of the same six states Update requires, so the timer only runs in states where
        /// dropping is allowed.
        /// </summary>
        public bool canDropBlock
        {
            get
            {
                return _canDropBlock
                    && blockNeedToDrop > 0
                    && (
                        _tower.state == TowerState.InitDrag ||
                        _tower.state == TowerState.WaitDrag ||
                        _tower.state == TowerState.Dragging ||
                        _tower.state == TowerState.NoMergeDragging ||
                        _tower.state == TowerState.Fever ||
                        _tower.state == TowerState.EndDrag
                    );
            }
            internal set { _canDropBlock = value; }
        }

        /// <summary>
        /// 计时发新掉落方块，有几率是特殊方块，insertDropList把这种特殊方块隔离开，不影响正常Tips系统
        /// </summary>
        private List<TowerBlockProperty> _insertDropList;

        /// <summary>
        /// Preview order: index 0 is the next block handed out, so the insertion position decides
        /// how soon a block arrives (the front for bad blocks, index 5 for heals).
        /// </summary>
        private List<TowerBlockProperty> _tipBlockList;
        /// <summary>
        /// 现在只给Tip的命名做个别名，有時比較容易辨認
        /// </summary>
        public List<TowerBlockProperty> insertDropList { get { return _insertDropList; } }
        public List<TowerBlockProperty> tipBlockList { get { return _tipBlockList; } }
        
        /// <summary>
        /// Properties that AddInsertDrop put into the tip list; GetNextDrop removes each one from
        /// here when it is handed out.
        /// </summary>
        private List<TowerBlockProperty> _insertedDropList;
        /// <summary>
        /// Types left out of every random draw, rebuilt from the stage setting by SetupSkipBrick.
        /// </summary>
        private List<BlockType> _skipBrickList;
        public List<BlockType> skipBrickList { get { return _skipBrickList; } }

        /// <summary>
        /// Heals generated or inserted since the last StartRoundEvent; _CanDropHeal refuses further
        /// heals once this reaches 3.
        /// </summary>
        private intProtected roundGenHealCount;

        public FSTowerDropHandler(FSTowerController tower)
        {
            _tower = tower;
            roundGenHealCount = 0;

            _insertDropList = new List<TowerBlockProperty>();
            _tipBlockList = new List<TowerBlockProperty>(19);
            _insertedDropList = new List<TowerBlockProperty>();

            // The weight table lives on a shared singleton, so constructing a handler overwrites
            // earlier changes made through SetGenBlockChance and its siblings. These five weights
            // sum to 100, so if every other entry is zero each basic type has a 24 in 100 chance
            // and Heal has 4 in 100.
            AddressProtectedManager.GetInstance().GetData().blockDropRate[(int)BlockType.Water] = 24.0f;
            AddressProtectedManager.GetInstance().GetData().blockDropRate[(int)BlockType.Fire] = 24.0f;
            AddressProtectedManager.GetInstance().GetData().blockDropRate[(int)BlockType.Wind] = 24.0f;
            AddressProtectedManager.GetInstance().GetData().blockDropRate[(int)BlockType.Thunder] = 24.0f;
            AddressProtectedManager.GetInstance().GetData().blockDropRate[(int)BlockType.Heal] = 4.0f;

            blockOnSceneCount = 0;
            blockTipsCount = FSTowerSettings.MAX_BLOCK_TIPS_COUNT;
            // Reads the current floor's stage data, which must be loaded before the handler is
            // built.
            SetupSkipBrick();
        }

        public void OnEnter(bool isRestore = false)
        {
            // On a fresh enter the tip list is filled and the next-block icon is refreshed, with
            // the second icon argument true only outside a restore that is initialising the
            // battle. On restore the lists are left as they are.
            if (!isRestore)
            {
                FillBlockOnTipsList();

                if (Restore.GetInstance().isRunRestore && Restore.GetInstance().isInitBattle)
                {
                    NextBlockUiManager.GetInstance().UpdateNextBlockIcon(false, false);

                }
                else
                {
                    NextBlockUiManager.GetInstance().UpdateNextBlockIcon(false, true);

                }
            }
            // Each call adds the handlers again, so each OnEnter needs exactly one matching
            // OnDestroy or the handlers run more than once per event.
            BattleController.StartRoundEvent += this.ResetGenHealCount;
            BattleController.StartRoundEvent += this.UpdateBlockOnSceneCount;
            BattleController.StartFeverSkillAttackEvent += this.CleanBlockNeedToDrop;
            
        } 

        /// <summary>
        /// Afterwards the lists are null, so any later call that touches them throws
        /// NullReferenceException.
        /// </summary>
        public void OnDestroy()
        {
            BattleController.StartRoundEvent -= this.ResetGenHealCount;
            BattleController.StartRoundEvent -= this.UpdateBlockOnSceneCount;
            BattleController.StartFeverSkillAttackEvent -= this.CleanBlockNeedToDrop;
            if (_insertDropList != null)
            {
                _insertDropList.Clear();
                _insertDropList = null;
            }

            if (_tipBlockList != null)
            {
                _tipBlockList.Clear();
                _tipBlockList = null;
            }

            if (_insertedDropList != null)
            {
                _insertedDropList.Clear();
                _insertedDropList = null;
            }

            if (_skipBrickList != null)
            {
                _skipBrickList.Clear();
                _skipBrickList = null;
            }

            if (_ignoreBlocks != null)
            {
                _ignoreBlocks.Clear();
                _ignoreBlocks = null;
            }
        }

        /// <summary>
        /// Tops up blockNeedToDrop so that the blocks on the tower plus the blocks owed reach the
        /// wave's target, and never lowers it. Example: wave 2 gives 12; with 7 tower blocks and 2
        /// owed the sum is 9, which is 3 short, so 3 are added and 5 are owed.
        /// </summary>
        public void UpdateBlockOnSceneCount()
        {
            int wave = BaseSingleton<BattleController>.GetInstance().CurrentWave;

            int blockOnScreen = GetBlockOnScreenFromWave(wave);
            int currentBlock = _tower.towerBlocks.Count; // 當前截圖中滿足條件的方塊數量
            // While preloading, the tower counts as empty so the full target is owed.
            if (_tower.isPreloading())// 如果正在preload 則之前不能往截圖添加任何方塊
                currentBlock = 0;
            int expectedBlockCount = 0;     // 需要增加方塊數量

            if (currentBlock + blockNeedToDrop < blockOnScreen)
                expectedBlockCount += blockOnScreen - (currentBlock + blockNeedToDrop);

            // The target is recorded even when nothing needs adding.
            blockOnSceneCount = blockOnScreen;

            if (expectedBlockCount > 0)
                blockNeedToDrop += expectedBlockCount;
        }

        /// <summary>
        /// 存檔還原，從存檔中回復現在截圖需要達到的方塊數量
        /// </summary>
        /// <param name="restoreValue"></param>
        public void UpdateBlockOnSceneCount(int restoreValue)
        {
            // Zero or negative values leave both counters alone. Otherwise both are overwritten
            // with the saved value instead of being topped up.
            if (restoreValue <= 0)
                return;

            blockOnSceneCount = restoreValue;
            blockNeedToDrop = restoreValue;
        }

        /// <summary>
        /// Grows by one per wave from MIN_BLOCK_ON_SCREEN: waves -1 and 0 give 10, wave 1 gives 11
        /// and wave 2 gives 12. Every other wave, including those below -1, gives 13, which equals
        /// MAX_BLOCK_ON_SCREEN.
        /// </summary>
        public int GetBlockOnScreenFromWave(int wave)
        {
            switch (wave)
            {
                case -1:
                case 0:
                    return FSTowerSettings.MIN_BLOCK_ON_SCREEN;
                case 1:
                    return FSTowerSettings.MIN_BLOCK_ON_SCREEN + 1;
                case 2:
                    return FSTowerSettings.MIN_BLOCK_ON_SCREEN + 2;
                default:
                    return FSTowerSettings.MIN_BLOCK_ON_SCREEN + 3;
            }

        }

        /// <summary>
        /// Writes straight into the shared weight table at the type's integer value; the change
        /// applies to every later draw.
        /// </summary>
        public void SetGenBlockChance(BlockType t, float chance)
        {
            AddressProtectedManager.GetInstance().GetData().blockDropRate[(int)t] = chance;
        }
        public void IncGenBlockChance(BlockType t, float chance)
        {
            float f = AddressProtectedManager.GetInstance().GetData().blockDropRate[(int)t];
            f += chance;
            SetGenBlockChance(t, f);
        }
        /// <summary>
        /// Not clamped, so repeated decreases can make a weight zero or negative, and
        /// RandomGenBlockType then passes that type over in its walk.
        /// </summary>
        public void DecGenBlockChance(BlockType t, float chance)
        {
            float f = AddressProtectedManager.GetInstance().GetData().blockDropRate[(int)t];
            f -= chance;
            SetGenBlockChance(t, f);
        }

        /// <summary>
        /// Scratch exclusion list, rebuilt for each draw and cleared at the end of each loop pass.
        /// </summary>
        private List<BlockType> _ignoreBlocks = new List<BlockType>();
        /// <summary>
        /// 更新tips cache
        /// </summary>
        public void FillBlockOnTipsList()
        {
            BlockType typeLast = BlockType.Count, typeLast2 = BlockType.Count;
            int i = 0; 
            // Number of draws needed. It is zero or negative when the list is already full, and
            // the loop then does nothing. Example: a target of 16 with 13 entries gives three
            // draws.
            int fillCount = blockTipsCount - _tipBlockList.Count;

            _ignoreBlocks.Clear();


            /// 嘗試添加新的方塊到 tipBlockList
            for (i = 0; i < fillCount; i++)
            {
                /// random 一个填入新的block
                _ignoreBlocks.AddRange(_skipBrickList);
                // Depends on the battle's state, not the tower's: during fever these five types
                // are excluded on top of the stage skips.
                if (BaseSingleton<BattleController>.GetInstance().state == BattleState.Fever)
                {
                    _ignoreBlocks.Add(BlockType.Heal); _ignoreBlocks.Add(BlockType.Universal); _ignoreBlocks.Add(BlockType.Stone);
                    _ignoreBlocks.Add(BlockType.Bomb); _ignoreBlocks.Add(BlockType.Cat);
                }
                // The Contains check keeps Heal from being listed twice, since RandomGenBlockType
                // subtracts a skipped weight once for every occurrence in the array.
                if (!_CanDropHeal() && !_ignoreBlocks.Contains(BlockType.Heal))
                    _ignoreBlocks.Add(BlockType.Heal);


                /// 檢查三連相同, 如果 沒有被跳過的 處理辦法
                if (_tipBlockList.Count >= 2)
                {
                    // Scans from the end for the two most recent basic blocks, passing over the
                    // others; if both share a type, the last entry's type is excluded. Example: a
                    // list ending Water, Fire, Fire excludes Fire, so three Fire blocks cannot
                    // line up.
                    typeLast = BlockType.Count;
                    typeLast2 = BlockType.Count;

                    for (int j = _tipBlockList.Count - 1; j >= 0; j--)
                    {
                        if (!FSTowerSettings.IsBasicBlock(_tipBlockList[j]))
                            continue; // 如果不是屬性方塊, 則下一個

                        if (typeLast == BlockType.Count)
                            typeLast = _tipBlockList[j].type;
                        else
                        {
                            typeLast2 = _tipBlockList[j].type;
                            break;
                        }
                    }
                    if (typeLast == typeLast2)
                        _ignoreBlocks.Add(_tipBlockList[_tipBlockList.Count - 1].type);
                }

                BlockType type = RandomGenBlockType(_ignoreBlocks.ToArray());
                // A generated heal resets the merge counter the tower keeps for heals.
                if (type == BlockType.Heal)
                    _tower.stat.ResetMergedCountForHeal();


                TowerBlockProperty prop = TowerBlockProperty.CreateFromType(type);
                // Heals go to index 5, the sixth upcoming slot, or to the end when the list is
                // shorter. Bad blocks jump to the front and arrive next, and everything else is
                // appended. Example: with 10 entries a heal becomes the sixth block handed out.
                if (FSTowerSettings.IsBlockType(type, BlockType.Heal))
                {
                    if (_tipBlockList.Count < 6)
                        _tipBlockList.Add(prop);
                    else
                        _tipBlockList.Insert(5, prop);
                    roundGenHealCount++;
                }
                else if (FSTowerSettings.IsBadBlock(type))
                {
                    _tipBlockList.Insert(0, prop);
                }
                else _tipBlockList.Add(prop);

                _ignoreBlocks.Clear();
            }
        }

        /// <summary>
        /// Weighted pick. It sums every weight, subtracts the skipped ones and draws a value with
        /// Rand.Range from 1 to that total. It then walks the types in index order, skips
        /// non-positive or excluded weights, and subtracts each weight until the draw fits.
        /// Example: remaining weights 24, 24, 24 and 4 total 76; a draw of 50 goes 50, 26, 2 and
        /// picks the third type.
        /// </summary>
        private BlockType RandomGenBlockType(BlockType[] skipBlocks)
        {
            if (_tower.ContainsTowerEvent(TowerEventType.InitDrop))
            {
                // Array.Resize puts a new array in the local parameter, so the caller's array is
                // left unchanged.
                Array.Resize(ref skipBlocks, skipBlocks.Length + 1);
                skipBlocks[skipBlocks.Length - 1] = BlockType.Heal;
            }

            float genBlockIndex;
            float totalRate = 0f;

            for (int j = 0; j < AddressProtectedManager.GetInstance().GetData().blockDropRate.Length; j++)
                totalRate += AddressProtectedManager.GetInstance().GetData().blockDropRate[j];

            for (int j = 0; j < skipBlocks.Length; j++)
                totalRate -= AddressProtectedManager.GetInstance().GetData().blockDropRate[(int)skipBlocks[j]];

            genBlockIndex = Rand.Range(1.0f, totalRate, 1);

            for (int j = 0; j < AddressProtectedManager.GetInstance().GetData().blockDropRate.Length; j++)
            {
                int index = Array.IndexOf(skipBlocks, (BlockType)j);
                if (AddressProtectedManager.GetInstance().GetData().blockDropRate[j] <= 0 || index > -1)
                    continue;

                if (genBlockIndex > AddressProtectedManager.GetInstance().GetData().blockDropRate[j])
                    genBlockIndex -= AddressProtectedManager.GetInstance().GetData().blockDropRate[j];
                else
                    return (BlockType)j;
            }

            // Returned when the walk ends without a pick.
            return BlockType.Fire;
        }

        /// <summary>
        /// Runs each frame. Outside the six drop states it returns at once, so the cooldown does
        /// not advance then.
        /// </summary>
        public void Update()
        {
            if (_tower.state != TowerState.InitDrag &&
                _tower.state != TowerState.WaitDrag && 
                _tower.state != TowerState.Dragging &&
                _tower.state != TowerState.NoMergeDragging &&
                _tower.state != TowerState.Fever &&
                _tower.state != TowerState.EndDrag)
            {
                return;
            }

            if (!_canDropBlock)
            {
                // Accumulates frame time while the flag is false; once DROP_BLOCK_INTERVAL is
                // reached, the timer restarts and dropping is allowed again.
                dropBlockCountDown += UnityEngine.Time.deltaTime;
                float dropBlockInterval = FSTowerSettings.DROP_BLOCK_INTERVAL;
                if (dropBlockCountDown >= dropBlockInterval)
                {
                    dropBlockCountDown = 0.0f;
                    _canDropBlock = true;
                }
            }
        }

        /// <summary>
        /// Prepares the preview for fever by removing every non-basic entry, stepping i back after
        /// each removal so the shifted entry is checked. It then refills the list to its target.
        /// </summary>
        public void OpenFever()
        {
            for (int i = 0; i < _tipBlockList.Count; i++)
            {
                if (!FSTowerSettings.IsBasicBlock(_tipBlockList[i].type))
                {
                    _tipBlockList.RemoveAt(i);
                    i--;
                }
            }
            FillBlockOnTipsList();
            NextBlockUiManager.GetInstance().UpdateNextBlockIcon(true, false);

        }

        /// <summary>
        /// Removes all heals from the preview without refilling it, refreshing the icon or changing
        /// roundGenHealCount.
        /// </summary>
        public void ClearHeal()
        {
            for (int i = 0; i < _tipBlockList.Count; i++)
            {
                if (FSTowerSettings.IsBlockType(_tipBlockList[i], BlockType.Heal))
                {
                    _tipBlockList.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Seconds accumulated by Update since the cooldown flag was last false.
        /// </summary>
        private AntiCheatTools.ProtectedTypes.floatProtected dropBlockCountDown = 0.0f;
        public void UpdateHeal()
        {
        }

        internal int CalculateHealCount()
        {
            return 0;
        }

        #region Insert Block

        /// <summary>
        /// 插入一個能自訂出現時間的方塊
        /// </summary>
        /// <param name="type"></param>
        /// <param name="index"></param>
        public bool AddInsertDrop(BlockType type, int index = 0, bool isForceDropHeal = false)
        {
            // 如果是 fever, 则只添加基本元素方块。
            if (_tower.state == TowerState.Fever && !FSTowerSettings.IsBasicBlock(type))
                return false;
            // index must name an existing entry, so an empty preview list or an index past the
            // last entry throws. The fever check above returns false before this check is reached.
            if ((index < 0) || (index > (_tipBlockList.Count - 1)))
                throw new Exception();

            // Unforced heals must pass _CanDropHeal and count toward the round limit; forced heals
            // skip both.
            if (!isForceDropHeal && type == BlockType.Heal)
            {
                if (!_CanDropHeal())
                    return false;
                roundGenHealCount++;
            }

            TowerBlockProperty property = TowerBlockProperty.CreateFromType(type);
            property.isInsertDrop = true;
            if (_tipBlockList.Count < index + 1)
                _tipBlockList.Add(property);
            else
                _tipBlockList.Insert(index, property);

            // Tracked until GetNextDrop hands out this exact instance.
            _insertedDropList.Add(property);

            // Both the next-block icon and the heal indicator are refreshed after every successful
            // insert.
            NextBlockUiManager.GetInstance().UpdateNextBlockIcon(false, false);
            BaseSingleton<Battle2DGui>.GetInstance().UpdateHealIcon();

            return true;
        }

        /// <summary>
        /// 手動將方塊，從type切換succcessfully
        /// </summary>
        /// <param name="index">切換方塊所在之index</param>
        /// <param name="type">切換方塊為何種</param>
        public void ChangeDrop(int index, BlockType type)
        {
            // 如果是 fever, 则只添加基本元素方块。
            if (_tower.state == TowerState.Fever && !FSTowerSettings.IsBasicBlock(type))
                return;
            // Negative indexes throw here, and an index past the end throws from the list indexer.
            // The replacement is a fresh property, so an inserted flag on the old entry is lost.
            if (index < 0)
                throw new Exception();
            _tipBlockList[index] = TowerBlockProperty.CreateFromType(type);
            NextBlockUiManager.GetInstance().UpdateNextBlockIcon(false, false);
            BaseSingleton<Battle2DGui>.GetInstance().UpdateHealIcon();
        }
        #endregion

        #region Get Next Drop
        /// <summary>
        /// The restore flag bypasses the canDropBlock gate. Null is returned, without touching
        /// blockNeedToDrop, when the gate is closed or both lists are empty.
        /// </summary>
        public TowerBlockProperty GetNextDrop(bool updateIcon = true, bool restore = false)
        {
            TowerBlockProperty property = null;

            if (!restore && (!canDropBlock))
            {
                return null;
            }

            // 如果insertDrop 有方塊則優先取出insertDrop，不然會先取出自己tip的方塊
            if (_insertDropList.Count > 0)
            {
                // insertDropList is filled only from outside through its getter. Its blocks take
                // priority and are handed out without refilling the preview or refreshing the
                // icon.
                property = _insertDropList[0];
                _insertDropList.RemoveAt(0);

                blockNeedToDrop--;
                return property;
            }

            if (_tipBlockList.Count > 0)
            {
                property = _tipBlockList[0];
                _tipBlockList.RemoveAt(0);
            }
            else return null;

            // Refills right after the pop so the preview stays at blockTipsCount entries.
            FillBlockOnTipsList();
            if (_insertedDropList.Contains(property))
            {
                _insertedDropList.Remove(property);
            }
            if (updateIcon)
                NextBlockUiManager.GetInstance().UpdateNextBlockIcon(true, false);

            BaseSingleton<Battle2DGui>.GetInstance().UpdateHealIcon();

            // Each returned block pays off one owed block.
            blockNeedToDrop--;
            return property;
        }
        #endregion

        #region Drop Skill

        public void AddUniverialBlockByChance()
        {
        }

        #endregion

        #region Drop Insert Things

        /// <summary>
        /// 强制insert Heal， UI 会提示
        /// </summary>
        /// <returns></returns>
        public bool AddHealBlock()
        {
            /// Block not belong to lv1 or 2
            return AddInsertDrop(BlockType.Heal, 5, false);
        }

        /// <summary>
        /// 強制insert 壞方塊、隨機stone bomb
        /// </summary>
        /// <returns></returns>
        public bool AddBadBlock()
        {
            // The random value is compared with DROP_BAD_STONE_CHANGE (0.5): at or below it gives
            // Stone, above it gives Bomb. Either one is inserted at the front so it comes next,
            // and an empty preview makes AddInsertDrop throw.
            float rate = 0f;
            float r = Rand.Value(Rand.SKILL);
            rate += FSTowerSettings.DROP_BAD_STONE_CHANGE;

            if (r <= rate)
            {
                return AddInsertDrop(BlockType.Stone, 0);
            }
            else
                return AddInsertDrop(BlockType.Bomb, 0);
        }

        #endregion Drop Skill

        #region Limit Brick

        /// <summary>
        /// Group markers expand to their members: Bad covers Stone and Bomb, Good covers Heal and
        /// Universal, and Special changes nothing. Any other type is handled alone.
        /// </summary>
        public void SetSkipBrickType(BlockType type, bool isSkip = true)
        {
            if (type == BlockType.Bad)
            {
                for (int i = 0; i < FSTowerSettings.BAD_BLOCK_DEFINE.Length; i++)
                {
                    _SetSkipBrickList(FSTowerSettings.BAD_BLOCK_DEFINE[i], isSkip);
                }
            }
            else if (type == BlockType.Good)
            {
                for (int i = 0; i < FSTowerSettings.GOOD_BLOCK_DEFINE.Length; i++)
                {
                    _SetSkipBrickList(FSTowerSettings.GOOD_BLOCK_DEFINE[i], isSkip);
                }

            }

            else if (type == BlockType.Special)
            {

            }
            else
            {
                _SetSkipBrickList(type, isSkip);
            }
        }

        /// <summary>
        /// Adds a type only if it is absent and removes it only if present, so the list never holds
        /// duplicates.
        /// </summary>
        void _SetSkipBrickList(BlockType type, bool isAdd)
        {
            if (isAdd)
            {
                if (!_skipBrickList.Contains(type))
                    _skipBrickList.Add(type);
            }
            else
            {
                if (_skipBrickList.Contains(type))
                    _skipBrickList.Remove(type);
            }
        }
        #endregion


        internal void SetupSkipBrick()
        {
            // Starts a new list, so any skips set earlier through SetSkipBrickType are dropped if
            // this runs again.
            _skipBrickList = new List<BlockType>();

            int stageId = YPData.curFloorData.stageId;
            var brickType = YPData.floors.zoneLevelDic[stageId].stageBrickType;
            // Each stage setting skips one type, except NoSpecial, which skips Stone and Bomb.
            // Heal and Universal stay drawable because the Special branch does nothing.
            switch (brickType)
            {
                case StageBrickType.NoWater:
                    SetSkipBrickType(BlockType.Water, true);
                    break;
                case StageBrickType.NoFire:
                    SetSkipBrickType(BlockType.Fire, true);
                    break;
                case StageBrickType.NoWind:
                    SetSkipBrickType(BlockType.Wind, true);
                    break;
                case StageBrickType.NoThunder:
                    SetSkipBrickType(BlockType.Thunder, true);
                    break;
                case StageBrickType.NoHeart:
                    SetSkipBrickType(BlockType.Heal, true);
                    break;
                case StageBrickType.NoSpecial:
                    SetSkipBrickType(BlockType.Bad, true);
                    SetSkipBrickType(BlockType.Special, true);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Subscribed to StartRoundEvent by OnEnter.
        /// </summary>
        public void ResetGenHealCount()
        {
            roundGenHealCount = 0;
        }

        /// <summary>
        /// Uses the FSTowerController singleton rather than _tower. Heals are refused when any
        /// tower block has healLevel 3 or when three heals have already come this round. Example:
        /// with two heals this round and no level-3 heal, one more is allowed; the count then
        /// reaches 3 and heals stop.
        /// </summary>
        private bool _CanDropHeal()
        {
            int healCount = 0;
            for (int i = 0; i < BaseSingleton<FSTowerController>.GetInstance().towerBlocks.Count; i++)
            {
                if (BaseSingleton<FSTowerController>.GetInstance().towerBlocks[i].healLevel == 3)
                    healCount++;
            }
            if (healCount > 0 || roundGenHealCount >= 3) // 载图里没有大于2阶的heal，本回合掉方块里没掉新的2阶以上的heal
                return false;
            return true;
        }

        /// <summary>
        /// Subscribed to StartFeverSkillAttackEvent. When it zeroes the owed count, canDropBlock
        /// stays false until the next round's top-up.
        /// </summary>
        private void CleanBlockNeedToDrop()
        {
            if (BaseSingleton<BattleController>.GetInstance().SkipFirstRound) //在fever入场过一次后，单靠update没法会重置drop设置
                return;
            blockNeedToDrop = 0;
        }
    }
}

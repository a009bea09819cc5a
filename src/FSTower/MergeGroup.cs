/*
 * Tracks one group of connected tower blocks through a timed merge and works out which blocks the
 * merge produces. Nodes join through AddNode, StartMerge sets the tower and marks the nodes,
 * UpdateMergeProgress advances the progress each frame, and OnEndMerge returns the new block types
 * once IsReadyToRemove holds. ForceStopMerge cancels a merge instead and releases the nodes. In
 * synchronous mode all non-Heal groups share one static progress value; Heal groups always keep
 * their own. Each group also adds its expected drop count to the tower's blockDropHandler.
 * StartMerge must run before UpdateEnhancer, GenMergeFinishEventArgs or the drop setter, because
 * each of them reads tower.
 */
namespace FSTower {
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using AntiCheatTools.ProtectedTypes;

    public class MergeGroup {
        /// <summary>
        /// Merge progress shared by all non-Heal groups when GlobalStatus.TOWER_ASYNC_MERGE is off.
        /// It is converted to and from float with explicit casts and counts from 0 up to 1.
        /// </summary>
        private static floatProtected _MergeProgress = (floatProtected)0f;
        /// <summary>
        /// Level time at the last shared reset. It is used only to log how long the shared merge
        /// took.
        /// </summary>
        private static float _ssss = 0f;
        /// <summary>
        /// Restarts the shared timer. It is called when a merge starts and again whenever a node
        /// joins a running merge, so adding a block makes every synchronous group wait a full
        /// duration again.
        /// </summary>
        private static void ResetMergeProgress() {
            _MergeProgress = (floatProtected)0f;
            _ssss = Time.timeSinceLevelLoad;
            Debug.Log("<color=white>Merge Progress Reset</color>");
        }
        /// <summary>
        /// In async mode every group advances its own progress. Otherwise Heal groups still advance
        /// their own, and one duration is chosen for the shared timer. A Diamond group forces a
        /// one-second duration and ends the search at once. In other cases the smallest
        /// MergeTimeRatio in the list wins.
        /// </summary>
        internal static void UpdateMergeProgress(List<MergeGroup> groups) {
            if (GlobalStatus.TOWER_ASYNC_MERGE) {
                for (int i = 0; i < groups.Count; i++) {
                    groups[i]._am_UpdateMergeProgress();
                }
            } else {
                float mergePerf = -1f;
                MergeGroup maxMerg = null;
                for (int i = 0; i < groups.Count; i++) {
                    if (FSTowerSettings.IsBlockType(groups[i].mainType, BlockType.Heal)) {
                        groups[i]._am_UpdateMergeProgress();
                    }
                    else if (FSTowerSettings.IsBlockType(groups[i].mainType, BlockType.Diamond)) {
                        maxMerg = groups[i];
                        mergePerf = 1;
                        break;
                    }
                    else if (mergePerf == -1 || groups[i].enhancer.MergeTimeRatio < mergePerf) {
                        mergePerf = groups[i].enhancer.MergeTimeRatio;
                        maxMerg = groups[i];
                    }
                }
                // No duration was chosen because the list was empty or held only Heal groups, so
                // the shared timer stays as it is.
                if (mergePerf < 0) {
                    return;
                }
                mergePerf = 1 * mergePerf;
                // The duration is in seconds. With MergeTimeRatio 0.5 and deltaTime 0.02, each
                // frame adds 0.04, so progress reaches 1 after 25 frames (0.5 s).
                _MergeProgress = (floatProtected)((float)_MergeProgress + Time.deltaTime / mergePerf);
                if ((float)_MergeProgress >= 1) {
                    Debug.Log(string.Format("<color=white>Timer: {0}</color>", Time.timeSinceLevelLoad - _ssss));
                }
            }
        }
        /// <summary>
        /// Running total of removed blocks, added to by OnMergeFinish and OnEndMerge. StartMerge
        /// sets it back to zero at the point where it records a non-Heal drop count.
        /// </summary>
        public static intProtected totalMergeBlocks = (intProtected)0;
        /// <summary>
        /// Static buckets shared by every group. The first constructor creates 13 of them, and
        /// OnStartMergeHealBrick fills them to split Heal nodes into runs.
        /// </summary>
        private static List<List<BlockNode>> _OnEndMergeHealBrickHealList = null;
        /// <summary>
        /// Empties every bucket. With destory set it also drops the outer list, so the next
        /// constructor builds a new set of 13.
        /// </summary>
        public static void OnClear(bool destory = false) {
            if (_OnEndMergeHealBrickHealList != null) {
                for (int i = 0; i < _OnEndMergeHealBrickHealList.Count; i++) {
                    _OnEndMergeHealBrickHealList[i].Clear();
                }
                if (destory) {
                    _OnEndMergeHealBrickHealList.Clear();
                    _OnEndMergeHealBrickHealList = null;
                }
            }
        }
        private FSTowerController tower;
        public MergeEnhancer enhancer;
        public List<BlockNode> connectedNodes;
        public List<BlockNode> mergeNodes;
        /// <summary>
        /// Heal upgrade plans built by OnStartMergeHealBrick. Each plan names a target node plus
        /// the level and energy it will end with.
        /// </summary>
        private List<HealBrickUpgradeData> _OnEndMergeHealBrick_UpgradeList;
        /// <summary>
        /// For non-Heal merges, this holds the cat nodes met in a group whose main type is not Cat.
        /// For Heal merges, it holds the heal nodes consumed into upgrades.
        /// </summary>
        private List<BlockNode> _onEndMerge_catList = new List<BlockNode>();
        /// <summary>
        /// Number of member blocks that leave the tower when the merge ends. The new-block count
        /// and the drop count are both derived from it.
        /// </summary>
        public intProtected mergeRemoveBlockCount;
        /// <summary>
        /// Id of this group's MergeBlock tower event. A value of -1 means none is registered.
        /// </summary>
        public int mergeBlockEventId = -1;
        public BlockType mainType;
        /// <summary>
        /// Number of members counted as the main type. It is fed to the enhancer as MergeAmount.
        /// </summary>
        public intProtected mainTypeCount;
        private intProtected _addedBlockNeedToDrop = (intProtected)0;
        public bool isStartedMerge = false;
        /// <summary>
        /// Level time at which StartMerge ran. passedTime and the Heal charge effects measure from
        /// it.
        /// </summary>
        public float startTime;
        public float passedTime {
            get { return Time.timeSinceLevelLoad - startTime; }
        }
        /// <summary>
        /// Enhancer MergeCount recorded at StartMerge. It is passed as the ratio argument when a
        /// node joins a running merge.
        /// </summary>
        private intProtected startdMerge_mergeCount;
        /// <summary>
        /// Per-group progress from 0 to 1. Heal groups always use it; other groups use it only in
        /// async mode.
        /// </summary>
        private floatProtected _am_mergeProgress;
        private void _am_ResetMergeProgress() {
            _am_mergeProgress = (floatProtected)0f;
        }
        /// <summary>
        /// Heal groups fill up over AnimationTime.TowerBlockBlinkTime seconds and Diamond groups
        /// over one second. All other groups take enhancer.MergeTimeRatio seconds.
        /// </summary>
        private void _am_UpdateMergeProgress() {
            float mergePerf;
            if (mainType == BlockType.Heal) {
                mergePerf = AnimationTime.TowerBlockBlinkTime;
                _am_mergeProgress = (floatProtected)((float)_am_mergeProgress + Time.deltaTime / mergePerf);
            }
            else {
                if (FSTowerSettings.IsBlockType(mainType, BlockType.Diamond)) {
                    mergePerf = 1;
                }
                else {
                    mergePerf = enhancer.MergeTimeRatio;
                }
                mergePerf = 1 * mergePerf;
                _am_mergeProgress = (floatProtected)((float)_am_mergeProgress + Time.deltaTime / mergePerf);
            }
        }
        /// <summary>
        /// This group's share of the tower's pending drops. Setting it adds only the difference to
        /// tower.blockDropHandler.blockNeedToDrop. For example, moving from 2 to 5 adds 3 to the
        /// tower total, and setting 0 takes the whole share back out. While the tower is
        /// preloading, neither the share nor the tower total changes.
        /// </summary>
        private int addedBlockNeedToDrop {
            get {
                return (int)_addedBlockNeedToDrop;
            }
            set {
                if (tower.isPreloading()) {
                    return;
                }
                int tmp = (int)_addedBlockNeedToDrop;
                _addedBlockNeedToDrop = (intProtected)value;
                tmp = (int)_addedBlockNeedToDrop - tmp;
                tower.blockDropHandler.blockNeedToDrop = (intProtected)((int)tower.blockDropHandler.blockNeedToDrop + tmp);
            }
        }
        private int numberOfBrickMerge {
            get {
                return MergeRule.MergeNumberOf(mainType);
            }
        }
        /// <summary>
        /// The first group created also builds the shared Heal buckets. Later groups reuse the same
        /// buckets.
        /// </summary>
        public MergeGroup() {
            connectedNodes = new List<BlockNode>();
            mergeNodes = new List<BlockNode>();
            enhancer = new MergeEnhancer();
            mainType = BlockType.None;
            isStartedMerge = false;
            if (_OnEndMergeHealBrickHealList == null) {
                _OnEndMergeHealBrickHealList = new List<List<BlockNode>>();
                for (int i = 0; i < 13; i++) {
                    _OnEndMergeHealBrickHealList.Add(new List<BlockNode>());
                    _OnEndMergeHealBrickHealList[i].Add(new BlockNode());
                    _OnEndMergeHealBrickHealList[i].Clear();
                }
            }
            _am_mergeProgress = (floatProtected)0f;
        }
        /// <summary>
        /// Heal groups are kept unless force is set. Otherwise the group drops its tower, enhancer
        /// and node lists, so it should not be used afterwards.
        /// </summary>
        public void Destroy(bool force = false) {
            if (!force && mainType == BlockType.Heal) {
                return;
            }
            tower = null;
            enhancer = null;
            if (connectedNodes != null) {
                connectedNodes.Clear();
                connectedNodes = null;
            }
            if (mergeNodes != null) {
                mergeNodes.Clear();
                mergeNodes = null;
            }
            if (_onEndMerge_catList != null) {
                _onEndMerge_catList.Clear();
                _onEndMerge_catList = null;
            }
            if (_OnEndMergeHealBrick_UpgradeList != null) {
                _OnEndMergeHealBrick_UpgradeList.Clear();
                _OnEndMergeHealBrick_UpgradeList = null;
            }
        }
        /// <summary>
        /// Heal groups accept no nodes once their merge has started. Any other group keeps taking
        /// compatible nodes during its merge.
        /// </summary>
        public bool IsAcceptNewBlock() {
            if (mainType == BlockType.Heal) {
                return false;
            }
            else {
                return true;
            }
        }
        /// <summary>
        /// Preloading finishes every merge at once. Otherwise Heal groups and async groups check
        /// their own progress, and synchronous groups check the shared one.
        /// </summary>
        public bool IsReadyToRemove() {
            if (tower.isPreloading()) {
                return true;
            }
            if (mainType == BlockType.Heal) {
                return (float)_am_mergeProgress >= 1;
            }
            else {
                if (GlobalStatus.TOWER_ASYNC_MERGE) {
                    return (float)_am_mergeProgress >= 1;
                }
                else {
                    return (float)_MergeProgress >= 1f;
                }
            }
        }
        /// <summary>
        /// Nodes that are already merging, or already in this group, are ignored, so adding the
        /// same node twice changes nothing.
        /// </summary>
        public void AddNode(BlockNode node) {
            if (isStartedMerge && !IsAcceptNewBlock()) {
                return;
            }
            if (node.isMerging) {
                return;
            }
            if (mergeNodes.Contains(node)) {
                return;
            }
            if (connectedNodes.Contains(node)) {
                return;
            }
            // Every accepted node is recorded as connected. It also joins mergeNodes only when its
            // type fits the group: any good block for Good, any bad block for Bad, or a type that
            // MergeRule.canTypesEat allows for the main type.
            AddNodeToConnectedNodeList(node);
            if (mainType == BlockType.Good && FSTowerSettings.IsGoodBlock(node.block) ||
                mainType == BlockType.Bad && FSTowerSettings.IsBadBlock(node.block) ||
                (mainType != BlockType.Good && mainType != BlockType.Bad && MergeRule.canTypesEat(mainType, node.block.property.type))) {
                // A node joining a running merge is marked at once and restarts the shared timer.
                // The drop count is then worked out again with one extra block.
                if (isStartedMerge) {
                    node.block.baseBlock.OnMerge(passedTime, mergeNodes.IndexOf(node) * 0.04f, this);
                    node.block.isMergeing = true;
                    node.isMerging = true;
                    node.mergingGroup = this;
                    node.block.DisableDrag();
                    node.block.body.ResetPhysics(false);
                    ResetMergeProgress();
                    insertBlockToHandler(1, (int)startdMerge_mergeCount);
                }
                AddNodeToMergeNodeList(node);
                // A block counts as removed when it needs one last merge, when it is a cat in a
                // Cat group, or when it is a bad block in a bad-type group.
                if (node.block.currentNeedMergeCount == 1) {
                    mergeRemoveBlockCount++;
                }
                else if (mainType == BlockType.Cat && FSTowerSettings.IsBlockType(node, BlockType.Cat)) {
                    mergeRemoveBlockCount++;
                }
                else if (FSTowerSettings.IsBadBlock(mainType) && FSTowerSettings.IsBadBlock(node.block)) {
                    mergeRemoveBlockCount++;
                }
                // For typed groups, only the main type counts toward mainTypeCount, plus Universal
                // blocks when the main type is basic. Good and Bad groups count every member.
                if (mainType != BlockType.Good && mainType != BlockType.Bad) {
                    if (node.block.property.type == mainType) { mainTypeCount++; }
                    else if (FSTowerSettings.IsBasicBlock(mainType) && node.block.property.type == BlockType.Universal) { mainTypeCount++; }
                }
                else { mainTypeCount++; }
            }
        }
        /// <summary>
        /// Writes the main type and count into the enhancer. The enhancer then passes in turn
        /// through the leader skill, eliminate skill and player buff managers, and through the
        /// fever adjustment when the tower is in fever. Each step returns the enhancer used by the
        /// next. This method reads tower.state, so tower must be set first.
        /// </summary>
        internal void UpdateEnhancer(bool updateVisual = false) {
            this.enhancer.MergeBlock = this.mainType;
            this.enhancer.MergeAmount = (int)this.mainTypeCount;
            this.enhancer = LeaderSkillManager.GetInstance().SkillTrigger(this.enhancer);
            this.enhancer = EliminateSkillManager.GetInstance().SkillTrigger(this.enhancer);
            this.enhancer = PlayerBuffManager.GetInstance().SkillTrigger(this.enhancer, -1);
            if (this.tower.state == TowerState.Fever) {
                this.enhancer = TowerFeverController.MergeAdjustment(this.enhancer, false);
            }
            if (updateVisual) {
                if (this.tower != null) {
                    tower.visual.UpdateTimeBounsUI(this);
                } 
            }
        }
        /// <summary>
        /// maxIndex and minIndex collect the range of member block Index values that the diamond
        /// animation uses. They start at 0 and 20.
        /// </summary>
        public void StartMerge(FSTowerController tower) {
            int maxIndex = 0, minIndex = 20;
            this.tower = tower;
            // The start sound plays only when not preloading and when the relevant progress has
            // not already reached 1.
            if (!FSTowerController.GetInstance().isPreloading()) {
                if (GlobalStatus.TOWER_ASYNC_MERGE) {
                    if ((float)_am_mergeProgress < 1) {
                        AudioManager.GetInstance().PlaySfx(SFXBattle.BlockMergeStart);
                    }
                }
                else {
                    if ((float)_MergeProgress < 1) {
                        AudioManager.GetInstance().PlaySfx(SFXBattle.BlockMergeStart);
                    }
                }
            }
            // Heal merges first work out the upgrade plans. They then lock each upgrade target and
            // each consumed node, with a 0.07 s animation stagger per position.
            if (mainType == BlockType.Heal) {
                OnStartMergeHealBrick();
                int upgradeCount = _OnEndMergeHealBrick_UpgradeList.Count;
                for (int i = 0; i < upgradeCount; i++) {
                    _OnEndMergeHealBrick_UpgradeList[i].node.block.baseBlock.OnMerge(0, i * 0.07f, this);
                    _OnEndMergeHealBrick_UpgradeList[i].node.block.isMergeing = true;
                    _OnEndMergeHealBrick_UpgradeList[i].node.isMerging = true;
                    _OnEndMergeHealBrick_UpgradeList[i].node.mergingGroup = this;
                    _OnEndMergeHealBrick_UpgradeList[i].node.block.DisableDrag();
                    _OnEndMergeHealBrick_UpgradeList[i].node.block.body.ResetPhysics(false);
                }
                upgradeCount = _onEndMerge_catList.Count;
                for (int i = 0; i < upgradeCount; i++) {
                    _onEndMerge_catList[i].block.baseBlock.OnMerge(0, i * 0.07f, this);
                    _onEndMerge_catList[i].block.isMergeing = true;
                    _onEndMerge_catList[i].isMerging = true;
                    _onEndMerge_catList[i].mergingGroup = this;
                    _onEndMerge_catList[i].block.DisableDrag();
                    _onEndMerge_catList[i].block.body.ResetPhysics(false);
                }
                isStartedMerge = true;
                startTime = Time.timeSinceLevelLoad;
                AddMergeBlockEvent();
            }
            else {
                // The enhancer must be brought up to date before the loop, because the drop count
                // taken later reads its MergeCount, multiplier and limit.
                UpdateEnhancer();
                int mergeCount = mergeNodes.Count;
                for (int i = 0; i < mergeCount; i++) {
                    // Each member's animation starts 0.07 s after the one before it, so the fifth
                    // member (i = 4) starts at 0.28 s.
                    mergeNodes[i].block.baseBlock.OnMerge(0.0f, i * 0.07f, this);
                    mergeNodes[i].block.isMergeing = true;
                    mergeNodes[i].isMerging = true;
                    mergeNodes[i].mergingGroup = this;
                    mergeNodes[i].block.DisableDrag();
                    mergeNodes[i].block.body.ResetPhysics(false);
                    if (mergeNodes[i].block.Index > maxIndex) {
                        maxIndex = mergeNodes[i].block.Index;
                    }
                    if (mergeNodes[i].block.Index < minIndex) {
                        minIndex = mergeNodes[i].block.Index;
                    }
                }
                isStartedMerge = true;
                startTime = Time.timeSinceLevelLoad;
                ResetMergeProgress();
                tower.stat.comboCount++;
                tower.stat.UpdateComboChainDuration(1);
                tower.StartMergeMoveToCenter();
                // A Diamond merge outside fever rotates the ground, pauses the round timer and
                // registers itself as the handler's diamondMergeGroup. The fever-start UI, the
                // tower event and the drop count follow only when TowerFeverController.canFever
                // holds.
                if (mainType == BlockType.Diamond && !TowerFeverController.isFever) {
                    tower.SetGroundRotate(-180f, 8);
                    tower.towerWorld.MergeDiamondAnimation(maxIndex, minIndex);
                    RoundTimeController.GetInstance().Pause(true);
                    FSTowerController.GetInstance().blockMergeHandler.diamondMergeGroup = this;
                    if (TowerFeverController.canFever) {
                        AudioManager.GetInstance().PlaySfx(SFXBattle.FeverModeStart);
                        // Any exception from creating the UI is swallowed, so the merge carries on
                        // without the bonus or combo display.
                        try {
                            tower.visual.CreateTimeBonusUI(this);
                            tower.visual.CreateComboEffectUI(this);
                        }
                        catch (System.Exception) {
                        }
                        AddMergeBlockEvent();
                        RoundTimeController.GetInstance().Pause(true);
                        Battle2DGui.GetInstance().DisableChain();
                        Battle2DGui.GetInstance().ShowFever();
                        if (!tower.isPreloading()) {
                            // When not preloading, the enhancer's MergeCount is stored and this
                            // group's drop share is set for the blocks it will remove.
                            startdMerge_mergeCount = (intProtected)enhancer.MergeCount;
                            insertBlockToHandler(0, -1);
                        }
                        totalMergeBlocks = (intProtected)0;
                    }
                    else {
                        AudioManager.GetInstance().PlaySfx(SFXBattle.MergeDiamond);
                    }
                }
                else {
                    try {
                        if (mainType == BlockType.Diamond && TowerFeverController.isFever) {
                            tower.visual.CreateFeverMergeDiamondTimeBonusUI(this);
                        }
                        else {
                            tower.visual.CreateTimeBonusUI(this);
                        }
                        tower.visual.CreateComboEffectUI(this);
                    }
                    catch (System.Exception) {
                    }
                    AddMergeBlockEvent();
                    if (!tower.isPreloading()) {
                        startdMerge_mergeCount = (intProtected)enhancer.MergeCount;
                        insertBlockToHandler(0, -1);
                    }
                    totalMergeBlocks = (intProtected)0;
                }
            }
        }
        /// <summary>
        /// Appends the block of each non-null member to result, which the caller must supply.
        /// </summary>
        public void GetMergedNodes(ref List<FSTowerBlock> result) {
            for (int i = 0; i < mergeNodes.Count; i++) {
                if (mergeNodes[i] != null) {
                    result.Add(mergeNodes[i].block);
                }
            }
        }
        /// <summary>
        /// Cancels a running merge. Each member stops moving, resets, becomes draggable again and
        /// leaves the group. Setting the drop share to 0 takes its blocks back out of the tower's
        /// pending drops. Non-Heal groups also remove their UI and give up the diamond role. Both
        /// node lists are always cleared, even when no merge had started.
        /// </summary>
        public void ForceStopMerge() {
            if (isStartedMerge && mainType == BlockType.Heal) {
                RemoveMergeBlockEvent();
                for (int j = mergeNodes.Count, i = 0; i < j; i++) {
                    mergeNodes[i].block.ForceStopMoveToCenter();
                    mergeNodes[i].block.baseBlock.OnReset();
                    mergeNodes[i].isMerging = false;
                    mergeNodes[i].mergingGroup = null;
                    mergeNodes[i].block.EnableDrag();
                }
                addedBlockNeedToDrop = 0;
                connectedNodes.Clear();
                mergeNodes.Clear();
            }
            else if (isStartedMerge) {
                try {
                    tower.visual.RemoveTimeBonusUI(this, true);
                    tower.visual.RemoveComboEffectUI(this);
                }
                catch (System.Exception) {
                }
                RemoveMergeBlockEvent();
                for (int j = mergeNodes.Count, i = 0; i < j; i++) {
                    mergeNodes[i].block.ForceStopMoveToCenter();
                    mergeNodes[i].block.baseBlock.OnReset();
                    mergeNodes[i].isMerging = false;
                    mergeNodes[i].mergingGroup = null;
                    mergeNodes[i].block.EnableDrag();
                }
                addedBlockNeedToDrop = 0;
                if (FSTowerController.GetInstance().blockMergeHandler.diamondMergeGroup == this) {
                    FSTowerController.GetInstance().blockMergeHandler.diamondMergeGroup = null;
                }
                if (mainType == BlockType.Diamond) {
                    FSTowerController.GetInstance().towerWorld.StopMergeDiamondAnimation();
                }
            }
            connectedNodes.Clear();
            mergeNodes.Clear();
        }
        /// <summary>
        /// Adds this group's removed blocks to the running total. OnEndMerge adds the same amount
        /// for non-Heal groups.
        /// </summary>
        public void OnMergeFinish() {
            totalMergeBlocks = (intProtected)((int)totalMergeBlocks + (int)mergeRemoveBlockCount);
        }
        /// <summary>
        /// Returns no types until IsReadyToRemove holds, so callers can poll it every frame.
        /// </summary>
        public BlockType[] OnEndMerge() {
            if (!IsReadyToRemove()) {
                return new BlockType[0];
            }
            if (mainType == BlockType.Heal) {
                return OnEndMergeHealBrick();
            }
            else {
                _onEndMerge_catList.Clear();
                totalMergeBlocks = (intProtected)((int)totalMergeBlocks + (int)mergeRemoveBlockCount);
                // A Diamond merge creates no blocks. Each member uses up one required merge, and
                // members that still cannot be removed are released back to the tower.
                if (mainType == BlockType.Diamond) {
                    for (int i = 0; i < mergeNodes.Count; i++) {
                        mergeNodes[i].block.currentNeedMergeCount--;
                        if (!mergeNodes[i].block.canMergeRemove) {
                            mergeNodes[i].isMerging = false;
                            mergeNodes[i].mergingGroup = null;
                            mergeNodes[i].block.EnableDrag();
                        }
                    }
                    return new BlockType[0];
                }
                else {
                    UpdateEnhancer(false);
                    // The level comes from the enhancer. If any member is a cat and the group's
                    // main type is not Cat, the level is forced to 2.
                    int level = 1;
                    level = enhancer.MergeLevel;
                    for (int i = 0; i < mergeNodes.Count; i++) {
                        if (mainType != BlockType.Cat && FSTowerSettings.IsBlockType(mergeNodes[i], BlockType.Cat)) {
                            level = 2;
                        }
                    }
                    // One new block is made for every three removed. At or above MergeCountLimit,
                    // that number is multiplied and a bonus is added. For example, 7 removed with
                    // limit 5, multiplier 2 and MergeCount 1 gives floor(7/3) = 2, then 4, then 5.
                    // The same formula appears in _GetChangeBlockCount, so the drop count set at
                    // start matches.
                    int count = Mathf.FloorToInt((int)mergeRemoveBlockCount / 3.0f);
                    if ((int)mergeRemoveBlockCount >= enhancer.MergeCountLimit) {
                        count *= enhancer.MergeMultiplier;
                        count += enhancer.MergeCount;
                    }
                    BlockType newBlock = BlockType.None;
                    // Basic and good groups produce type 4 plus (level - 1), capped at 7. Bad
                    // groups produce Cat and Cat groups produce Gold. Other types step up by
                    // level, also capped at 7, and anything unmatched stays None.
                    if (FSTowerSettings.IsBasicBlock(mainType) || FSTowerSettings.IsGoodBlock(mainType)) {
                        newBlock = (BlockType)Mathf.Min(4 + (level - 1), 7);
                    }
                    else if (FSTowerSettings.IsBadBlock(mainType)) {
                        AudioManager.GetInstance().PlaySfx(SFXBattle.SpawnCatBlock);
                        newBlock = BlockType.Cat;
                    }
                    else if (mainType == BlockType.Cat) {
                        newBlock = BlockType.Gold;
                    }
                    else if (mainType != BlockType.Diamond) {
                        newBlock = (BlockType)Mathf.Min((int)mainType + level, 7);
                    }
                    BlockType[] serverOrderBlock = new BlockType[count];
                    for (int i = 0; i < count; i++) {
                        serverOrderBlock[i] = newBlock;
                    }
                    // Bad blocks fully merge inside a bad group; in any other group, each one is
                    // counted in deleteCatCount. Cats fully merge inside a Cat group; elsewhere
                    // they are set aside for the step below. Every other member uses up one
                    // required merge.
                    int deleteCatCount = 0;
                    for (int i = 0; i < mergeNodes.Count; i++) {
                        if (mergeNodes[i] == null) { continue; }
                        if (mergeNodes[i].block == null) {
                            continue;
                        }
                        
                        if (FSTowerSettings.IsBadBlock(mergeNodes[i].block)) {
                            if (FSTowerSettings.IsBadBlock(mainType)) {
                                mergeNodes[i].block.currentNeedMergeCount = 0;
                            }
                            else { deleteCatCount += 1; }
                        }
                        if (FSTowerSettings.IsBlockType(mergeNodes[i], BlockType.Cat)) {
                            if (mainType == BlockType.Cat) {
                                mergeNodes[i].block.currentNeedMergeCount = 0;
                            }
                            else {
                                _onEndMerge_catList.Add(mergeNodes[i]);
                            }
                        }
                        else {
                            mergeNodes[i].block.currentNeedMergeCount--;
                        }
                        // Members that still cannot be removed leave the group and become
                        // draggable again, so they can take part in later merges.
                        if (!mergeNodes[i].block.canMergeRemove) {
                            mergeNodes[i].isMerging = false;
                            mergeNodes[i].mergingGroup = null;
                            mergeNodes[i].block.EnableDrag();
                        }
                    }
                    
                    // Of the cats set aside, only the one with the lowest node index uses up a
                    // required merge.
                    if (_onEndMerge_catList.Count > 0) {
                        BlockNode minNode = _onEndMerge_catList[0];
                        for (int i = 0; i < _onEndMerge_catList.Count; i++) {
                            if (minNode.index > _onEndMerge_catList[i].index) {
                                minNode = _onEndMerge_catList[i];
                            }
                        }
                        minNode.block.currentNeedMergeCount--;
                        if (!minNode.block.canMergeRemove) {
                            minNode.isMerging = false;
                            minNode.mergingGroup = null;
                            minNode.block.EnableDrag();
                        }
                    }
                    // Every three bad blocks in a group of another type replace one produced block
                    // with a Cat, starting from the front. For example, 6 bad blocks turn the
                    // first 2 entries into Cat.
                    if (deleteCatCount > 0) {
                        int mergeCount = deleteCatCount / 3;
                        for (int i = 0; i < mergeCount; i++) {
                            serverOrderBlock[i] = BlockType.Cat;
                            AudioManager.GetInstance().PlaySfx(SFXBattle.SpawnCatBlock);
                        }
                    }
                    // Removed blocks that are not replaced by a new block must drop from above.
                    // For example, 7 removed and 5 produced gives 2 to drop.
                    addedBlockNeedToDrop = (int)mergeRemoveBlockCount - serverOrderBlock.Length;
                    // The brick types are recorded in the battle statistics only while a battle is
                    // running.
                    if (BattleController.GetInstance().state != BattleState.None) {
                        for (int i = 0, j = serverOrderBlock.Length; i < j; i++) {
                            if (serverOrderBlock[i] == BlockType.Bronze) {
                                BattleStatController.RecordCopperBrick(1);
                            }
                            else if (serverOrderBlock[i] == BlockType.Silver) {
                                BattleStatController.RecordSilverBrick(1);
                            }
                            else if (serverOrderBlock[i] == BlockType.Gold) {
                                BattleStatController.RecordGoldBrick(1);
                            }
                            else if (serverOrderBlock[i] == BlockType.Diamond) {
                                BattleStatController.RecordDiamondBrick(1);
                            }
                        }
                    }

                    return serverOrderBlock;
                }
            }
        }
        /// <summary>
        /// Plans Heal upgrades. Members are split into the shared buckets, with level-3 heal nodes
        /// acting as separators that are never placed in a bucket. For example, levels [1, 1, 3, 2,
        /// 2] give bucket 0 = [1, 1] and bucket 1 = [2, 2].
        /// </summary>
        private void OnStartMergeHealBrick() {
            int i = 0, j = 0;
            int indexOfList = 0;
            List<BlockNode> list = null;
            HealBrickUpgradeData upgradeData = null;
            BlockNode node = null;
            for (i = 0; i < _OnEndMergeHealBrickHealList.Count; i++) {
                _OnEndMergeHealBrickHealList[i].Clear();
            }
            _OnEndMergeHealBrick_UpgradeList = new List<HealBrickUpgradeData>();
            _onEndMerge_catList = new List<BlockNode>();
            indexOfList = 0;
            for (i = 0; i < mergeNodes.Count; i++) {
                if (mergeNodes[i].block.property.healLevel == 3) {
                    if (i != 0) {
                        indexOfList++;
                    }
                }
                else {
                    _OnEndMergeHealBrickHealList[indexOfList].Add(mergeNodes[i]);
                }
            }
            // Buckets with fewer than two nodes have nothing to merge. In the others, after
            // sorting by heal rank, the first node becomes the upgrade target and later nodes are
            // consumed into it.
            for (i = 0; i < _OnEndMergeHealBrickHealList.Count; i++) {
                list = _OnEndMergeHealBrickHealList[i];
                upgradeData = null;
                if (list.Count <= 1) {
                    continue;
                }
                FSTowerSettings.SortByHealRank(list, true);
                for (j = 0; j < list.Count; j++) {
                    node = list[j];
                    if (upgradeData == null) {
                        upgradeData = new HealBrickUpgradeData();
                        upgradeData.node = node;
                        upgradeData.targetLv = upgradeData.node.property.healLevel;
                        upgradeData.targetEnergy = upgradeData.node.property.energy;
                    }
                    else if (upgradeData.targetLv == 2 && node.property.healLevel == 2) {
                        upgradeData.targetLv = 3;
                        upgradeData.targetEnergy = 0;

                        _onEndMerge_catList.Add(node);
                        _OnEndMergeHealBrick_UpgradeList.Add(upgradeData);
                        Battle2DGui.GetInstance().ShowHealChargeEffect(node, upgradeData, 1, startTime, OnRemoveHealBrick);
                        upgradeData = null;
                    }
                    else {
                        // Each consumed node adds its energy plus one. Reaching 2 energy raises
                        // the level by one and resets energy to 0. For example, a level-1 target
                        // with energy 0 that absorbs two nodes with energy 0 ends at level 2 with
                        // energy 0. A plan closes once its target reaches level 3.
                        upgradeData.targetEnergy += node.block.property.energy + 1;

                        _onEndMerge_catList.Add(node);
                        Battle2DGui.GetInstance().ShowHealChargeEffect(node, upgradeData, 1, startTime, OnRemoveHealBrick);

                        if (upgradeData.targetEnergy >= 2) {
                            upgradeData.targetLv++;
                            upgradeData.targetEnergy = 0;
                        }
                        // A target that absorbs nothing is never added to the upgrade list, so it
                        // is not locked or changed.
                        if (!_OnEndMergeHealBrick_UpgradeList.Contains(upgradeData)) {
                            _OnEndMergeHealBrick_UpgradeList.Add(upgradeData);
                        }
                        if (upgradeData.targetLv == 3) {
                            upgradeData = null;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Every consumed heal node is removed and added to the drops. Heal merges create no new
        /// block types.
        /// </summary>
        private BlockType[] OnEndMergeHealBrick() {
            addedBlockNeedToDrop = _onEndMerge_catList.Count;
            UpgradeAndRemoveHealBrick(ref _OnEndMergeHealBrick_UpgradeList, ref _onEndMerge_catList);
            return new BlockType[0];
        }
        /// <summary>
        /// Only members present in removeList are ended, reset and removed through OnMergeRemove.
        /// The upgrade targets stay in the tower.
        /// </summary>
        private void UpgradeAndRemoveHealBrick(ref List<HealBrickUpgradeData> upgradeList, ref List<BlockNode> removeList) {
            for (int i = 0; i < mergeNodes.Count; i++) {
                if (removeList.Contains(mergeNodes[i])) {
                    mergeNodes[i].isMerging = false;
                    mergeNodes[i].mergingGroup = null;
                    mergeNodes[i].block.baseBlock.OnMergeEnd(true);
                    mergeNodes[i].block.baseBlock.OnReset();
                    mergeNodes[i].block.OnMergeRemove(true);
                }
            }
        }
        /// <summary>
        /// Callback from the heal charge effect. The isProcessed flag applies each plan's final
        /// level and energy only once, however many consumed nodes call back. The upgrade effect
        /// plays only when the level actually changes.
        /// </summary>
        void OnRemoveHealBrick(BlockNode removeNode, HealBrickUpgradeData upgradeNode, float startTime) {
            if (upgradeNode.isProcessed) { return; }
            if (upgradeNode.node.block.healLevel != upgradeNode.targetLv) {
                tower.visual.CreateHealUpgradeEffectUI(upgradeNode.node.block);
            }
            upgradeNode.node.block.healLevel = upgradeNode.targetLv;
            upgradeNode.node.block.healEnergy = upgradeNode.targetEnergy;
            upgradeNode.isProcessed = true;

            upgradeNode.node.block.StartCoroutine(OnRemoveHealBrickCo(upgradeNode.node, startTime, 1));
        }
        /// <summary>
        /// Runs on the target's block. It yields each frame until the level time passes the group's
        /// startTime plus duration, then releases the target and asks the merge handler to check
        /// for merges again.
        /// </summary>
        IEnumerator OnRemoveHealBrickCo(BlockNode brick, float starTime, float duration) {
            while (Time.timeSinceLevelLoad <= startTime + duration) {
                yield return 1;
            }
            brick.isMerging = false;
            brick.mergingGroup = null;
            brick.block.EnableDrag();
            brick.block.ForceStopMoveToCenter();
            brick.block.baseBlock.OnMergeEnd(false);
            brick.block.baseBlock.OnReset();
            FSTowerController.GetInstance().blockMergeHandler.ResetCheckMerge();
        }
        /// <summary>
        /// Sets this group's drop share. Heal groups add nothing here, and Diamond groups drop
        /// every removed block plus insertCount. Other groups drop what remains after the new
        /// blocks are subtracted.
        /// </summary>
        void insertBlockToHandler(int insertCount = 0, int mergeCountRatio = -1) {
            if (mainType == BlockType.Heal) {
                return;
            }
            else if (mainType == BlockType.Diamond) {
                addedBlockNeedToDrop = (int)mergeRemoveBlockCount + insertCount;
            }
            else {
                addedBlockNeedToDrop = _GetDropBlockCount(this, (int)mergeRemoveBlockCount + insertCount, mergeCountRatio);
            }
        }
        /// <summary>
        /// Computes the number of blocks the merge turns into new ones: mergeCount / 3 with integer
        /// division, times the multiplier and truncated, plus MergeCount at or above the limit. For
        /// example, 4 blocks with multiplier 1 and limit 5 gives 1.
        /// </summary>
        static int _GetChangeBlockCount(MergeGroup group, int mergeCount, int adjustRatio = -1) {
            float ratioAdjustment = 1;
            int mergeNumber = 0;
            ratioAdjustment *= group.enhancer.MergeMultiplier;
            mergeNumber = (int)((mergeCount / 3) * ratioAdjustment);
            if (mergeCount >= group.enhancer.MergeCountLimit) {
                return mergeNumber + group.enhancer.MergeCount;
            }
            else {
                return mergeNumber;
            }
        }
        static int _GetDropBlockCount(int mergeCount, int changeCount) {
            return mergeCount - changeCount;
        }
        static int _GetDropBlockCount(MergeGroup group, int mergeCount, int adjustRatio = -1) {
            return mergeCount - _GetChangeBlockCount(group, mergeCount, adjustRatio);
        }
        /// <summary>
        /// Reads tower.towerCamera, so the tower must already be set by StartMerge.
        /// </summary>
        public MergeFinishEventArgs GenMergeFinishEventArgs() {
            MergeFinishEventArgs args = new MergeFinishEventArgs();
            args.mainBlockType = mainType;
            args.mainBlockCount = (int)mainTypeCount;
            args.eliminateSkillUnderEffect = enhancer.eliminateSkillUnderEffect;
            args.buffUnderEffect = enhancer.buffUnderEffect;
            args.removedPosition = GetViewPortCenterPoint(tower.towerCamera);
            args.mergedBlockTypeList = new BlockType[mergeNodes.Count];
            for (int i = 0; i < mergeNodes.Count; i++) {
                args.mergedBlockTypeList[i] = mergeNodes[i].block.property.type;
            }
            return args;
        }
        /// <summary>
        /// Averages the members' world positions and converts the result to viewport coordinates.
        /// With no members or no camera, it returns the zero vector.
        /// </summary>
        public Vector3 GetViewPortCenterPoint(Camera towerCamera) {
            if (mergeNodes.Count <= 0 || towerCamera == null) {
                return new Vector3();
            }
            Vector3 downVector = new Vector3();
            for (int i = 0, j = mergeNodes.Count; i < j; i++) {
                downVector += mergeNodes[i].block.transform.position;
            }
            downVector /= mergeNodes.Count;
            downVector = towerCamera.WorldToViewportPoint(downVector);
            return downVector;
        }
        /// <summary>
        /// Same average as above, converted to screen pixels instead.
        /// </summary>
        public Vector3 GetScreenCenterPoint(Camera towerCamera) {
            if (mergeNodes.Count <= 0 || towerCamera == null) {
                return new Vector3();
            }
            Vector3 downVector = new Vector3();
            for (int i = 0, j = mergeNodes.Count; i < j; i++) {
                downVector += mergeNodes[i].block.transform.position;
            }
            downVector /= mergeNodes.Count;
            downVector = towerCamera.WorldToScreenPoint(downVector);
            return downVector;
        }
        /// <summary>
        /// If an event is already registered, an error is logged but a new event is still added,
        /// and the stored id is replaced.
        /// </summary>
        public void AddMergeBlockEvent() {
            if (mergeBlockEventId != -1) {
                Debug.LogError("Error on Add MergeBlockEvent: MergeGroup");
            }
            mergeBlockEventId = FSTowerController.GetInstance().AddTowerEvent(TowerEventType.MergeBlock, this);
        }
        /// <summary>
        /// Safe to call again: once the id is back at -1, later calls do nothing.
        /// </summary>
        public void RemoveMergeBlockEvent() {
            if (mergeBlockEventId == -1) {
                return;
            }
            FSTowerController.GetInstance().RemoveTowerEvent(mergeBlockEventId);
            mergeBlockEventId = -1;
        }
        public override int GetHashCode() {
            return base.GetHashCode();
        }
        /// <summary>
        /// Two groups are equal when they share a main type and their sorted node lists hold the
        /// same indexes in the same order. This relies on both lists being kept in index order.
        /// </summary>
        public override bool Equals(object obj) {
            if (obj == null) {
                return false;
            }
            if (this == obj) {
                return true;
            }
            if (!(obj is MergeGroup)) {
                return false;
            }
            MergeGroup target = obj as MergeGroup;
            if (mainType != target.mainType) {
                return false;
            }
            if (connectedNodes.Count != target.connectedNodes.Count) {
                return false;
            }
            if (mergeNodes.Count != target.mergeNodes.Count) {
                return false;
            }
            int j = connectedNodes.Count;
            for (int i = 0; i < j; i++) {
                if (connectedNodes[i].index != target.connectedNodes[i].index) {
                    return false;
                }
            }
            j = mergeNodes.Count;
            for (int i = 0; i < j; i++) {
                if (mergeNodes[i].index != target.mergeNodes[i].index) {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Inserts the node before the first entry with a larger index, keeping connectedNodes in
        /// ascending index order. A node with an equal index goes after the existing ones.
        /// </summary>
        void AddNodeToConnectedNodeList(BlockNode node) {
            bool isInsert = false;
            for (int i = 0, j = connectedNodes.Count; i < j; i++) {
                if (node.index < connectedNodes[i].index) {
                    connectedNodes.Insert(i, node);
                    isInsert = true;
                    break;
                }
            }
            if (!isInsert) {
                connectedNodes.Add(node);
            }
        }
        /// <summary>
        /// Keeps mergeNodes in ascending index order in the same way. Equals and the stagger of the
        /// animation timing both depend on this order.
        /// </summary>
        void AddNodeToMergeNodeList(BlockNode node) {
            bool isInsert = false;
            for (int i = 0, j = mergeNodes.Count; i < j; i++) {
                if (node.index < mergeNodes[i].index) {
                    mergeNodes.Insert(i, node);
                    isInsert = true;
                    break;
                }
            }
            if (!isInsert) {
                mergeNodes.Add(node);
            }
        }
    }
}

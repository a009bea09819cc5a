/*
 * Runs each frame for the tower. It drops empty block groups and finds the groups whose blocks
 * stack up from the ground. It keeps a tower-stable event up to date and turns stable groups into
 * merge groups through MergeRule. Control runs Update → CleanEmptyGroup → HandleGroups
 * (CheckStableFromGround, HandleStableGroupEvent, DetechMerge) → HandleMergeGroupList, and every
 * step after CleanEmptyGroup is skipped while the tower has a Collapsed event. The constructor
 * stores the instance in the static MergeRule.mergeHandler and Destroy clears it, so that field
 * holds only the most recently built handler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FSTower
{
    public class FSBlockMergeHandler
    {
        private FSTowerController _tower;
        
        private MergeRule _rule;

        /// <summary>
        /// Merge groups in progress: DetechMerge appends to this list, and HandleMergeGroupList or
        /// ClearAllMergingGroups take entries out.
        /// </summary>
        public List<MergeGroup> readyMergeGroupList;
        /// <summary>
        /// Staging list, so groups leave readyMergeGroupList only after the scan over it ends; it
        /// is emptied at the end of each HandleMergeGroupList.
        /// </summary>
        private List<MergeGroup> mergeGroupRemoveList;
        /// <summary>
        /// While false, DetechMerge returns at once and marks no group as checked, so stable groups
        /// are still examined once checking is turned on.
        /// </summary>
        public bool isCheckMerge;

        public FSTowerBlockGroupHandler groupHandle;

        public bool isPrintDebug;

        internal FSBlockMergeHandler(FSTowerController tower)
        {
            this._tower = tower;
            this.groupHandle = new FSTowerBlockGroupHandler();
            this.readyMergeGroupList = new List<MergeGroup>();
            this.mergeGroupRemoveList = new List<MergeGroup>();

            MergeRule.mergeHandler = this;
        }

        internal void Destroy()
        {
            MergeRule.mergeHandler = null;

            // Ready groups are first moved into the remove list, so one loop calls Destroy(false)
            // on both in-progress and already-staged groups.
            if (readyMergeGroupList != null)
            {
                for (int i = 0; i < readyMergeGroupList.Count; i++)
                {
                    if (this.mergeGroupRemoveList != null)
                        this.mergeGroupRemoveList.Add(readyMergeGroupList[i]);
                }

                readyMergeGroupList.Clear();
                readyMergeGroupList = null;
            }

            if (mergeGroupRemoveList != null)
            {
                for (int i = 0; i < mergeGroupRemoveList.Count; i++)
                {
                    mergeGroupRemoveList[i].Destroy(false);
                    mergeGroupRemoveList[i] = null;
                }

                mergeGroupRemoveList.Clear();
                mergeGroupRemoveList = null;
            }

            if (groupHandle != null)
            {
                groupHandle.Destroy();
                groupHandle = null;
            }
            _tower = null;
        }

        public void StartCheckMerge()
        {
            isCheckMerge = true;
        }

        public void StopCheckMerge()
        {
            isCheckMerge = false;
        }

        /// <summary>
        /// Half extents of a block's box, used by GetBlockYOffsetWithAngle.
        /// </summary>
        private float _halfWidth = 0.55f;
        private float _halfHeight = 0.19268294f;

        public void Update()
        {
            CleanEmptyGroup();
            if (!_tower.ContainsTowerEvent(TowerEventType.Collapsed))
            {
                HandleGroups();
                HandleMergeGroupList();

                if (haveDiamondMergeGroup)
                {
                    this.ClearAllMergingGroups(includeMerging: true, exceptGroup: this.diamondMergeGroup);
                    diamondMergeGroup = null;
                }
            }
        }

        private void CleanEmptyGroup()
        {
            BlockGroup group;
            for (int i = 0, len = groupHandle.towerBlockGroups.Count; i < len; i++)
            {
                group = groupHandle.towerBlockGroups[i];
                if (group.connected.Count == 0)
                {
                    groupHandle.towerBlockGroups.Remove(group);
                    groupHandle.ReturnBlockGroup(group, true);

                    // Removing shifts later groups down one slot, so the bound shrinks and i steps
                    // back to revisit the same index.
                    len--;
                    i--;
                }
            }
        }

        public void HandleGroups()
        {
            int totalStableBlock;
            CheckStableFromGround(ref handleGroups_StableGroups, out totalStableBlock);
            HandleStableGroupEvent(totalStableBlock);
            DetechMerge(handleGroups_StableGroups);
        }

        private int stableEventId = -1;
        /// <summary>
        /// Stable means every node was counted by CheckStableFromGround, and an empty tower (0 of
        /// 0) counts too. The first stable call adds a TowerStable event with count 1, each later
        /// consecutive stable call adds one to its count, and any unstable call removes the event
        /// and resets the id.
        /// </summary>
        internal void HandleStableGroupEvent(int totalStableBlock)
        {
            if (totalStableBlock == groupHandle.towerBlockNodes.Count)
            {
                if (stableEventId == -1)
                {
                    stableEventId = this._tower.AddTowerEvent(TowerEventType.TowerStable, 1);
                    if (BaseSingleton<FSTowerController>.GetInstance().state == TowerState.WaitDrag
                        || BaseSingleton<FSTowerController>.GetInstance().state == TowerState.InitDrag)
                    {
                        // The frame rate changes only on the first stable call and only in the
                        // WaitDrag or InitDrag state, and the 4 flag of YPData.curMachineSettings
                        // raises it from 30 to 60.
                        Application.targetFrameRate = 30;
                        if ((YPData.curMachineSettings & 4u) != 0u)
                        {
                            Application.targetFrameRate = 60;
                        }
                    }
                }
                else
                {
                    TowerEvent stableEvent = this._tower.GetTowerEvent(stableEventId);
                    stableEvent.count += 1;
                    this._tower.UpdateTowerEvent(stableEvent);
                }

            }
            else if (stableEventId != -1)
            {
                this._tower.RemoveTowerEvent(stableEventId);
                stableEventId = -1;
            }
        }

        private List<MergeGroup> detechMerge_mergeGroup = new List<MergeGroup>();
        /// <summary>
        /// Each unchecked stable group is marked checked and passed to MergeRule along with the
        /// current ready list. MergeRule fills the reused detechMerge_mergeGroup, and its entries
        /// are appended to the ready list. A group is looked at again only after ResetCheckMerge,
        /// or after CheckStableFromGround moves ground nodes into it.
        /// </summary>
        private void DetechMerge(List<BlockGroup> stableGroups)
        {
            var mergeGroups = detechMerge_mergeGroup;
            if (!isCheckMerge)
                return;
            int groupLen = stableGroups.Count;
            for (int i = 0; i < groupLen; i++)
            {
                // Runs before the checked test, so blocks in groups that were already checked are
                // still flagged.
                stableGroups.ForEach((groups, nn) => groups.connected.ForEach((node, nnn) => node.block.didStable = true));

                if (stableGroups[i].isCheckedMerge)
                    continue;

                stableGroups[i].isCheckedMerge = true;
                MergeRule.GetInstance().ApplyRuleToGroup(stableGroups[i], readyMergeGroupList, ref mergeGroups);

                for (int j = 0; j < mergeGroups.Count; j++)
                {
                    readyMergeGroupList.Add(mergeGroups[j]);
                }
                    
            }
        }

        /// <summary>
        /// The next DetechMerge then reruns the merge rule on every stable group.
        /// </summary>
        public void ResetCheckMerge()
        {
            for (int i = 0; i < groupHandle.towerBlockGroups.Count; i++)
            {
                groupHandle.towerBlockGroups[i].isCheckedMerge = false;
            }
        }

        /// <summary>
        /// After progress is advanced, a group is dropped without finishing when its connected or
        /// merge nodes fall below MergeRule.MergeNumberOf for its main type: with a required count
        /// of 3, a group down to 2 nodes is dropped. A group that reports IsReadyToRemove goes to
        /// the tower's HandleMergeFinish and is then dropped.
        /// </summary>
        private void HandleMergeGroupList()
        {
            MergeGroup.UpdateMergeProgress(readyMergeGroupList);

            int readyMergeGroupCount = readyMergeGroupList.Count;
            for (int i = 0; i < readyMergeGroupCount; i++)
            {
                if (readyMergeGroupList[i].connectedNodes.Count < MergeRule.MergeNumberOf(readyMergeGroupList[i].mainType)
                    || readyMergeGroupList[i].mergeNodes.Count < MergeRule.MergeNumberOf(readyMergeGroupList[i].mainType))
                {
                    mergeGroupRemoveList.Add(readyMergeGroupList[i]);
                }
                else if (readyMergeGroupList[i].IsReadyToRemove())
                {
                    mergeGroupRemoveList.Add(readyMergeGroupList[i]);
                    this._tower.HandleMergeFinish(readyMergeGroupList[i]);
                }
            }
              
            readyMergeGroupCount = mergeGroupRemoveList.Count;
            for (int i = 0; i < readyMergeGroupCount; i++)
            {
                mergeGroupRemoveList[i].RemoveMergeBlockEvent();
                readyMergeGroupList.Remove(mergeGroupRemoveList[i]);
            }
            mergeGroupRemoveList.Clear();
        }

        private List<BlockGroup> CheckStableFromGround_result = new List<BlockGroup>();
        private List<BlockNode> CheckStableFromGround_onGroundNodes = new List<BlockNode>();
        private List<BlockGroup> handleGroups_StableGroups = new List<BlockGroup>();
        /// <summary>
        /// Walks each group's nodes in list order and checks every node against the top of the node
        /// before it. supportHeight starts at half a block, and after each node it becomes that
        /// node's y plus one block length plus its tilt offset. supportHeight and isOnGround carry
        /// over between groups, so after the first failing node no later node is collected as
        /// on-ground. Groups with no failing node are returned, and totalStableBlock counts
        /// on-ground nodes moving slower than 0.5.
        /// </summary>
        private void CheckStableFromGround(ref List<BlockGroup> result, out int totalStableBlock)
        {
            result.Clear();
            this.CheckStableFromGround_result.Clear();
            this.CheckStableFromGround_onGroundNodes.Clear();

            float blockLength = 0.38536587f;
            totalStableBlock = 0;
            float groundedOffset = blockLength * 0.1f;
            bool hasUnsupported = false;
            bool isOnGround = true;

            int groupCount = groupHandle.towerBlockGroups.Count;
            if (groupCount > 0)
            {
                float supportHeight = 0.5f * blockLength;
                for (int i = 0; i < groupCount; i++)
                {
                    hasUnsupported = false;
                    var group = groupHandle.towerBlockGroups[i];

                    for (int j = 0, len = group.connected.Count; j < len; j++)
                    {
                        var node = group.connected[j];
                        float height = node.block.Position2D.y;
                        float angleOffset = GetBlockYOffsetWithAngle(node.block.body.body.Rotation);
                        float gap = height - angleOffset - supportHeight;

                        // A node passes when its y is above zero and its tilt-corrected y is less
                        // than a tenth of a block above supportHeight. For example, a flat first
                        // block at y 0.19 is checked against 0.1927 + 0.0385 = 0.2312 and passes,
                        // and the next node is then checked against 0.19 + 0.3854 = 0.5754.
                        if (!(height > 0f)
                            || !(height - angleOffset < supportHeight + groundedOffset)
                            || (!(gap <= blockLength * 0.2f) && !(blockLength * 0.2f > blockLength * -0.5f)))
                        {
                            hasUnsupported = true;
                            isOnGround = false;
                        }
                        else if (isOnGround)
                        {
                            CheckStableFromGround_onGroundNodes.Add(node);
                            if (node.block.body.LinearVelocity.magnitude < 0.5f)
                            {
                                totalStableBlock++;
                            }
                        }

                        supportHeight = height + blockLength + angleOffset;
                    }

                    if (!hasUnsupported)
                    {
                        CheckStableFromGround_result.Add(group);
                    }
                }
            }

            // merge groups chained by on ground nodes
            if (CheckStableFromGround_onGroundNodes.Count > 1)
            {
                // Each on-ground node whose group differs from the first on-ground node's group is
                // pulled out and added to that group, whose isCheckedMerge is cleared so merge
                // detection runs on it again.
                if (CheckStableFromGround_result.Count > 1)
                {
                    int onGroundCount = CheckStableFromGround_onGroundNodes.Count;
                    var groundOnMergeGroup = groupHandle.GetConnectedGroup(CheckStableFromGround_onGroundNodes[0]);

                    for (int i = 1; i < onGroundCount; i++)
                    {
                        var targetGroup = CheckStableFromGround_onGroundNodes[i];
                        if (groundOnMergeGroup != groupHandle.GetConnectedGroup(targetGroup))
                        {
                            groupHandle.GroupRemoveBlock(targetGroup.group, targetGroup);
                            // The node is added only if GroupRemoveBlock left its group null;
                            // otherwise it stays where it is and an error is logged.
                            if (targetGroup.group == null)
                            {
                                groundOnMergeGroup.connected.Add(targetGroup);
                                targetGroup.group = groundOnMergeGroup;
                                groundOnMergeGroup.isCheckedMerge = false;
                            }
                            else
                            {
                                Debug.LogError("CheckStableFromGround, merge on ground nodes, Error");
                            }
                        }
                    }
                }
            }

            // Moving nodes can empty a passing group, so empty groups are removed here.
            groupCount = CheckStableFromGround_result.Count;
            for (int j = 0; j < groupCount; j++)
            {
                var group = CheckStableFromGround_result[j];
                if (group.connected.Count == 0)
                {
                    CheckStableFromGround_result.Remove(group);
                    groupCount--;
                    j--;
                }
            }

            for (int j = 0; j < CheckStableFromGround_result.Count; j++)
            {
                result.Add(CheckStableFromGround_result[j]);
            }
        }

        public void UpdateAllCurrentMergeEnchaners()
        {
            this.readyMergeGroupList.ForEach((m, i) => m.UpdateEnhancer(true));
        }

        /// <summary>
        /// When set, the next non-collapsed Update force-stops and removes every other ready group,
        /// keeps this one in the list, and then clears the field.
        /// </summary>
        public MergeGroup diamondMergeGroup;
        private bool haveDiamondMergeGroup
        {
            get { return !(this.diamondMergeGroup == null); }
        }
        /// <summary>
        /// Removes every ready group except exceptGroup, calling ForceStopMerge first when
        /// includeMerging is set; with no exceptGroup the list ends up empty.
        /// </summary>
        public void ClearAllMergingGroups(bool includeMerging = false, MergeGroup exceptGroup = null)
        {
            for (int i = 0; i < readyMergeGroupList.Count; i++)
            {
                if (exceptGroup == null || exceptGroup != readyMergeGroupList[i])
                {
                    if (includeMerging)
                        readyMergeGroupList[i].ForceStopMerge();
                    readyMergeGroupList.RemoveAt(i);
                    i--;
                }
            }

            if (exceptGroup == null)
                readyMergeGroupList.Clear();
        }

        /// <summary>
        /// Brings the angle into roughly 0 to 2π and folds it into the first quadrant. It returns
        /// how much higher a tilted block's centre sits than a flat one's, cos·halfHeight +
        /// sin·halfWidth − halfHeight, scaled by 1.05. For example, 0 gives 0, and π/2 gives (0.55
        /// − 0.1927) × 1.05 ≈ 0.375.
        /// </summary>
        private float GetBlockYOffsetWithAngle(float rad)
        {
            for (; rad > 6.283078f; rad -= 6.283078f) ;
            for (; rad < 0; rad += 6.283078f) ;

            if (rad > 1.5707695f && rad <= 3.141539f)
                rad = 3.141539f - rad;
            else if (rad > Mathf.PI && rad <= 4.712309f)
                rad = rad - Mathf.PI;
            else if (rad > 4.712309f)
                rad = 6.283078f - rad;

            float y = Mathf.Cos(rad) * (_halfHeight) + Mathf.Sin(rad) * (_halfWidth) - (_halfHeight);
            return y * 1.05f;
        }
    }
}

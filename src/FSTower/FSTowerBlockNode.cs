/*
 * Data holders for merge checking on the tower's block grid. A BlockNode wraps one cell with its
 * block, element type, connected group and merge state, and a BlockGroup collects connected nodes.
 * MergeTestGroup records one candidate merge as a list of nodes before, a run of check lists, and
 * a list of nodes after. The check lists come from one static pool shared by all instances, and
 * Reset returns them to it before the group is reused.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FSTower {
    public class BlockNode{
        public int index;
        public FSTowerBlock block;
        public BlockType type;
        public BlockGroup group;
        public bool isMerging;
        public MergeGroup mergingGroup;

        public bool isOnTouch;

        public BlockNode() {}

        /// <summary>
        /// Gives null for a node with no block attached, so callers can read it on empty cells.
        /// </summary>
        public TowerBlockProperty property {
            get {
                if (block == null) {
                    return null;
                }
                return block.property;
            }
        }
    }

    public class BlockGroup {
        public bool isCheckedMerge = false;
        public List<BlockNode> connected = new List<BlockNode>();
        public BlockGroup() {}
    }

    public class MergeTestGroup {
        public BlockType mainType;
        public List<BlockNode> preList;
        public List<List<BlockNode>> checkList;
        /// <summary>
        /// Parallel to checkList, so entry i belongs to checkList[i]. Every place that adds a check
        /// list also adds a false here.
        /// </summary>
        public List<bool> isCheckListConnectable;
        public List<BlockNode>  postList;

        public MergeTestGroup() {
            preList = new List<BlockNode>();
            checkList = new List<List<BlockNode>>();
            isCheckListConnectable = new List<bool>();
            postList = new List<BlockNode>();
        }

        private List<BlockNode> curCheckList;

        /// <summary>
        /// One pool shared by every MergeTestGroup. Lists taken in AddCheckList go back to it in
        /// Reset.
        /// </summary>
        private static MH.MObjectPool<List<BlockNode>> blockNodeListPool
            = new MH.MObjectPool<List<BlockNode>>(30, noAutoRelease: true);

        public void AddPreList(BlockNode node) {
            preList.Add(node);   
        }
        /// <summary>
        /// Starts a new list when none is open or isNewGroup is set, and otherwise appends to the
        /// open one. For example, A and B followed by C with isNewGroup gives [[A,B],[C]].
        /// </summary>
        public void AddCheckList(BlockNode node, bool isNewGroup = false) {
            if (curCheckList == null || isNewGroup) {
                curCheckList = blockNodeListPool.AcquireObject();
                checkList.Add(curCheckList);
                isCheckListConnectable.Add(false);
            }
            curCheckList.Add(node);
        }
        /// <summary>
        /// AddCheckList has already appended the open list, so the Contains check keeps it from
        /// being added twice. Clearing curCheckList makes the next AddCheckList start a fresh list.
        /// </summary>
        public void SubmitLastList() {
            if (curCheckList != null && !checkList.Contains(curCheckList)) {
                checkList.Add(curCheckList);
                isCheckListConnectable.Add(false);
            }
            curCheckList = null;
        }
        public void AddPostList(BlockNode node) {
            postList.Add(node);
        }

        /// <summary>
        /// Each check list is emptied before it is released, so pooled lists come back empty for
        /// the next AcquireObject.
        /// </summary>
        public void Reset() {
            preList.Clear();
            isCheckListConnectable.Clear();
            postList.Clear();
            for (int i = 0, total = checkList.Count; i < total; i ++) {
                checkList[i].Clear();
                blockNodeListPool.ReleaseObject(checkList[i]);
            }
            checkList.Clear();
            curCheckList = null;
        }

        public void Print() {
        }

        /// <summary>
        /// Writes one line per check list, prefixed by its connectable flag. This relies on
        /// checkList and isCheckListConnectable having the same length.
        /// </summary>
        public void PrintDebug() {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("MergeTestGroup: main: " + FSTowerSettings.ToColorString(mainType) + "\n");
            sb.Append("pre: \n");
            sb.Append(string.Join(", ", preList.SelectArray(
                (BlockNode n) => FSTowerSettings.ToColorString(n.type)
            )));
            sb.Append("\ncheck: \n");
            checkList.ForEach((List<BlockNode> list, int i) => {
                sb.Append(isCheckListConnectable[i]);
                sb.Append(" | ");
                sb.Append(string.Join(", ", list.SelectArray(
                    (BlockNode n) => FSTowerSettings.ToColorString(n.type)
                )));
                sb.Append("\n");
            });
            sb.Append("post: ");
            sb.Append(string.Join(", ", postList.SelectArray(
                delegate (BlockNode n) {
                    return FSTowerSettings.ToColorString(n.type);
                }
            )));
            Debug.Log(sb.ToString());
        }
    }
}

/*
 * Tracks a tower's blocks as pooled nodes in an ordered list and sorts them into groups of
 * connected nodes. Each add makes a one-node group. Merging, splitting and removal move nodes
 * between groups and recycle emptied objects through the two pools. After any change to the node
 * list, UpdateIndex renumbers the nodes and re-sorts every group so that each group's connected
 * list stays in tower order. Touch and status events only clear a group's isCheckedMerge flag,
 * which marks it for another merge check elsewhere.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FSTower
{
	public class FSTowerBlockGroupHandler
	{
		private MH.MObjectPool<BlockNode> blockNodePool = new MH.MObjectPool<BlockNode>(26, true);

		private MH.MObjectPool<BlockGroup> blockGroupPool = new MH.MObjectPool<BlockGroup>(26, true);

		/// <summary>
		/// Order in this list defines each node's index, which UpdateIndex rewrites after every
		/// add, swap, change or removal.
		/// </summary>
		public List<BlockNode> towerBlockNodes = new List<BlockNode>();

		/// <summary>
		/// Each group's connected list is kept sorted by node index; a group split off another is
		/// inserted right after it.
		/// </summary>
		public List<BlockGroup> towerBlockGroups = new List<BlockGroup>();

		/// <summary>
		/// Unlinks every node and group, then empties and drops both pools; the lists and pools are
		/// null afterwards, so this must be the last call on the handler.
		/// </summary>
		public void Destroy()
		{
			if (towerBlockNodes != null)
			{
				int i = 0;
				for (int count = towerBlockNodes.Count; i < count; i++)
				{
					towerBlockNodes[i].block = null;
					towerBlockNodes[i].group = null;
					towerBlockNodes[i].mergingGroup = null;
				}
				towerBlockNodes.Clear();
				towerBlockNodes = null;
			}
			if (towerBlockGroups != null)
			{
				int j = 0;
				for (int count2 = towerBlockGroups.Count; j < count2; j++)
				{
					towerBlockGroups[j].connected.Clear();
				}
				towerBlockGroups.Clear();
				towerBlockGroups = null;
			}
			if (blockNodePool != null)
			{
				blockNodePool.ReleaseAllObjects();
				blockNodePool.CleanUp();
				blockNodePool = null;
			}
			if (blockGroupPool != null)
			{
				blockGroupPool.ReleaseAllObjects();
				blockGroupPool.CleanUp();
				blockGroupPool = null;
			}
		}

		/// <summary>
		/// A new block always starts alone in its own group at the end of both lists; UpdateIndex
		/// then gives it its index, which is -1 until then.
		/// </summary>
		public void OnAddBlock(FSTowerBlock block)
		{
			BlockNode newBlockNode = GetNewBlockNode(block);
			BlockGroup newBlockGroup = GetNewBlockGroup();
			towerBlockNodes.Add(newBlockNode);
			newBlockGroup.connected.Add(newBlockNode);
			newBlockNode.group = newBlockGroup;
			towerBlockGroups.Add(newBlockGroup);
			UpdateIndex();
		}

		/// <summary>
		/// Keeps the node's position and group but points it at the replacement block, refreshes
		/// its type and drops any merge state, so its group is checked again.
		/// </summary>
		public void OnChangeBlock(FSTowerBlock blockOld, FSTowerBlock block)
		{
			BlockNode blockNodeFromTowerBlock = GetBlockNodeFromTowerBlock(blockOld);
			blockNodeFromTowerBlock.block = block;
			blockNodeFromTowerBlock.type = block.property.type;
			BlockGroup connectedGroup = GetConnectedGroup(blockNodeFromTowerBlock);
			if (connectedGroup != null)
			{
				connectedGroup.isCheckedMerge = false;
			}
			blockNodeFromTowerBlock.isMerging = false;
			blockNodeFromTowerBlock.mergingGroup = null;
			UpdateIndex();
		}

		/// <summary>
		/// Only the list slots are exchanged, and both indexes are read before either write. For
		/// example, with A at 2 and B at 5, slot 2 gets B and slot 5 gets A, then UpdateIndex
		/// renumbers them and re-sorts their groups; group membership does not change.
		/// </summary>
		public void OnSwapBlock(FSTowerBlock blockA, FSTowerBlock blockB)
		{
			BlockNode blockNodeFromTowerBlock = GetBlockNodeFromTowerBlock(blockA);
			if (blockNodeFromTowerBlock != null)
			{
				BlockNode blockNodeFromTowerBlock2 = GetBlockNodeFromTowerBlock(blockB);
				if (blockNodeFromTowerBlock2 != null)
				{
					towerBlockNodes[blockNodeFromTowerBlock.index] = blockNodeFromTowerBlock2;
					towerBlockNodes[blockNodeFromTowerBlock2.index] = blockNodeFromTowerBlock;
					UpdateIndex();
				}
			}
		}

		/// <summary>
		/// The group is detached first, possibly splitting it, and only then is the node taken from
		/// the list and recycled, so the split still sees the node's old neighbours.
		/// </summary>
		public void OnRemoveBlock(FSTowerBlock block)
		{
			BlockNode blockNodeFromTowerBlock = GetBlockNodeFromTowerBlock(block);
			if (blockNodeFromTowerBlock != null)
			{
				BlockGroup connectedGroup = GetConnectedGroup(blockNodeFromTowerBlock);
				if (connectedGroup != null)
				{
					GroupRemoveBlock(connectedGroup, blockNodeFromTowerBlock);
					towerBlockNodes.Remove(blockNodeFromTowerBlock);
					ReturnBlockNode(blockNodeFromTowerBlock);
					UpdateIndex();
				}
			}
		}

		public void OnBlockCollision(FSTowerBlock blockA, FSTowerBlock blockB)
		{
		}

		public void OnBlockSeparation(FSTowerBlock blockA, FSTowerBlock blockB)
		{
		}

		public void OnBlockTouchDown(FSTowerBlock block)
		{
			BlockNode blockNodeFromTowerBlock = GetBlockNodeFromTowerBlock(block);
			blockNodeFromTowerBlock.isOnTouch = true;
		}

		/// <summary>
		/// Releasing a touched block marks its group as needing a new merge check.
		/// </summary>
		public void OnBlockTouchUp(FSTowerBlock block)
		{
			BlockNode blockNodeFromTowerBlock = GetBlockNodeFromTowerBlock(block);
			if (blockNodeFromTowerBlock != null)
			{
				blockNodeFromTowerBlock.isOnTouch = false;
				BlockGroup connectedGroup = GetConnectedGroup(blockNodeFromTowerBlock);
				connectedGroup.isCheckedMerge = false;
			}
		}

		public void OnBrickStatusChange(FSTowerBlock brick)
		{
			BlockNode blockNodeFromTowerBlock = GetBlockNodeFromTowerBlock(brick);
			if (blockNodeFromTowerBlock != null)
			{
				BlockGroup connectedGroup = GetConnectedGroup(blockNodeFromTowerBlock);
				connectedGroup.isCheckedMerge = false;
			}
		}

		/// <summary>
		/// Moves all of groupB's nodes into groupA, then sorts them back into index order. groupB
		/// is cleared before it is returned, so ReturnBlockGroup finds no nodes and the moved nodes
		/// are not sent back to the pool.
		/// </summary>
		internal void MergeGroups(BlockGroup groupA, BlockGroup groupB)
		{
			int i = 0;
			for (int count = groupB.connected.Count; i < count; i++)
			{
				groupB.connected[i].group = groupA;
				groupA.connected.Add(groupB.connected[i]);
			}
			groupA.connected.Sort((BlockNode a, BlockNode b) => a.index.CompareTo(b.index));
			groupB.connected.Clear();
			groupA.isCheckedMerge = false;
			towerBlockGroups.Remove(groupB);
			ReturnBlockGroup(groupB);
		}

		/// <summary>
		/// Splits only when both nodes are in the group and next to each other in its connected
		/// list; otherwise nothing changes.
		/// </summary>
		internal void SeparateGroups(BlockGroup group, BlockNode nodeA, BlockNode nodeB)
		{
			int num = group.connected.IndexOf(nodeA);
			int num2 = group.connected.IndexOf(nodeB);
			if (num == -1 || num2 == -1 || Mathf.Abs(num - num2) != 1)
			{
				return;
			}
			// Ordering the pair lets the higher position mark where the new group begins.
			if (num > num2)
			{
				int num3 = num;
				num = num2;
				num2 = num3;
			}
			// Example: with connected [n3, n4, n5, n6], nodeA = n5 and nodeB = n4, positions 2 and
			// 1 become 1 and 2, so n5 and n6 move to the new group and n3 and n4 stay.
			BlockGroup newBlockGroup = GetNewBlockGroup();
			int count = group.connected.Count;
			for (int i = num2; i < count; i++)
			{
				group.connected[i].group = newBlockGroup;
				newBlockGroup.connected.Add(group.connected[i]);
			}
			count = newBlockGroup.connected.Count;
			for (int j = 0; j < count; j++)
			{
				group.connected.Remove(newBlockGroup.connected[j]);
			}
			group.connected.Sort((BlockNode a, BlockNode b) => a.index.CompareTo(b.index));
			newBlockGroup.connected.Sort((BlockNode a, BlockNode b) => a.index.CompareTo(b.index));
			num = towerBlockGroups.IndexOf(group);
			towerBlockGroups.Insert(num + 1, newBlockGroup);
			group.isCheckedMerge = false;
		}

		/// <summary>
		/// A node at either end is simply dropped, and a one-node group takes this branch and is
		/// left with no nodes. An inner node splits the group: for [n1, n2, n3, n4], removing n2
		/// leaves [n1] and puts [n3, n4] in a new group placed right after it.
		/// </summary>
		internal void GroupRemoveBlock(BlockGroup group, BlockNode node)
		{
			int num = group.connected.IndexOf(node);
			if (num == -1)
			{
				return;
			}
			if (num == 0 || num == group.connected.Count - 1)
			{
				node.group = null;
				group.connected.Remove(node);
				group.connected.Sort((BlockNode a, BlockNode b) => a.index.CompareTo(b.index));
			}
			else
			{
				BlockGroup newBlockGroup = GetNewBlockGroup();
				int count = group.connected.Count;
				for (int i = num + 1; i < count; i++)
				{
					group.connected[i].group = newBlockGroup;
					newBlockGroup.connected.Add(group.connected[i]);
				}
				count = newBlockGroup.connected.Count;
				for (int j = 0; j < count; j++)
				{
					group.connected.Remove(newBlockGroup.connected[j]);
				}
				group.connected.Remove(node);
				group.connected.Sort((BlockNode a, BlockNode b) => a.index.CompareTo(b.index));
				newBlockGroup.connected.Sort((BlockNode a, BlockNode b) => a.index.CompareTo(b.index));
				num = towerBlockGroups.IndexOf(group);
				towerBlockGroups.Insert(num + 1, newBlockGroup);
			}
			group.isCheckedMerge = false;
			CleanEmptyGroup();
		}

		/// <summary>
		/// Clears every field, since pooled nodes can carry state from earlier use.
		/// </summary>
		private BlockNode GetNewBlockNode(FSTowerBlock block)
		{
			BlockNode blockNode = blockNodePool.AcquireObject();
			blockNode.block = block;
			blockNode.type = block.property.type;
			blockNode.index = -1;
			blockNode.group = null;
			blockNode.isMerging = false;
			blockNode.mergingGroup = null;
			return blockNode;
		}

		/// <summary>
		/// Resets the node to its defaults, with Fire as the reset type, before handing it back to
		/// the pool.
		/// </summary>
		internal void ReturnBlockNode(BlockNode node)
		{
			node.block = null;
			node.type = BlockType.Fire;
			node.index = -1;
			node.group = null;
			node.isMerging = false;
			node.mergingGroup = null;
			blockNodePool.ReleaseObject(node);
		}

		private BlockGroup GetNewBlockGroup()
		{
			return blockGroupPool.AcquireObject();
		}

		/// <summary>
		/// With returnNodes set, the group's nodes go back to the pool as well and their slots are
		/// nulled before the list is cleared.
		/// </summary>
		internal void ReturnBlockGroup(BlockGroup group, bool returnNodes = true)
		{
			if (returnNodes)
			{
				int i = 0;
				for (int count = group.connected.Count; i < count; i++)
				{
					ReturnBlockNode(group.connected[i]);
					group.connected[i] = null;
				}
			}
			group.connected.Clear();
			group.isCheckedMerge = false;
			blockGroupPool.ReleaseObject(group);
		}

		private void CleanEmptyGroup()
		{
		}

		/// <summary>
		/// Each node's index is set from the counter ForEach passes with it, which the swap code
		/// treats as the node's list position; groups are re-sorted because the indexes may have
		/// moved.
		/// </summary>
		private void UpdateIndex()
		{
			MHExtension.ForEach<BlockNode>(towerBlockNodes, delegate(BlockNode b, int i)
			{
				b.index = i;
			});
			MHExtension.ForEach<BlockGroup>(towerBlockGroups, delegate(BlockGroup g, int i)
			{
				g.connected.Sort((BlockNode a, BlockNode b) => a.index.CompareTo(b.index));
			});
		}

		public bool ContainsTowerBlock(FSTowerBlock block)
		{
			int i = 0;
			for (int count = towerBlockNodes.Count; i < count; i++)
			{
				if (towerBlockNodes[i].block == block)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Linear search using ==; returns the first match, or null if the block is not tracked.
		/// </summary>
		public BlockNode GetBlockNodeFromTowerBlock(FSTowerBlock block)
		{
			int i = 0;
			for (int count = towerBlockNodes.Count; i < count; i++)
			{
				if (towerBlockNodes[i].block == block)
				{
					return towerBlockNodes[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Uses the node's cached group if set; otherwise scans all groups and caches the one
		/// found. Returns null if no group holds the node.
		/// </summary>
		public BlockGroup GetConnectedGroup(BlockNode block)
		{
			if (block.group == null)
			{
				int i = 0;
				for (int count = towerBlockGroups.Count; i < count; i++)
				{
					if (towerBlockGroups[i].connected.Contains(block))
					{
						block.group = towerBlockGroups[i];
						return towerBlockGroups[i];
					}
				}
				return null;
			}
			return block.group;
		}

		private void PrintOrderBlockList(string method = null)
		{
		}
	}
}

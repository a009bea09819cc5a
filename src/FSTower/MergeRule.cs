/*
 * Decides which runs of blocks in a connected block group can merge. It uses a static table of
 * per-type rules that says which types a main type can eat (absorb into a merge) and which it can
 * only connect through. A singleton built by GetInstance holds that table, per-type node buckets
 * and reusable scratch lists, and ClearInstance tears all of it down. ApplyRuleToGroup drives the
 * work: GetMergeableTestGroup splits the group's connected nodes into one test group per candidate
 * main type, TestMergeTestGroup trims and flags each test group, and GetMergeableGroup turns
 * accepted runs into new merge groups or folds them into groups already merging. New groups are
 * started at once through the FSTowerController singleton.
 */
namespace FSTower
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	public class MergeRule
	{
		public static FSBlockMergeHandler mergeHandler;
		/// <summary>
		/// Rule table keyed by main type, built by InitBlockRules. The static queries read it
		/// directly, so GetInstance must have been called before them and not followed by
		/// ClearInstance.
		/// </summary>
		private static Dictionary<BlockType, BlockRule> _blockRules = null;
		/// <summary>
		/// Per-type buckets of the current group's nodes, keyed by the same eleven types as
		/// blockTypeDictIndex. InitChecker creates them and each GetMergeableTestGroup call empties
		/// and refills them.
		/// </summary>
		private Dictionary<BlockType, List<BlockNode>> _typeNodes = new Dictionary<BlockType, List<BlockNode>> ();
		public MH.MObjectPool<MergeTestGroup> testGroupPool = new MH.MObjectPool<MergeTestGroup> (15, true);
		/// <summary>
		/// Scratch lists reused across calls. Each owning method clears its list on entry, so the
		/// contents stay valid only until the next call.
		/// </summary>
		private List<MergeTestGroup> getMergableTestGroup_result = new List<MergeTestGroup> ();
		private List<MergeTestGroup> applyRuleToGroup_testGroups = new List<MergeTestGroup> ();
		private List<MergeGroup> appluRuleToGroup_mergingGroups = new List<MergeGroup> ();
		private List<int> AddNewNodesToMergeGroups_checkList = new List<int> ();
		/// <summary>
		/// Filled by GetSameMergingGroup and read by GetMergeableGroup right after that call
		/// returns, so no other GetSameMergingGroup call may come in between.
		/// </summary>
		private List<MergeGroup> getSameMergingGroup_resultGroupList = new List<MergeGroup>();

		/// <summary>
		/// Private, so the only instance comes from GetInstance.
		/// </summary>
		private MergeRule () {}
		private static MergeRule _instance = null;

		/// <summary>
		/// Order in which GetMergeableTestGroup visits the types, which also fixes the order test
		/// groups are built before ApplyRuleToGroup sorts them. It lists the same eleven keys as
		/// the rule table and InitChecker.
		/// </summary>
		private static BlockType [] blockTypeDictIndex = { 
			BlockType.Water , BlockType.Fire , BlockType.Wind , 
			BlockType.Thunder , BlockType.Bronze , BlockType.Silver ,
			BlockType.Gold , BlockType.Diamond , BlockType.Heal,
			BlockType.Bad, BlockType.Cat
		};

		/// <summary>
		/// Only the first type is normalised: any type IsBadBlock accepts is looked up under the
		/// Bad rule, while b is matched exactly as given. For example, canTypesEat(Fire, Stone) is
		/// true because Stone is on Fire's eat list. A type with no rule never eats.
		/// </summary>
		public static bool canTypesEat (BlockType a , BlockType b)
		{
			BlockType ca = convertBlockType (a);
			if (!isBlockTypeInDict (ca))
				return false;
			return _blockRules [ca].eatableTypes.Contains (b);
		}

		/// <summary>
		/// Same test, also reporting the rule's main type, which is Bad for every bad block. When
		/// no rule exists, mainType is just a.
		/// </summary>
		public static bool canTypesEat (BlockType a , BlockType b , out BlockType mainType) {
			BlockType ca = convertBlockType (a);
			if (!isBlockTypeInDict (ca)) {
				mainType = a;
				return false;
			}

			mainType = _blockRules [ca].mainType;
			return _blockRules [ca].eatableTypes.Contains (b);
		}

		// a can connect with b , is b on a's connectableType list
		public static bool canTypesConnect (BlockType a , BlockType b) {
			BlockType ca = convertBlockType (a);
			if (!isBlockTypeInDict (ca))
				return false;
			return 
				canTypesEat (a, b) ||
				_blockRules [ca].connectableTypes.Contains (b);
		}

		public static bool canTypesConnect (BlockType a , BlockType b , out BlockType mainType)
		{
			BlockType ca = convertBlockType (a);
			if (!isBlockTypeInDict (ca)) {
				mainType = a;
				return false;
			}

			mainType = _blockRules [ca].mainType;
			return 
				canTypesEat (a, b) ||
				_blockRules [ca].connectableTypes.Contains (b);
		}

		/// <summary>
		/// Folds every bad block type onto the single Bad rule key.
		/// </summary>
		private static BlockType convertBlockType (BlockType t) {
			if (FSTowerSettings.IsBadBlock (t))
				return BlockType.Bad;
			return t;
		}
		private static bool isBlockTypeInDict (BlockType t) {
			return _blockRules.ContainsKey (t);
		}

		/// <summary>
		/// Unlike the eat and connect queries, the type is not normalised here, and a type with no
		/// rule returns 0. The Bad and Cat rules leave mergeCount unassigned.
		/// </summary>
		public static int MergeNumberOf (BlockType type)
		{
			if (!_blockRules.ContainsKey (type))
				return 0;
			return _blockRules [type].mergeCount;
		}

		/// <summary>
		/// Builds the table once; later calls return early. The four elemental types eat
		/// themselves, Universal, Stone, Bomb and Cat, and connect through the metals and Heal.
		/// Metals eat themselves, Stone, Bomb and Cat but not Universal. Diamond eats only itself
		/// and Cat. Heal connects to nearly everything, eats only Heal and needs 2 to merge. Bad
		/// and Cat connect only through Heal.
		/// </summary>
		private static void InitBlockRules () {
			if (_blockRules != null)
				return;

			_blockRules = new Dictionary<BlockType, BlockRule> ();

			BlockRule rule = new BlockRule ();

			// Set Rules 
			rule.mainType = BlockType.Fire;
			rule.connectableTypes = new BlockType [] { BlockType.Bronze , BlockType.Silver , BlockType.Gold , BlockType.Diamond , BlockType.Heal };
			rule.eatableTypes = new BlockType [] { BlockType.Fire , BlockType.Universal , BlockType.Stone , BlockType.Bomb , BlockType.Cat };
			rule.mergeCount = 3;
			_blockRules.Add (rule.mainType , rule);

			rule = new BlockRule ();
			rule.mainType = BlockType.Thunder;
			rule.connectableTypes = new BlockType [] { BlockType.Bronze , BlockType.Silver , BlockType.Gold , BlockType.Diamond , BlockType.Heal };
			rule.eatableTypes = new BlockType [] { BlockType.Thunder , BlockType.Universal , BlockType.Stone , BlockType.Bomb , BlockType.Cat };
			rule.mergeCount = 3;
			_blockRules.Add (rule.mainType , rule);

			rule = new BlockRule ();
			rule.mainType = BlockType.Water;
			rule.connectableTypes = new BlockType [] { BlockType.Bronze , BlockType.Silver , BlockType.Gold , BlockType.Diamond , BlockType.Heal };
			rule.eatableTypes = new BlockType [] { BlockType.Water , BlockType.Universal , BlockType.Stone , BlockType.Bomb , BlockType.Cat };
			rule.mergeCount = 3;
			_blockRules.Add (rule.mainType , rule);

			rule = new BlockRule ();
			rule.mainType = BlockType.Wind;
			rule.connectableTypes = new BlockType [] { BlockType.Bronze , BlockType.Silver , BlockType.Gold , BlockType.Diamond , BlockType.Heal };
			rule.eatableTypes = new BlockType [] { BlockType.Wind , BlockType.Universal , BlockType.Stone , BlockType.Bomb , BlockType.Cat };
			rule.mergeCount = 3;
			_blockRules.Add (rule.mainType , rule);

			rule = new BlockRule ();
			rule.mainType = BlockType.Bronze;
			rule.connectableTypes = new BlockType [] { BlockType.Silver , BlockType.Gold , BlockType.Diamond , BlockType.Heal };
			rule.eatableTypes = new BlockType [] { BlockType.Bronze , BlockType.Stone , BlockType.Bomb , BlockType.Cat };
			rule.mergeCount = 3;
			_blockRules.Add (rule.mainType , rule);

			rule = new BlockRule ();
			rule.mainType = BlockType.Silver;
			rule.connectableTypes = new BlockType [] { BlockType.Bronze , BlockType.Gold , BlockType.Diamond , BlockType.Heal };
			rule.eatableTypes = new BlockType [] { BlockType.Silver , BlockType.Stone , BlockType.Bomb , BlockType.Cat };
			rule.mergeCount = 3;
			_blockRules.Add (rule.mainType , rule);

			rule = new BlockRule ();
			rule.mainType = BlockType.Gold;
			rule.connectableTypes = new BlockType [] { BlockType.Bronze , BlockType.Silver , BlockType.Diamond , BlockType.Heal };
			rule.eatableTypes = new BlockType [] { BlockType.Gold , BlockType.Stone , BlockType.Bomb , BlockType.Cat };
			rule.mergeCount = 3;
			_blockRules.Add (rule.mainType , rule);

			rule = new BlockRule ();
			rule.mainType = BlockType.Diamond;
			rule.connectableTypes = new BlockType [] { BlockType.Bronze , BlockType.Silver , BlockType.Gold , BlockType.Heal };
			rule.eatableTypes = new BlockType [] { BlockType.Diamond , BlockType.Cat };
			rule.mergeCount = 3;
			_blockRules.Add (rule.mainType , rule);


			rule = new BlockRule ();
			rule.mainType = BlockType.Heal;
			rule.connectableTypes = new BlockType [] { BlockType.Water , BlockType.Fire , BlockType.Wind , 
				BlockType.Thunder , BlockType.Bronze , BlockType.Silver ,
				BlockType.Gold , BlockType.Diamond , BlockType.Universal , BlockType.Stone ,
				BlockType.Bomb, BlockType.Cat
			};
			rule.eatableTypes = new BlockType [] { BlockType.Heal };
			rule.mergeCount = 2;
			_blockRules.Add (rule.mainType , rule);

			rule = new BlockRule ();
			rule.mainType = BlockType.Bad;
			rule.connectableTypes = new BlockType [] {BlockType.Heal};
			rule.eatableTypes = new BlockType [] { BlockType.Stone , BlockType.Bomb , BlockType.Bad, BlockType.Cat };
			_blockRules.Add (rule.mainType , rule);

			rule = new BlockRule ();
			rule.mainType = BlockType.Cat;
			rule.connectableTypes = new BlockType [] {BlockType.Heal};
			rule.eatableTypes = new BlockType [] { BlockType.Cat };
			_blockRules.Add (rule.mainType , rule);
		}

		/// <summary>
		/// Lazily creates the singleton, making sure the rule table and the type buckets exist
		/// before any merge call.
		/// </summary>
		public static MergeRule GetInstance () {
			if (_instance != null)
				return _instance;

			_instance = new MergeRule ();
			InitBlockRules ();
			_instance.InitChecker ();
			return _instance;
		}

		/// <summary>
		/// Tears down the table and the singleton so the next GetInstance rebuilds both. Only rules
		/// keyed by enum values 0 through 12 get their arrays nulled before the dictionary is
		/// cleared. The pool and two of the scratch lists are released as well.
		/// </summary>
		public static void ClearInstance () {
			if (_blockRules != null) {
				for (int i = 0 ; i < 13 ; ++i) {
					if (!_blockRules.ContainsKey ((BlockType) i))
						continue;
					_blockRules[(BlockType) i].connectableTypes = null;
					_blockRules[(BlockType) i].eatableTypes = null;
				}

				_blockRules.Clear ();
				_blockRules = null;
			}

			if (_instance != null) {
				if (_instance.testGroupPool != null) {
					_instance.testGroupPool.CleanUp ();
					_instance.testGroupPool = null;
				}

				if (_instance.getMergableTestGroup_result != null) {
					_instance.getMergableTestGroup_result.Clear ();
					_instance.getMergableTestGroup_result = null;
				}

				if (_instance.getSameMergingGroup_resultGroupList != null) {
					_instance.getSameMergingGroup_resultGroupList.Clear ();
					_instance.getSameMergingGroup_resultGroupList = null;
				}
				_instance = null;
			}
		}

		/// <summary>
		/// Creates one empty bucket per type. GetMergeableTestGroup indexes these keys directly, so
		/// this must run before any merge call.
		/// </summary>
		private void InitChecker () {
			_typeNodes.Add (BlockType.Water, new List<BlockNode>());
			_typeNodes.Add (BlockType.Fire, new List<BlockNode>());
			_typeNodes.Add (BlockType.Wind, new List<BlockNode>());
			_typeNodes.Add (BlockType.Thunder, new List<BlockNode>());
			_typeNodes.Add (BlockType.Bronze, new List<BlockNode>());
			_typeNodes.Add (BlockType.Silver, new List<BlockNode>());
			_typeNodes.Add (BlockType.Gold, new List<BlockNode>());
			_typeNodes.Add (BlockType.Diamond, new List<BlockNode>());
			_typeNodes.Add (BlockType.Heal, new List<BlockNode>());
			_typeNodes.Add (BlockType.Bad, new List<BlockNode>());
			_typeNodes.Add (BlockType.Cat, new List<BlockNode>());
		}

		/// <summary>
		/// Fills result with the merge groups newly started for group. currentMergeGroup is copied
		/// into a scratch list, so groups created for one test group are seen by later ones, but
		/// the caller's list is never appended to. Existing groups may still gain nodes through
		/// AddNode.
		/// </summary>
		public void ApplyRuleToGroup (BlockGroup group , List<MergeGroup> currentMergeGroup , ref List<MergeGroup> result) {
			result.Clear ();
			applyRuleToGroup_testGroups.Clear ();
			appluRuleToGroup_mergingGroups.Clear ();

			int index , count;
			List<MergeTestGroup> testGroups = applyRuleToGroup_testGroups;
			List<MergeGroup> mergingGroups = appluRuleToGroup_mergingGroups;
			count = currentMergeGroup.Count;
			for (index = 0 ; index < count ; ++index)
				mergingGroups.Add (currentMergeGroup[index]);

			GetMergeableTestGroup (group , ref testGroups);
			// Two basic-type groups are ordered by the index of their first checklist node.
			// Otherwise the negated ToIndex comparison is doubled so it outweighs the index
			// comparison: the group with the larger ToIndex comes first, and index only breaks
			// ties.
			testGroups.Sort ((a , b) => {
				if (FSTowerSettings.IsBasicBlock(a.mainType) && FSTowerSettings.IsBasicBlock(b.mainType)) {
					return a.checkList[0][0].index.CompareTo(b.checkList[0][0].index);
				} else {
					return (FSTowerSettings.ToIndex(a.mainType).CompareTo(FSTowerSettings.ToIndex(b.mainType)) * -1 ) * 2
						+ a.checkList[0][0].index.CompareTo(b.checkList[0][0].index);
				}
			});

			// TestMergeTestGroup must trim and flag each test group before GetMergeableGroup reads
			// its isCheckListConnectable flags.
			count = testGroups.Count;
			for (index = 0 ; index < count ; ++index) {
				TestMergeTestGroup (testGroups[index]);
				result.AddRange ( GetMergeableGroup (testGroups[index] , ref mergingGroups));
			}
		}

		/// <summary>
		/// Turns the flagged checklists of one test group into merge groups. Runs of consecutive
		/// connectable checklists are collected, and a run is kept only if it holds at least
		/// mergeCount - 1 checklists. Example with mergeCount 3 and flags T,T,F,T: run [0,1] is
		/// kept and [3] is dropped.
		/// </summary>
		private List<MergeGroup> GetMergeableGroup (MergeTestGroup group , ref List<MergeGroup> mergingGroup) {
			int i , count;
			List<MergeGroup> resultGroups = new List<MergeGroup> ();
			List<List<int>> acceptedIndices = new List<List<int>> ();
			List<int> acceptableCheckList = new List<int> ();
			List<BlockNode> tempNodes = new List<BlockNode> (); 
			MergeGroup mg;
			bool hasSameGroup;
			int ruleMergeCount = MergeNumberOf (group.mainType);

			count = group.checkList.Count;

			for (i = 0 ; i < count ; ++i) {
				if (group.isCheckListConnectable [i]) {
					acceptableCheckList.Add (i);

				} else {
					if (acceptableCheckList.Count >= ruleMergeCount - 1) {
						acceptedIndices.Add (acceptableCheckList.ToList ());
					}
					acceptableCheckList.Clear ();
				}
			}

			// add for the last one
			if (acceptableCheckList.Count >= ruleMergeCount - 1) {
				// A run that reaches the last checklist has no false flag after it to close it, so
				// it is checked here.
				acceptedIndices.Add (acceptableCheckList.ToList ());
			}

			count = acceptedIndices.Count;
			for (i = 0 ; i < count ; ++i) {
				CombineMergeBlock (group , acceptedIndices[i] , ref tempNodes);

				// Runs that yield fewer than two eligible nodes are skipped.
				if (tempNodes.Count < 2) {
					tempNodes.Clear ();
					mg = null;
					continue;
				}

				// GetSameMergingGroup may remove nodes from tempNodes, and it leaves its matches
				// in getSameMergingGroup_resultGroupList, which the else branch reads.
				hasSameGroup = GetSameMergingGroup (mergingGroup , tempNodes , group.mainType);

				if (!hasSameGroup) {
					mg = CreateNewMergeGroup (group , acceptedIndices[i]);
					// A new group starts only with at least mergeCount nodes. It is stamped with
					// the level time and added to mergingGroup so later runs and test groups can
					// match it.
					if (mg.mergeNodes.Count > ruleMergeCount - 1) {
						mergingGroup.Add (mg);
						resultGroups.Add (mg);
						mg.startTime = Time.timeSinceLevelLoad;
						mg.StartMerge (BaseSingleton<FSTowerController>.GetInstance ());
					}
				} else {
					// With one matching group, nodes are added only when the node count differs
					// from its mainTypeCount. With several, AddNewNodesToMergeGroups shares the
					// unclaimed nodes among them.
					if (getSameMergingGroup_resultGroupList.Count == 1) {
						mg = getSameMergingGroup_resultGroupList [0];
						if (mg.mainTypeCount != tempNodes.Count)
							AddNewNodesToCurrentMergeGroup (mg, tempNodes);
					} else if (getSameMergingGroup_resultGroupList.Count > 1) {
						// combine 
						AddNewNodesToMergeGroups (getSameMergingGroup_resultGroupList , tempNodes);
					}
				}

				tempNodes.Clear ();
				mg = null;
			}

			return resultGroups;
		}

		/// <summary>
		/// order comes from top to bottom
		/// </summary>
		/// <param name="testgroup"></param>
		/// <param name="acceptCheckList"></param>
		/// <param name="result"></param>
		private void CombineMergeBlock (MergeTestGroup testgroup , List<int> acceptCheckList , ref List<BlockNode> result) {
			// Collects into result only nodes that can merge now: isCurrentStatusCanMerge, eatable
			// by the main type and MergableType.Normal. Before the first checklist of the run it
			// walks the preList, or the previous checklist, backwards. After the last checklist it
			// walks the postList, or the next checklist, forwards. Both walks stop at the first
			// node the main type cannot connect to. Inside each run checklist the last node is
			// left out.
			int i , count , j , count2;
			List<BlockNode> list;
			BlockNode node;
			bool bXXX = false;

			for (count = acceptCheckList.Count, i = 0 ; i < count ; ++i) {
				// pre list
				if (i == 0) {
					if (acceptCheckList[i] == 0) {
						list = testgroup.preList;
						count2 = list.Count;
						// Starts at count2 - 2, leaving out the last preList node, which
						// GetMergeableTestGroup also handed to AddCheckList as the first match.
						for (j = count2 - 2 ; j >= 0 ; --j) {
							node = list[j];
							if (canTypesConnect(testgroup.mainType , node.type)) {
								if (node.block.isCurrentStatusCanMerge && 
								    canTypesEat (testgroup.mainType , node.type) &&
								    node.block.mergableType == MergableType.Normal) {
									result.Add (node);
								}
							} else
								break;
						}
					} else {
						list = testgroup.checkList [acceptCheckList[i] - 1];
						count2 = list.Count;

						bXXX = false;
						// The previous checklist is walked from its second-to-last node down to
						// its second, so neither of its end nodes is taken here.
						for (j = count2 - 2 ; j >= 1 ; --j) {
							node = list[j];
							if (bXXX)
								break;
							if (canTypesConnect(testgroup.mainType , node.type)) {
								if (node.block.isCurrentStatusCanMerge && 
									canTypesEat (testgroup.mainType , node.type) &&
									node.block.mergableType == MergableType.Normal) {
									result.Add (node);
									// For a non-bad main type, once a bad block is taken nothing
									// beyond it is, so each side of the run reaches at most one
									// bad block.
									if (!FSTowerSettings.IsBadBlock (testgroup.mainType) &&
										FSTowerSettings.IsBadBlock (node.type)) {
										bXXX = true;
									}
								}
							 } else
								break;
						}
					}
				}

				// test one by one
				list = testgroup.checkList [acceptCheckList[i]];
				count2 = list.Count;
				for (j = 0 ; j < count2 - 1 ; ++j) {
					node = list[j];
					if (node.block.isCurrentStatusCanMerge && 
						canTypesEat (testgroup.mainType , node.type) &&
						node.block.mergableType == MergableType.Normal) {
						result.Add (node);
					}
				}

				// last list
				if (i == count - 1) {
					if (acceptCheckList[i] == testgroup.checkList.Count - 1) {
						list = testgroup.postList;
						count2 = list.Count;
						// Unlike the preList, the postList is walked from its first node.
						for (j = 0 ; j < count2 ; ++j) {
							node = list[j];
							if (canTypesConnect(testgroup.mainType , node.type)) {
								if (node.block.isCurrentStatusCanMerge && 
									canTypesEat (testgroup.mainType , node.type) &&
									node.block.mergableType == MergableType.Normal) {
									result.Add (node);
								}
							} else
								break;
						}
					} else {
						list = testgroup.checkList [acceptCheckList[i] + 1];
						count2 = list.Count;

						bXXX = false;
						// The next checklist is walked from its start up to, but not including,
						// its last node.
						for (j = 0 ; j < count2 - 1 ; ++j) {
							node = list[j];
							if (bXXX)
								break;
							if (canTypesConnect(testgroup.mainType , node.type)) {
								if (node.block.isCurrentStatusCanMerge && 
									canTypesEat (testgroup.mainType , node.type) &&
									node.block.mergableType == MergableType.Normal) {
									result.Add (node);
									if (!FSTowerSettings.IsBadBlock (testgroup.mainType) &&
										FSTowerSettings.IsBadBlock (node.type)) {
										bXXX = true;
									}
								}
							} else
								break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Appends each node not already in the group, so duplicates are skipped.
		/// </summary>
		private void AddNewNodesToCurrentMergeGroup (MergeGroup group , List<BlockNode> nodes) {
			for (int i = 0 ; i < nodes.Count ; ++i) {
				if (group.mergeNodes.Contains (nodes[i]))
					continue;
				group.AddNode (nodes[i]);
			}
		}

		// logic of combine
		private void AddNewNodesToMergeGroups (List<MergeGroup> groups , List<BlockNode> nodes) {
			// Records for each node the index of the first group that contains it, or -1. If every
			// node is claimed nothing changes. Otherwise each unclaimed node joins the group of
			// its nearest claimed neighbour in node order, as chosen by _GetClosestGroupIndex.
			// Newly added nodes stay at -1 in this list, so they never act as neighbours.
			AddNewNodesToMergeGroups_checkList.Clear ();
			int outBoundCount = 0;
			for (int i = 0 ; i < nodes.Count ; ++i) {
				AddNewNodesToMergeGroups_checkList.Add (-1);
				for (int j = 0 ; j < groups.Count ; ++j) {
					if (groups[j].mergeNodes.Contains (nodes[i])) {
						AddNewNodesToMergeGroups_checkList[i] = j;
						break;
					}
				}

				if (AddNewNodesToMergeGroups_checkList[i] == -1)
					outBoundCount++;
			}

			// no one is out of the bound groups
			if (outBoundCount <= 0)
				return;
			
			for (int i = 0 ; i < AddNewNodesToMergeGroups_checkList.Count ; ++i) {
				// have belonged to a group
				if (AddNewNodesToMergeGroups_checkList[i] >= 0)
					continue;
				// find the closest group
				int index = _GetClosestGroupIndex (AddNewNodesToMergeGroups_checkList, i);
				// add to group
				groups [index].AddNode (nodes [i]);
			}
		}

		/// <summary>
		/// Returns a group index, not a position. "left" scans toward higher positions and "right"
		/// toward lower ones. A side that finds nothing keeps distance 0 and the other side wins;
		/// otherwise the nearer side wins, and ties go right. Example: list [0,-1,-1,1] from start
		/// 1: left hits position 3 (distance 2), right hits 0 (distance 1), so group 0 is returned;
		/// from start 2 it is group 1. If neither side finds a claimed node, index stays startIndex
		/// and -1 is returned.
		/// </summary>
		private int _GetClosestGroupIndex (List<int> list , int startIndex) {
			// A node that already belongs to a group must not reach this method.
			if (list [startIndex] >= 0)
				throw new UnityException ("this node belongs to a merge group. Process Point A");

			int leftIndex = startIndex;
			int leftDistance , rightDistance;
			int rightIndex = startIndex;
			int index;
			// search the left
			for (int i = startIndex + 1; i < list.Count; ++i) {
				if (list [i] >= 0) {
					leftIndex = i;
					break;
				}
			}
			// search the right
			for (int i = startIndex - 1; i >= 0; --i) {
				if (list [i] >= 0) {
					rightIndex = i;
					break;
				}
			}

			leftDistance = Mathf.Abs (leftIndex - startIndex);
			rightDistance = Mathf.Abs (startIndex - rightIndex);

			if (leftDistance == 0)
				index = rightIndex;
			else if (rightDistance == 0)
				index = leftIndex;
			else if (leftDistance > rightDistance) {
				index = rightIndex;
			} else if (leftDistance < rightDistance) {
				index = leftIndex;
			} else {
				index = rightIndex;
			}

			return list [index];
		}

		/// <summary>
		/// sameNodeCount holds the 0/1/2 code from IsSameMeringNodes, so only code 2 puts a group
		/// in the shared result list. Because that call can remove entries from nodes, later groups
		/// in the loop are compared against a shrinking list.
		/// </summary>
		private bool GetSameMergingGroup (List<MergeGroup> mergingGroup, List<BlockNode> nodes ,BlockType mainType) {
			getSameMergingGroup_resultGroupList.Clear ();
			List<MergeGroup> resultGroupList = getSameMergingGroup_resultGroupList;
			for (int i = 0 ; i < mergingGroup.Count ; ++i) {
				int sameNodeCount = IsSameMeringNodes (mergingGroup[i] , nodes , mainType);
				if (sameNodeCount > 1)
					resultGroupList.Add (mergingGroup[i]);
			}

			return resultGroupList.Count > 0;
		}

		/// <summary>
		/// 0 : not the same group  1 : same not qualified to merge  2: same and qualified to merge
		/// </summary>
		/// <returns>0, 1 or 2 as described above.</returns>
		/// <param name="group">Group.</param>
		/// <param name="nodes">Nodes.</param>
		private int IsSameMeringNodes (MergeGroup group, List<BlockNode> nodes ,BlockType mainType) {
			int sameNodeCount = 0;
			int healCount = 0;

			// When a good group meets a non-good candidate, or a bad group a non-bad one, the
			// nodes they share are removed from nodes, which is the caller's own list. The count
			// below then sees none of them, so code 2 results only for an empty group.
			if (FSTowerSettings.IsGoodBlock (group.mainType)) {
				if (!FSTowerSettings.IsGoodBlock (mainType)) {
					for (int i = 0 ; i < nodes.Count ; ++i) {
						if (group.mergeNodes.Contains (nodes[i])) {
							nodes.RemoveAt (i);
							i--;
						}
					}
				}
			} else if (FSTowerSettings.IsBadBlock (group.mainType)) {
				if (!FSTowerSettings.IsBadBlock (mainType)) {
					for (int i = 0 ; i < nodes.Count ; ++i) {
						if (group.mergeNodes.Contains (nodes[i])) {
							nodes.RemoveAt (i);
							i--;
						}
					}
				}
			} else {
				// For a group whose type is neither good nor bad, its Heal, Stone and Bomb members
				// need not be matched. Example: a five-node group with one Heal returns 2 once
				// four of its nodes appear in nodes.
				for (int i = 0 ; i < group.mergeNodes.Count ; ++i) {
					if (group.mergeNodes[i].type == BlockType.Heal ||
					    group.mergeNodes[i].type == BlockType.Stone ||
					    group.mergeNodes[i].type == BlockType.Bomb) {
						healCount++;
					}
				}
			}

			for (int i = 0 ; i < nodes.Count ; ++i) {
				if (group.mergeNodes.Contains (nodes[i]))
					sameNodeCount++;
			}

			// Returns 2 when the shared nodes cover every required member, 1 when only some are
			// shared, and 0 otherwise.
			if (sameNodeCount >= group.mergeNodes.Count - healCount) {
				return 2; // has same and qualified to merge
			} else if (sameNodeCount > 0)
				return 1; // has same but not qualifued to merge
			return 0; // completely not the same
		}

		/// <summary>
		/// Builds the group from the same span CombineMergeBlock scans, but without its status
		/// filters. The whole preList, postList and each run checklist are added. The neighbouring
		/// checklists are walked only while the main type can eat their nodes, with the same stop
		/// after one bad block for a non-bad main type. This node count, not CombineMergeBlock's,
		/// decides in GetMergeableGroup whether the group starts.
		/// </summary>
		private MergeGroup CreateNewMergeGroup (MergeTestGroup group , List<int> acceptCheckList) {
			int i , count , j , count2;
			List<BlockNode> list;
			MergeGroup mg = new MergeGroup ();
			mg.mainType = group.mainType;
			bool bXXX = false;

			for (count = acceptCheckList.Count, i = 0 ; i < count ; ++i) {
				// pre list
				if (i == 0) {
					if (acceptCheckList[i] == 0) {
						list = group.preList;
						count2 = list.Count;
						for (j = 0 ; j < count2 ; ++j) {
							mg.AddNode (list[j]);
						}
					} else {
						list = group.checkList [acceptCheckList[i] - 1];
						count2 = list.Count;
						bXXX = false;
						for (j = count2 - 2 ; j >= 1 ; --j) {
							if (bXXX)
								break;
							if (canTypesEat (group.mainType , list[j].type)) {
								mg.AddNode (list[j]);
								if (!FSTowerSettings.IsBadBlock (group.mainType) &&
									FSTowerSettings.IsBadBlock(list[j].type)) {
									bXXX = true;
								}
							} else
								break;
						}
					}
				}

				// test one by one
				list = group.checkList [acceptCheckList[i]];
				count2 = list.Count;
				for (j = 0 ; j < count2 ; ++j) {
					mg.AddNode (list[j]);
				}

				// last list
				if (i == count - 1) {
					if (acceptCheckList[i] == group.checkList.Count - 1) {
						list = group.postList;
						count2 = list.Count;
						for (j = 0 ; j < count2 ; ++j) {
							mg.AddNode (list[j]);
						}
					} else {
						list = group.checkList [acceptCheckList[i] + 1];
						count2 = list.Count;
						bXXX = false;
						for (j = 0 ; j < count2 - 1 ; ++j) {
							if (bXXX)
								break;
							if (canTypesEat (group.mainType , list[j].type)) {
								mg.AddNode (list[j]);
								if (!FSTowerSettings.IsBadBlock (group.mainType) &&
									FSTowerSettings.IsBadBlock(list[j].type)) {
									bXXX = true;
								}
							} else
								break;
						}
					}
				}
			}
			
			return mg;
		}

		// logic to test blocks to be acceptable or unacceptable
		private void TestMergeTestGroup (MergeTestGroup group) {
			// Prepares a test group for GetMergeableGroup. It trims the pre and post lists to the
			// eatable nodes next to the checklists and sets one connectable flag per checklist.
			int i , j , index , count , count2;
			List<BlockNode> list;
			BlockType testType , mainType;
			bool isUnconnectableExist = false;
			bool isAcceptable = true;
			int idAcceptable = 0;
			
			mainType = group.mainType;

			// test pre and post list
			{
				isAcceptable = true;
				list = group.preList;
				count = list.Count;
				isUnconnectableExist = false;
				// Walks the preList backwards from its end. On the first failing node, i++ cancels
				// the loop's --i, so that node is visited again and removed along with every
				// earlier one. Once a bad block is accepted for a non-bad main type, every earlier
				// node is removed but the bad block itself stays.
				for (i = count - 1 ; i >= 0 ; --i) {
					if (!isAcceptable || isUnconnectableExist) {
						list.RemoveAt (i);
						continue;
					}
					testType = list[i].block.property.type;
					if (!canTypesEat (mainType , testType) ||
						list[i].block.mergableType == MergableType.Unconnectable ||
						!list[i].block.isCurrentStatusCanConnect) {
						isAcceptable = false;
						i++;
						continue;
					} else {
						if (!FSTowerSettings.IsBadBlock (mainType) && FSTowerSettings.IsBadBlock (testType)) {
							isUnconnectableExist = true;
						}
					}
				}
			}

			{
				isAcceptable = true;
				list = group.postList;
				count = list.Count;
				isUnconnectableExist = false;
				// Mirrors the preList pass, going forward. i-- revisits the failing node, and the
				// removal branch decrements both count and i so the next node, shifted into
				// position i, is not skipped.
				for (i = 0 ; i < count ; ++i) {
					if (!isAcceptable || isUnconnectableExist)  {
						list.RemoveAt (i);
						count--;
						i--;
						continue;
					}
					testType = list[i].block.property.type;
					if (!canTypesEat (mainType , testType) ||
						list[i].block.mergableType == MergableType.Unconnectable ||
						!list[i].block.isCurrentStatusCanConnect) {
						isAcceptable = false;
						i--;
						continue;
					} else {
						if (!FSTowerSettings.IsBadBlock (mainType) && FSTowerSettings.IsBadBlock (testType)) {
							isUnconnectableExist = true;
						}
					}
				}
			}


			// test each checklist
			count = group.checkList.Count;
			// A checklist is connectable only if its first node is not dragging and every later
			// node can be connected through, ending in a last node that is not dragging. The scan
			// stops early at a non-connectable node, or after the first bad block for a non-bad
			// main type.
			for (index = 0 ; index < count ; ++index) {
				isAcceptable = false;

				list = group.checkList[index];
				count2 = list.Count;
				isUnconnectableExist = false;
				for (j = 0 ; j < count2 ; ++j) {
					testType = list[j].block.property.type;
					if (j == 0) {
						if (list[j].block.IsDragging ()) {
							// the first item of the check list can not be dragging
							break;
						} 
					} else {
						if (isUnconnectableExist)
							break; // break all other blocks below when meet unconnectable block

						if (canTypesConnect (mainType , testType) &&
							list[j].block.mergableType != MergableType.Unconnectable &&
							list[j].block.isCurrentStatusCanConnect) {
							// the last item of the check list can not be dragging
							if (j == count2 - 1 && !list[j].block.IsDragging ()) {
								isAcceptable = true;
							}

							if (!FSTowerSettings.IsBadBlock (mainType) && FSTowerSettings.IsBadBlock (testType)) {
								isUnconnectableExist = true;
							}

						} else
							break; // deem failed while occur no connect able blocks, need to break the following blocks from connecting
					}
				}

				group.isCheckListConnectable[index] = isAcceptable;

				// For basic main types, when a checklist fails, the checklists from the previous
				// failure (or 0) up to this one are unflagged if every one of them is a pair of
				// Universal nodes, so Universal pairs alone never form a run. idAcceptable then
				// moves to the failing index.
				if (FSTowerSettings.IsBasicBlock (group.mainType) && !isAcceptable) {
					int t = 0;
					for (j = index - 1 ; j >= idAcceptable ; --j) {
						if (isUniversalOnlyList (group.checkList[j])) {
							t++;
						} 
					}
					if (t == index - idAcceptable) {
						for (j = index - 1 ; j >= idAcceptable ; --j) {
							group.isCheckListConnectable[j] = false;
						}
					}
				}
				if (!isAcceptable)
					idAcceptable = index;

			}

			// Applies the same check to the checklists after the last failure. For example,
			// checklists UU, UU with no failure give universalCount 2 == 2 - 0, so both are
			// unflagged.
			if (FSTowerSettings.IsBasicBlock (group.mainType)) {
				int universalCount = 0;
				for (j = group.checkList.Count - 1 ; j >= idAcceptable ; --j) {
					if (isUniversalOnlyList (group.checkList[j])) {
						universalCount++;
					}
				}
				if (universalCount == group.checkList.Count - idAcceptable) {
					for (j = group.checkList.Count - 1 ; j >= idAcceptable ; --j) {
						group.isCheckListConnectable[j] = false;
					}
				}
			}
		}

		/// <summary>
		/// True only for a list of exactly two nodes, both Universal.
		/// </summary>
		private bool isUniversalOnlyList (List<BlockNode> list) {
			if (list.Count < 2)
				return false;
			if (list.Count > 2)
				return false;
			if (FSTowerSettings.IsBlockType (list[0] , BlockType.Universal) &&
				FSTowerSettings.IsBlockType (list[1] , BlockType.Universal))
				return true;
			return false;
		}

		// logic to get mergeable group , may return null
		private void GetMergeableTestGroup (BlockGroup group , ref List<MergeTestGroup> result) {
			// Builds one test group per rule type that has at least MergeNumberOf nodes in
			// group.connected. Nodes are first sorted into type buckets: each plain type into its
			// own, Universal into all four elemental buckets, and Stone and Bomb into the Bad
			// bucket. Other types are ignored.
			result.Clear ();
			getMergableTestGroup_result.Clear ();

			int i , count , j , count2;
			
			count = blockTypeDictIndex.Length;
			for (i = 0 ; i < count ; ++i)
				_typeNodes[blockTypeDictIndex[i]].Clear ();

			count = group.connected.Count;
			for (i = 0 ; i < count ; ++i) {
				BlockType target = group.connected [i].block.property.type;
				switch (target) {
					case BlockType.Water:
					case BlockType.Fire:
					case BlockType.Wind:
					case BlockType.Thunder:
					case BlockType.Bronze:
					case BlockType.Silver:
					case BlockType.Gold:
					case BlockType.Diamond:
					case BlockType.Cat:
						_typeNodes[target].Add (group.connected[i]);
						break;
					case BlockType.Heal:
						_typeNodes [BlockType.Heal].Add (group.connected [i]);
						break;
					case BlockType.Universal:
						_typeNodes [BlockType.Water].Add (group.connected[i]);
						_typeNodes [BlockType.Fire].Add (group.connected [i]);
						_typeNodes [BlockType.Wind].Add (group.connected [i]);
						_typeNodes [BlockType.Thunder].Add (group.connected [i]);
						break;
					case BlockType.Stone:
					case BlockType.Bomb:
						_typeNodes [BlockType.Bad].Add (group.connected [i]);
						break;
				}
			}

			List<BlockNode> nodes;
			MergeTestGroup mtg;
			BlockNode node;
			bool matched;
			bool needAddFlag = true;
			bool stop = false;
			int count3 = 0;

			count = blockTypeDictIndex.Length;
			for (i = 0 ; i < count ; ++i) {
				count3 = 0;

				nodes = _typeNodes [blockTypeDictIndex [i]];
				if (nodes.Count < MergeNumberOf (blockTypeDictIndex [i]))
					continue;

				// For types IsGoodBlock accepts, a bucket holding two or more Universal nodes is
				// dropped entirely.
				if (FSTowerSettings.IsGoodBlock (blockTypeDictIndex [i])) {
					int universalCount = 0;
					for (int k = 0; k < nodes.Count; ++k) {
						if (FSTowerSettings.IsBlockType (nodes [k], BlockType.Universal)) {
							universalCount++;
						}
					}

					if (universalCount > 1) continue;
				}

				needAddFlag = true;
				stop = false;
				mtg = testGroupPool.AcquireObject ();
				mtg.mainType = blockTypeDictIndex [i];
				// Walks group.connected in order. Nodes up to and including the first bucket
				// member go to the preList, and that member also opens the checklists. After it,
				// every node goes to a checklist, and each later member is passed to AddCheckList
				// a second time with true. The member with the highest index goes to the postList
				// instead and ends the checklists, and every node after it goes to the postList.
				for (count2 = group.connected.Count, j = 0 ; j < count2 ; ++j) {
					node = group.connected [j];
					matched = nodes.Contains (node);

					if (needAddFlag) {
						mtg.AddPreList (node);
						if (matched) {
							mtg.AddCheckList (node , false);
							needAddFlag = false;
						}
						if (FSTowerSettings.IsBlockType (node , mtg.mainType)) {
							count3++;
						}
					} else if (stop) {
						mtg.AddPostList (node);
						if (FSTowerSettings.IsBlockType (node , mtg.mainType)) {
							count3++;
						}
					} else {
						mtg.AddCheckList (node , false);
						if (matched) {
							if (isTheLastNode (nodes , node)) {
								mtg.AddPostList (node);
								stop = true;
							} else { // 要拚下面的那個
								mtg.AddCheckList (node , true);
							}
						}
						if (FSTowerSettings.IsBlockType (node , mtg.mainType)) {
							count3++;
						}
					}
				}
				
				// count3 counts nodes whose type is exactly the main type. A group with none, such
				// as a Fire bucket filled only by Universal nodes, is not kept.
				if (count3 == 0)
					continue;

				getMergableTestGroup_result.Add (mtg);
			}

			count = getMergableTestGroup_result.Count;
			for (i = 0 ; i < count ; ++i)
				result.Add (getMergableTestGroup_result[i]);
		}

		/// <summary>
		/// True when node is the list entry with the highest index. An empty list gives false, and
		/// on equal indices the earliest such entry counts as the highest.
		/// </summary>
		private bool isTheLastNode (List<BlockNode> list , BlockNode node) {
			if (list.Count <= 0)
				return false;

			if (list.Count == 1)
				return list [0] == node;


			BlockNode biggest = list[0];
			for (int i = 1 ; i < list.Count ; ++i) {
				if (biggest.index < list[i].index)
					biggest = list[i];
			}

			return biggest == node;
		}
	}
}

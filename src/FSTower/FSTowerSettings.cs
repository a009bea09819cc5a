/*
 * Holds the tower's tuning constants and shared helpers: physics and timing numbers, block-type
 * groups with the predicates that test them, list and vector extensions, and display strings. The
 * predicates are layered: the BlockNode, FSTowerBlock and TowerBlockProperty versions unwrap down
 * to the BlockType version. IsBlockType lets callers pass the Good or Bad marker to match a whole
 * group. The drop handler reads the drop interval, the screen and tips counts and the bad-block
 * threshold from here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using FarseerPhysics.Dynamics;

namespace FSTower
{
    public static class FSTowerSettings
    {
        #region Const
        public const float BLOCK_WIDTH = 1.1f;
        public const float BLOCK_HEIGHT = 0.385365868f;

        public const float BLOCK_INIT_SPEED = 0.8f;
        public const float BLOCK_MAX_SPEED = 2.96f;
        public const float BLOCK_MAX_SPPED_NO_BLOCK_EXISTS = 4.44f;

        public const float BLOCK_LINEAR_DAMPING = 0f;

        public const float BLOCK_DENSITY = 1f;
        public const float BLOCK_FRICTION = 0.871f;
        public const float BLOCK_RESTITUTION = 0.1196f;
        public const float BLOCK_INERTIA_SCALE_FACTOR = 2.472f;

        public const float BLOCK_ANGULAR_DAMPING = 0.4f;

        /// <summary>
        /// Seconds the drop handler's Update waits before allowing the next drop.
        /// </summary>
        public const float DROP_BLOCK_INTERVAL = 0.16000001f;
        public const float DROP_BLOCK_OFFSET = 0.5780488f;
        public const float DETECT_REMOVE_BLOCK_DRAG_SPEED = 1f;
        public const float DETECT_REMOVE_BLOCK_DRAG_DISTANCE = 0.88000005f;

        /// <summary>
        /// GetBlockOnScreenFromWave returns this plus 0 to 3, so its values run from 10 to 13,
        /// matching MAX_BLOCK_ON_SCREEN.
        /// </summary>
        public const int MIN_BLOCK_ON_SCREEN = 10;
        public const int MAX_BLOCK_ON_SCREEN = 13;
        public const int MAX_MERGE_FILL_BLOCK_ON_SCREEN = 13;

        /// <summary>
        /// Starting length of the drop handler's preview list.
        /// </summary>
        public const int MAX_BLOCK_TIPS_COUNT = 16;

        public const float DEFAULT_GRAVITY_X = 0f;
        public const float DEFAULT_GRAVITY_Y = -3.5f;

        public const float DETECT_MOVE_TO_CENTER_DISTANCE_FACTOR = 0.8f;

        public const float BLOCK_MERGE_DURATION = 1.0f;

        public const int TOWER_STABLE_CHECK_COUNT = 10;

        public static readonly int[] SPOT_LIGHT_COMBO_CHAIN_COLOR = new int[] { 0, 0, 0, 1, 1, 1, 2, 2, 2, 2 };

        public const float COMBO_CHAIN_DEFAULT_DURATION = 2.0f;
        public const float COMBO_CHAIN_FEVER_DURATION = 4.0f;

        /// <summary>
        /// Compared with an int combo count in calculateChainDuration; combos longer than this
        /// extend the chain time.
        /// </summary>
        public const float EXTEND_COMBO_CHAIN_DURATION_COUNT = 9;

        public const int DROP_UNIVERIAL_MERGE_COUNT = 3;
        public const int DROP_UNIVERIAL_SINGLE_MERGE_COUNT = 10;
        public const float DROP_UNIVERIAL_CHANCE = 0.25f;


        public const int DROP_BAD_MERGE_COUNT = 6;
        public const int DROP_BAD_MERGE_BLOCK_COUNT = 20;
        public const float DROP_BAD_CHANGE = 0.5f;
        /// <summary>
        /// Threshold used by AddBadBlock: a random value at or below it gives Stone, and a value
        /// above it gives Bomb.
        /// </summary>
        public const float DROP_BAD_STONE_CHANGE = 0.5f;
        public const float DROP_BAD_BOMB_CHANGE = 0.5f;

        public const int REBUILD_TOWER_BODY_COUNT = 26;

        public const int MIN_FEVER_BOUNS_COPPER = 7;

        public const float END_DRAG_TIMEOUT = 5f;
        public const float FEVER_MERGE_DIAMOND_ADD_TIME = 5f;
        public const float BRICK_ON_GROUND_SFX_TIME_LIMIT = 0.1f;
        public const int MAX_BAD_BRICK_MERGE_COUNT = 5; // 新方塊規則連續製造壞方塊5次強制刷新方塊

        public const int HEAL_MAX_ENERGY = 2;

        #endregion

        #region Property

        /// <summary>
        /// The drop rules lean on these groups: fever and the three-in-a-row check keep to the
        /// basic group, and the BAD and GOOD arrays define what the Bad and Good markers match.
        /// </summary>
        public static readonly BlockType[] BASIC_BLOCK_DEFINE = new[] { BlockType.Water, BlockType.Fire, BlockType.Wind, BlockType.Thunder };
        public static readonly BlockType[] UPGRADE_BLOCK_DEFINE = new[] { BlockType.Bronze, BlockType.Silver, BlockType.Gold, BlockType.Diamond };
        public static readonly BlockType[] GOOD_BLOCK_DEFINE = new[] { BlockType.Heal, BlockType.Universal };
        public static readonly BlockType[] BAD_BLOCK_DEFINE = new[] { BlockType.Stone, BlockType.Bomb };

        public static readonly int[] BRICK_MERGE_COUNT = new int[] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 3, 2, 3 };

        #endregion

        /// <summary>
        /// 計算連鎖時間，包括fever情況(用在顯示combo連鎖倒數)
        /// </summary>
        /// <param name="count"></param>
        /// <param name="isFever"></param>
        /// <returns></returns>
        public static float calculateChainDuration(int count, bool isFever = false)
        {
            // Base duration is 2 s, or 4 s in fever. Above a count of 9, the extra time is 1 plus
            // 0.5 per count past 9, capped at 2. Example: count 10 adds 1.5, giving 3.5 s
            // normally; count 11 or more adds 2, giving 4 s normally or 6 s in fever.
            float chainDuration = isFever ?
                COMBO_CHAIN_FEVER_DURATION : COMBO_CHAIN_DEFAULT_DURATION;

            if (count > EXTEND_COMBO_CHAIN_DURATION_COUNT)
            {
                return chainDuration + Mathf.Min(1.0f + 0.5f * (count - EXTEND_COMBO_CHAIN_DURATION_COUNT), 2.0f);
            }

            return chainDuration;
        }

        #region Utils
        public static float getRebuildBodyDefaultPositionY(int index) {
            // Spaces indexes two block heights apart: index 0 gives -13 heights, index 6 gives -1
            // and index 7 gives +1.
            return ((index * 2) - 13) * BLOCK_HEIGHT;
        }

        #endregion
        #region Farseer

        public static FSTowerBlock GetBlocksFromFixtures(Fixture fixture)
        {
			// Bodies whose UserData is not a tower block, including null UserData, yield null; the
			// fixture and its Body must be non-null.
			if (!(fixture.Body.UserData is FSTowerBlock)) {
                return null;
            }

			return fixture.Body.UserData as FSTowerBlock;
        }

        #endregion

        #region List

		/// <summary>
		/// Returns up to the last three entries in list order. An empty list gives an empty array,
		/// and a list of five gives indexes 2, 3 and 4.
		/// </summary>
		public static FSTowerBlock[] LastThree(this List<FSTowerBlock> list) {
            var temp = new List<FSTowerBlock>();
            int len = list.Count;

            if (len <= 0){
            }

            else if (len == 1) {
                temp.Add(list[0]);
            }
            else if (len == 2) {
                temp.Add(list[0]);
                temp.Add(list[1]);
            }
            else if (len == 3) {
                temp.Add(list[0]);
                temp.Add(list[1]);
                temp.Add(list[2]);
            }
            else
            {
                for (int i = 3; i > 0; i--) {
                    temp.Add(list[len - i]);
                }
            }

            return temp.ToArray();
        }

		/// <summary>
		/// Returns up to getNumberOfBlock entries following current. A count of zero or less
		/// returns an empty array before the lookup, so an absent current gives null only when the
		/// count is positive; current at the end of the list also gives an empty array.
		/// </summary>
		public static FSTowerBlock[] GetAboveBlocks(this List<FSTowerBlock> list, FSTowerBlock current, int getNumberOfBlock) {
            var temp = new List<FSTowerBlock>();

            if (getNumberOfBlock <= 0) {
                return temp.ToArray();
            }

            int index = list.IndexOf(current);

            if (index == -1) {
                return null;
            }

            if (index >= list.Count - 1) {
                return temp.ToArray();
            }

            for (int i = 0; i < getNumberOfBlock; i++) {
                index += 1;

                if (index >= list.Count) {
                    break;
                }

                temp.Add(list[index]);
            }
            return temp.ToArray();
        }

		/// <summary>
		/// Returns every entry after current, leaving out current itself.
		/// </summary>
		public static FSTowerBlock[] GetAboveBlocks(this List<FSTowerBlock> list, FSTowerBlock current) {
            var temp = new List<FSTowerBlock>();

            int index = list.IndexOf(current) + 1;

            if (index == -1) {
                return null;
            }

            for (int i = index; i < list.Count; i++) {
                temp.Add(list[i]);
            }
            return temp.ToArray();
        }
		/// <summary>
		/// Same as the overload above but includes current; returns null when current is not in the
		/// list.
		/// </summary>
		public static FSTowerBlock[] GetAboveBlocksWithCurrent(this List<FSTowerBlock> list, FSTowerBlock current) {
            var temp = new List<FSTowerBlock>();

            int index = list.IndexOf(current);

            if (index == -1) {
                return null;
            }

            for (int i = index; i < list.Count; i++) {
                temp.Add(list[i]);
            }
            return temp.ToArray();
        }


        #endregion

        #region Vector2

        /// <summary>
        /// Rotates counterclockwise by the given degrees using the standard 2D rotation. Vector2 is
        /// a struct, so the caller's value is unchanged. Example: (1, 0) rotated by 90 gives about
        /// (0, 1).
        /// </summary>
        public static Vector2 Rotate(this Vector2 v, float degrees) {
            float sin = Mathf.Sin(degrees * Mathf.Deg2Rad);
            float cos = Mathf.Cos(degrees * Mathf.Deg2Rad);

            float tx = v.x;
            float ty = v.y;
            v.x = (cos * tx) - (sin * ty);
            v.y = (sin * tx) + (cos * ty);
            return v;
        }

        #endregion

        #region BlockType
        /// <summary>
        /// True for the Bad marker itself and for Stone and Bomb.
        /// </summary>
        public static bool IsBadBlock(this BlockType type)
        {
            return type == BlockType.Bad || BAD_BLOCK_DEFINE.Contains(type);
        }

        public static bool IsBasicBlock(this BlockType type)
        {
            return BASIC_BLOCK_DEFINE.Contains(type);
        }

        public static bool IsUpgradedBlock(this BlockType type)
        {
            return UPGRADE_BLOCK_DEFINE.Contains(type);
        }

        /// <summary>
        /// True for the Good marker itself and for Heal and Universal.
        /// </summary>
        public static bool IsGoodBlock(this BlockType type)
        {
            return type == BlockType.Good || GOOD_BLOCK_DEFINE.Contains(type);

        }

        #endregion BlockType

        #region TowerBlockProperty
        public static bool IsBadBlock(this TowerBlockProperty property)
        {
            return IsBadBlock(property.type);
        }

        public static bool IsBasicBlock(this TowerBlockProperty property)
        {
            return IsBasicBlock(property.type);
        }

        public static bool IsUpgradedBlock(this TowerBlockProperty property)
        {
            return IsUpgradedBlock(property.type);
        }

        public static bool IsGoodBlock(this TowerBlockProperty property)
        {
            return IsGoodBlock(property.type);

        }

        #endregion TowerBlockProperty

        #region FSTowerBlock

        /// <summary>
        /// Unlike IsBlockType below, these block overloads do not check block.property for null.
        /// </summary>
        public static bool IsBadBlock(this FSTowerBlock block)
        {
            return IsBadBlock(block.property.type);
        }

        public static bool IsBasicBlock(this FSTowerBlock block)
        {
            return IsBasicBlock(block.property.type);
        }

        public static bool IsUpgradedBlock(this FSTowerBlock block)
        {
            return IsUpgradedBlock(block.property.type);
        }

        public static bool IsGoodBlock(this FSTowerBlock block)
        {
            return IsGoodBlock(block.property.type);
        }
        #endregion FSTowerBlock

        #region Is Block Type
        /// <summary>
        /// True if typeA matches any entry; an empty list gives false.
        /// </summary>
        public static bool IsBlockType(this BlockType typeA, List<BlockType> typeB)
        {
            for (int i = 0; i < typeB.Count; i++)
            {
                if (IsBlockType(typeA, typeB[i]))
                    return true;
            }
            return false;

        }
        /// <summary>
        /// Only typeB expands a group marker: IsBlockType(Heal, Good) is true, while
        /// IsBlockType(Good, Heal) is false.
        /// </summary>
        public static bool IsBlockType(this BlockType typeA, BlockType typeB)
        {
            if (typeB == BlockType.Good)
                return typeA.IsGoodBlock();

            if (typeB == BlockType.Bad)
                return typeA.IsBadBlock();

            return typeA == typeB;
        }

        public static bool IsBlockType(this TowerBlockProperty property, BlockType type)
        {
            return IsBlockType(property.type, type);
        }

        public static bool IsBlockType(this FSTowerBlock block, BlockType type)
        {
            // A block without a property, or a node without a block, counts as no match instead of
            // throwing.
            if (block.property == null)
                return false;
            return IsBlockType(block.property, type);
        }

        public static bool IsBlockType(this BlockNode node, BlockType type)
        {
            if (node.block == null)
                return false;
            return IsBlockType(node.block, type);
        }

        #endregion Is Block Type

        /// <summary>
        /// Same cast the drop handler uses to index the per-type blockDropRate table.
        /// </summary>
        public static int ToIndex(this BlockType type)
        {
            return (int)type;
        }

        /// <summary>
        /// 方塊自定義顏色
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        static string colorStringSample = "<color={0}>{1}</color>";
        /// <summary>
        /// Wraps a display name in a rich-text color tag; for example, Fire gives
        /// "&lt;color=red&gt;Fire&lt;/color&gt;". Bronze shows as Copper, and any type not listed,
        /// such as Diamond, gives an empty string.
        /// </summary>
        public static string ToColorString(this BlockType type)
        {
            switch (type)
            {
                case BlockType.Water:
                    return string.Format(colorStringSample, "blue", "Water");
                case BlockType.Fire:
                    return string.Format(colorStringSample, "red", "Fire");
                case BlockType.Wind:
                    return string.Format(colorStringSample, "green", "Wind");
                case BlockType.Thunder:
                    return string.Format(colorStringSample, "yellow", "Thunder");
                case BlockType.Bronze:
                    return string.Format(colorStringSample, "#C87533", "Copper");
                case BlockType.Silver:
                    return string.Format(colorStringSample, "#C0C0C0", "Silver");
                case BlockType.Gold:
                    return string.Format(colorStringSample, "#FFD700", "Gold");
                case BlockType.Heal:
                    return string.Format(colorStringSample, "white", "Heal");
                case BlockType.Universal:
                    return string.Format(colorStringSample, "white", "Universal");
                case BlockType.Stone:
                    return string.Format(colorStringSample, "white", "stone");
                case BlockType.Bomb:
                    return string.Format(colorStringSample, "white", "bomb");
                case BlockType.Good:
                    return string.Format(colorStringSample, "cyan", "Good");
                case BlockType.Bad:
                    return string.Format(colorStringSample, "gray", "Bad");
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Sorts by healRank, ascending or descending, then by block Index. The rank comparison is
        /// doubled and the Index comparison added, so when CompareTo yields -1, 0 or 1 a rank
        /// difference outweighs the Index term. Equal ranks are then ordered by ascending Index
        /// whatever isDesc is.
        /// </summary>
        public static void SortByHealRank(this List<BlockNode> list, bool isDesc = false)
        {
            list.Sort((a, b) => a.block.property.healRank.CompareTo(b.block.property.healRank) * (isDesc ? -1 : 1) * 2 + a.block.Index.CompareTo(b.block.Index));
        }

    }
}

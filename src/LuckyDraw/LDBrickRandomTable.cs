/*
 * Picks a brick sequence for a draw result. GetARandomData chooses one encoded string from the
 * table for the result type, and ExtactData turns it into brick values, merge steps and a final
 * type. A string has three comma-separated parts: brick digits, merge groups split by '|' with
 * merges split by '/', and the final type. Each merge is cancel digits, '.', then a spawn index
 * with an optional '+'. Static scratch lists hold a random relabelling that is redrawn on every
 * parse, so all calls share that state.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LuckyDraw
{
    public class LuckyDrawRandomData
    {
        public int[] brickList;
        public LuckyDrawMerge[][] mergeList;
        public int finalType;
    }

    public class LuckyDrawMerge
    {
        public int[] cancelIndex;
        public int spawnIndex;
        /// <summary>
        /// Set when the spawn part carries '+', as in '0123.1+'.
        /// </summary>
        public bool haveUpgrade;
    }

    public class LDBrickRandomTable
    {
        private const char UPGRADE_CHAR = '+';

        private static char[] SPLITTER1 = { ',' };
        private static char[] SPLITTER2 = { '|' };
        private static char[] SPLITTER3 = { '/' };
        private static char[] SPLITTER4 = { '.' };

        private static List<int> usedNum = new List<int>();
        /// <summary>
        /// Replacement values for low brick digits: slot n holds what digit n becomes.
        /// </summary>
        private static int[] _numReplaceList = new int[4];

        #region 钻石队列

        public static string[] DIAMOND_TABLE_THREE_TIME_DATA =
        {
            "666766555,012.1/678.7|234.3|012.1,8",
            "666765556,012.1/567.7|234.3|012.1,8",
            "766655566,123.2/456.5|234.3|012.1,8",
            "666555766,012.1/345.4|134.3|012.1,8",

            "665556667,234.3/567.6|012.1|012.1,8",
            "655567666,123.2/678.7|012.1|012.1,8",
            "555667666,012.1/678.7|012.1|012.1,8"
        };

        public static string[] DIAMOND_TABLE_FOUR_TIME_DATA =
        {
            "766705500,478.7|456.5|124.2|012.1,8",
            "050506767,024.2|012.1|013.1|012.1,8",
            "775005066,346.4|234.3|234.3|012.1,8",
            "667750050,568.6|456.5|014.1|012.1,8",
            "705050667,135.3|123.2|123.2|012.1,8",
            "000575766,012.1|013.1|034.3|012.1,8",
            "765000567,345.4|234.3|123.2|012.1,8"
        };

        public static string[] DIAMOND_TABLE_WITH_CAT_DATA =
        {
            "966550000,5678.6|345.4|0123.1+,8",

            "906677000,01678.1+|012.1|012.1,8",
            "906607700,01478.1+|012.1|012.1,8",

            "955576666,0123.1+/5678.6|012.1,8",

            "776900067,3456.4+|234.3|0123.1,8",
            "766090067,3456.4+|1234.2|012.1,8"
        };
        #endregion
        #region 金砖队列

        public static string[] GOLD_TABLE_DATA =
        {
           "660005111,234.3/678.7|234.3|012.1,7",
           "000661115,012.1/567.6|034.3|012.1,7",
           "005011166,013.1/456.5|012.1|012.1,7",
           "600051116,123.2/567.6|123.2|012.1,7",
           "000111665,012.1/345.4|014.1|012.1,7",
           "000656111,012.1/678.7|024.2|012.1,7",
           "600061511,123.2/578.7|134.3|012.1,7"
        };


        #endregion
        #region 银砖队列

        public static string[] SILVER_TABLE_DATA =
        {
           "550001115,234.3/567.6|01234.2,6",

           "500055111,123.2/678.7|01234.2,6",
           "005011155,013.1/456.5|01234.2,6",

           "500051115,123.2/567.6|01234.2,6",
           "050011155,023.2/456.5|01234.2,6",
           "005051151,013.1/568.6|01234.2,6",

           "500051511,123.2/578.7|01234.2,6"
        };


        #endregion

        // 根据结果类型随机取得接下来的生成顺序
        public static LuckyDrawRandomData GetARandomData(LuckyDrawBrickType resultType)
        {
            string data;

            switch (resultType)
            {
                case LuckyDrawBrickType.Silver:
                    {
                        data = SILVER_TABLE_DATA[Random.Range(0, SILVER_TABLE_DATA.Length)];
                        break;
                    }
                case LuckyDrawBrickType.Gold:
                    {
                        data = GOLD_TABLE_DATA[Random.Range(0, GOLD_TABLE_DATA.Length)];
                        break;
                    }
                case LuckyDrawBrickType.Diamond:
                    {
                        // One index spans all three diamond tables, so each of the 7 + 7 + 6 = 20
                        // strings is equally likely. For example, i = 15 skips the first 7, fails
                        // 8 < 7 for the second table, and lands at 15 - 14 = 1 in the cat table.
                        int i = Random.Range(0, DIAMOND_TABLE_THREE_TIME_DATA.Length +
                         DIAMOND_TABLE_FOUR_TIME_DATA.Length +
                         DIAMOND_TABLE_WITH_CAT_DATA.Length);
                        if (i < DIAMOND_TABLE_THREE_TIME_DATA.Length)
                        {
                            data = DIAMOND_TABLE_THREE_TIME_DATA[i];
                        }
                        else if (i - DIAMOND_TABLE_THREE_TIME_DATA.Length < DIAMOND_TABLE_FOUR_TIME_DATA.Length)
                        {
                            data = DIAMOND_TABLE_FOUR_TIME_DATA[i - DIAMOND_TABLE_THREE_TIME_DATA.Length];
                        }
                        else
                        {
                            data = DIAMOND_TABLE_WITH_CAT_DATA[
                                i - DIAMOND_TABLE_THREE_TIME_DATA.Length - DIAMOND_TABLE_FOUR_TIME_DATA.Length];
                        }

                        break;
                    }
                // Every other result type, Gray and Bronze included, gets this one fixed string.
                default:
                    {
                        data = "765000567,345.4|234.3|123.2|012.1,8";
                        break;
                    }
            }

            Debug.Log("[LuckyDraw] Random data: " + data);
            return ExtactData(data);
        }

        private static LuckyDrawRandomData ExtactData(string data)
        {
            LuckyDrawRandomData returnData = new LuckyDrawRandomData();

            // Traced with '550001115,234.3/567.6|01234.2,6': the comma split gives bricks
            // '550001115', merges '234.3/567.6|01234.2' and final type '6'. So brickList starts as
            // 5,5,0,0,0,1,1,1,5.
            string[] s1 = data.Split(SPLITTER1);
            returnData.brickList = new int[s1[0].Length];
            for (int i = 0; i < returnData.brickList.Length; i++)
            {
                // Each character minus '0' is clamped into 0..9, so a non-digit becomes 0 or 9
                // instead of failing.
                returnData.brickList[i] = Mathf.Clamp(s1[0][i] - '0', 0, 9);
            }
            RandomReplaceList();
            for (int i = 0; i < returnData.brickList.Length; i++)
            {
                // Values above 4 pass through and lower ones are relabelled. With a replacement
                // table of 3,1,4,2, the example's 0s become 3s and its 1s stay 1s.
                if (returnData.brickList[i] > 4)
                {
                    continue;
                }
                returnData.brickList[i] = _numReplaceList[returnData.brickList[i]];
            }

            returnData.finalType = int.Parse(s1[2]);

            // In the example this gives two groups: the first holds merges 234.3 and 567.6, and
            // the second holds the single merge 01234.2.
            s1 = s1[1].Split(SPLITTER2);
            returnData.mergeList = new LuckyDrawMerge[s1.Length][];
            for (int i = 0; i < s1.Length; i++)
            {
                string[] t = s1[i].Split(SPLITTER3);
                returnData.mergeList[i] = new LuckyDrawMerge[t.Length];

                for (int k = 0; k < t.Length; k++)
                {
                    string[] r = t[k].Split(SPLITTER4);
                    returnData.mergeList[i][k] = new LuckyDrawMerge();
                    returnData.mergeList[i][k].cancelIndex = new int[r[0].Length];

                    // Cancel digits '234' give cancelIndex 2,3,4, and the 3 after the '.' becomes
                    // spawnIndex.
                    for (int b = 0; b < r[0].Length; b++)
                    {
                        returnData.mergeList[i][k].cancelIndex[b] = Mathf.Clamp(r[0][b] - '0', 0, 9);
                    }

                    // For '1+', the '+' is found at index 1 and Remove cuts from there to the end,
                    // leaving '1' for int.Parse. A malformed spawn part makes int.Parse throw.
                    int upgradeIndex = r[1].IndexOf(UPGRADE_CHAR);
                    if (upgradeIndex != -1)
                    {
                        returnData.mergeList[i][k].haveUpgrade = true;
                        r[1] = r[1].Remove(upgradeIndex);
                    }

                    returnData.mergeList[i][k].spawnIndex = int.Parse(r[1]);
                }
            }

            return returnData;
        }

        /// <summary>
        /// Stars 1 and 2 give Gray, 3 gives Bronze, 4 Silver, 5 Gold, and 6 and 7 Diamond. Anything
        /// else falls back to Gray.
        /// </summary>
        public static LuckyDrawBrickType GetBrickTypeFromStar(int star)
        {
            switch (star)
            {
                case 1:
                case 2:
                    return LuckyDrawBrickType.Gray;
                case 3:
                    return LuckyDrawBrickType.Bronze;
                case 4:
                    return LuckyDrawBrickType.Silver;
                case 5:
                    return LuckyDrawBrickType.Gold;
                case 6:
                case 7:
                    return LuckyDrawBrickType.Diamond;
                default:
                    return LuckyDrawBrickType.Gray;
            }
        }

        /// <summary>
        /// Random.Range(1, 5) yields 1 to 4, and a value is redrawn until it is unused. So the four
        /// slots always form a permutation of 1..4, and a relabelled digit is never 0.
        /// </summary>
        private static void RandomReplaceList()
        {
            usedNum.Clear();
            int n;

            for (int i = 0; i < _numReplaceList.Length; i++)
            {
                do
                {
                    n = Random.Range(1, 5);
                }
                while (usedNum.Contains(n));

                _numReplaceList[i] = n;
                usedNum.Add(n);
            }
        }
    }
}

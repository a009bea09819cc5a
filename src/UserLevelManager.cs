/*
 * Builds the level curve once, on first use: level n spans 100 × n exp and starts at the sum of
 * all earlier spans. Entries run from 1 to one past the max level, which is the settings value
 * when it is above 99 and 99 otherwise. A level missing from the table reads as level 1.
 */
using System.Collections.Generic;

// The server sends no level table; the server stand-in uses this curve too.
public static class UserLevelManager
{
	public class LevelData
	{
		public int level;
		public int sumUpExp;
		public int nextLvExp;

		public int nextLvExpSumUp
		{
			get { return sumUpExp + nextLvExp; }
		}
	}

	private static Dictionary<int, LevelData> _levelDataDic;

	public static Dictionary<int, LevelData> levelDataDic
	{
		get
		{
			if (_levelDataDic == null)
			{
				int maxLevel = YPData.globalSettings != null && YPData.globalSettings.maxLevel > 99 ? YPData.globalSettings.maxLevel : 99;
				_levelDataDic = new Dictionary<int, LevelData>();
				int sum = 0;
				// Level 1 starts at 0 and spans 100, level 2 starts at 100 and spans 200, and
				// level 3 starts at 300.
				for (int lv = 1; lv <= maxLevel + 1; lv++)
				{
					_levelDataDic.Add(lv, new LevelData { level = lv, sumUpExp = sum, nextLvExp = 100 * lv });
					sum += 100 * lv;
				}
			}
			return _levelDataDic;
		}
	}

	public static LevelData GetLevelData(int level)
	{
		LevelData data;
		return levelDataDic.TryGetValue(level, out data) ? data : levelDataDic[1];
	}

	public static LevelData userLevel
	{
		get { return GetLevelData(YPData.userData.lv); }
	}
}

using System.Collections.Generic;

// The player's level table. The server sends level and exp but no table; this project's curve
// (the server stand-in uses the same): level n needs 100 * n exp to reach level n + 1.
public static class UserLevelManager
{
	public class LevelData
	{
		public int level;
		// Total exp at which this level starts.
		public int sumUpExp;
		// Exp from this level to the next.
		public int nextLvExp;

		// Total exp at which the next level starts.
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

	// The signed-in player's level.
	public static LevelData userLevel
	{
		get { return GetLevelData(YPData.userData.lv); }
	}
}

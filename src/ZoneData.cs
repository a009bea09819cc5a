using System.Collections.Generic;

// A zone of the world map (ids 0..8) and its stages.
[System.Serializable]
public class ZoneData
{
	public int zoneId;
	public string zoneName;
	public bool isUnlock;
	public List<ZoneLevelData> levelList = new List<ZoneLevelData>();

	public bool isEnable
	{
		get { return levelList.Exists(level => level.isEnable); }
	}
}

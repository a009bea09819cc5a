/*
 * A zone counts as enabled when any of its stages is enabled.
 */
using System.Collections.Generic;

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

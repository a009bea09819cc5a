using System.Collections.Generic;

// A stage of a zone (the server's stage data) and its floors.
[System.Serializable]
public class ZoneLevelData
{
	public int zoneLevelId;
	public int zoneId;
	public string zoneLevelName;
	public int sceneId;
	public StageType stageType;
	public StageBrickType stageBrickType;
	public int startDate;
	public int endDate;
	public int dailyLimit;
	public int displayOrder;
	public int prevZoneLevelId;
	public int nextZoneLevelId;
	public int typeValue;
	public List<FloorData> floorList = new List<FloorData>();

	// Closed, hidden-by-server and testing stages (except for testers) are not shown.
	public bool isEnable
	{
		get
		{
			if (stageType == StageType.NONE || stageType == StageType.CLOSED || floorList.Count == 0)
				return false;
			return stageType != StageType.TESTING || YPData.userData.isTestingUser;
		}
	}

	// Locked stage types wait for the server to unlock them; any stage waits for its previous stage to be cleared.
	public bool isLocked
	{
		get
		{
			if ((stageType == StageType.LOCKED_ONEOFF || stageType == StageType.LOCKED_WEEKLY || stageType == StageType.UNLOCK_BY_CONDITION)
				&& !YPData.floors.unlockedFloorIdList.Contains(zoneLevelId))
				return true;
			return prevZoneLevelId > 0 && YPData.floors.zoneLevelDic.ContainsKey(prevZoneLevelId) && !YPData.floors.completedStageIdList.Contains(prevZoneLevelId);
		}
	}

	public bool isNew
	{
		get { return !YPData.floors.completedStageIdList.Contains(zoneLevelId); }
	}

	// startDate/endDate are server timestamps, 0 for none.
	public bool isInTimeRange()
	{
		long now = ServerTime.getCurrentTimeStamp();
		return (startDate == 0 || now >= startDate) && (endDate == 0 || now < endDate);
	}
}

/*
 * Holds one stage's settings and floors, and derives enabled, locked and new state from its stage
 * type and YPData's progress lists.
 */
using System.Collections.Generic;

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

	public bool isEnable
	{
		get
		{
			if (stageType == StageType.NONE || stageType == StageType.CLOSED || floorList.Count == 0)
				return false;
			return stageType != StageType.TESTING || YPData.userData.isTestingUser;
		}
	}

	public bool isLocked
	{
		get
		{
			// A stage is locked in two cases. A lock-type stage is locked while its own id is
			// absent from unlockedFloorIdList. Any stage is locked while its known previous stage
			// is not completed; a prevZoneLevelId of 0, or one missing from zoneLevelDic, adds no
			// prerequisite.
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

	// server timestamps, 0 for none
	public bool isInTimeRange()
	{
		long now = ServerTime.getCurrentTimeStamp();
		// The start is inclusive and the end exclusive. With start 100 and end 200, a time of 199
		// is in range and 200 is not.
		return (startDate == 0 || now >= startDate) && (endDate == 0 || now < endDate);
	}
}

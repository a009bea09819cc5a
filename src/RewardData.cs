using System.Collections.Generic;

/// <summary>
/// One flat record serves plain, multi-up and mission rewards, so many fields apply only to some
/// reward categories.
/// </summary>
[System.Serializable]
public class RewardData
{
    public RewardCategory category;
    public int rewardId;      // 미션보상의 리워드 id, 혹시 몰라서 미션보상id 컬럼 하나 더 생성해둠
    public int missionRewardId;
    public int displayOrder;  // 몇번째 보상인지
    public int groupDisplayOrder; // 묶음 리워드 내 순서
    public int amount;
    /// <summary>
    /// Keys and values are read by whoever builds multi-up rewards; this class sets neither.
    /// </summary>
    public Dictionary<int, string> multi_rewardDict; // 멀티업 보상생성
    public string monsterID;
    public int l2dID;
    public string rewardName;
    public bool isMultiple;
    public RewardType rewardType; //반복보상
    public int groupID;   //그룹 ID 각 일일 미션 타입별일 때, 그 타입 내에서 반복되도 ID가 같아야함 일일미션 보상은 0
    public int missionLevel;
    public string groupTitle;
    public int targetRewardValue; //미션보상의 보상 조건값
    public int currentRewardValue; //미션보상의 보상 진행값
    public int startTimestamp; //미션 시작일
    public int endTimestamp;  //미션 종료일
    public bool isCompleted;
    public bool isClaimed;
    public bool isFilter; //필터용
    public long rewardTimestamp; // 미션보상으로 들어 왔을때  증가시킴 누적시
   
}

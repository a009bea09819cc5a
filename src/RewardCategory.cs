// A row of the reward page: a mission's prize or a gift of the reward box (the list's bonusReward).
public enum RewardCategory
{
	MissionReward, BonusReward,
}

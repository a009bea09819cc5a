public enum RewardCategory
{
	MissionReward,
}

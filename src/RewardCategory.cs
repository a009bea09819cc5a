/// <summary>
/// Two reward categories, numbered 0 and 1 in declaration order.
/// </summary>
public enum RewardCategory
{
	MissionReward, BonusReward,
}

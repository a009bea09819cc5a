/// <summary>
/// Reward view enum whose only member, BonusPage, equals zero.
/// </summary>
public enum RewardView
{
	BonusPage,
}

/// <summary>
/// Seven reward kinds, numbered from zero in declaration order.
/// </summary>
public enum RewardType
{
	Stamina, Card, Summon, Series, MultipleType, Gold, MagicStone,
}

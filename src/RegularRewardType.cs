// The server sends the number or the name.
public enum RegularRewardType
{
	ITEM, MONEY, FRIEND_POINT, MONSTER, MONSTER_RANDOM, DIAMOND, NO_REWARD, NO_PREVIEW,
}

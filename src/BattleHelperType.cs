// The server sends the number (friendType).
public enum BattleHelperType
{
	Friend, FacebookAndFriend, Facebook, Adventurer, Player,
}

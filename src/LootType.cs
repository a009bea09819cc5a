// The server sends the number.
public enum LootType
{
	Coin = 0, Card = 2, Item = 4, Count,
}

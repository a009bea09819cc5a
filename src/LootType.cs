// The server's drop type: APIReturnProcessHelper reads an id for 2 and 4 (card, item) and none for 0 and 1.
// Count means no loot.
public enum LootType
{
	Coin = 0, Card = 2, Item = 4, Count,
}

// The server sends the number (lucky draw machine type).
public enum LuckyDrawType
{
	Diamond, FriendPoint, Item,
}

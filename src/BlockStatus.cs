// Stored in Restore data as a number.
public enum BlockStatus
{
	Normal, Bomb,
}

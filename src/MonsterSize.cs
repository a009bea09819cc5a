// The server sends the number (enemy size).
public enum MonsterSize
{
	Size2x3, Size3x4, Size4x4,
}

/// <summary>
/// Has a single member, NORMAL, whose underlying value is zero.
/// </summary>
public enum RareType
{
	NORMAL,
}

/// <summary>
/// Lists five reward status values, with TimeToGet first as the zero default.
/// </summary>
public enum L2DRegularRewardStatus
{
	TimeToGet, Hours, Minutes, Seconds, Incomplete,
}

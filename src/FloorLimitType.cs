// The server sends the number.
public enum FloorLimitType
{
	/// <summary>
	/// Numbered 0 to 3 in order. Reordering changes what server values mean.
	/// </summary>
	DiamondUse, TimeLimit, TimeRoundLimit, TurnLimit,
}

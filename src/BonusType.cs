// Stored in Restore data as a number.
public enum BonusType
{
	None,
}

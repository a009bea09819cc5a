// Skill params from the server carry the number.
public enum BuffTime
{
	Round, Time, Permanent,
}

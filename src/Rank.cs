// Stored in Restore data as a number.
public enum Rank
{
	F, E, D, C, B, A, S,
}

// Parsed by name from floor data.
public enum FloorBufferType
{
	/// <summary>
	/// Names must match the floor data spelling. Renaming one breaks its parsing.
	/// </summary>
	Attack, Hp, Recover,
}

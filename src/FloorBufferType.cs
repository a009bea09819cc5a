// Parsed by name from floor data; no value is named in the code (names follow BuffState.FloorBuff*).
public enum FloorBufferType
{
	Attack, Hp, Recover,
}

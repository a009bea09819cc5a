// The server sends the number.
public enum GrowthType
{
	Early, Linear, Late,
}

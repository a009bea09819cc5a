/// <summary>
/// Horizontal is 0 and the default; Vertical is 1.
/// </summary>
public enum UIDirection
{
	Horizontal, Vertical,
}

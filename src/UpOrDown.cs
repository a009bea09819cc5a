/// <summary>
/// Up is 0 and the default; Down is 1.
/// </summary>
public enum UpOrDown
{
	Up, Down,
}

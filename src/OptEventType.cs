/// <summary>
/// Option event kinds; NULL is the first member, value zero.
/// </summary>
public enum OptEventType
{
	NULL, FunctionButton,
}

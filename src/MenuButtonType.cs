/// <summary>
/// Lists four kinds of menu button, numbered from zero.
/// </summary>
public enum MenuButtonType
{
	Card, HelperOption, Normal, FloorOption,
}

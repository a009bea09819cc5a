/// <summary>
/// Lists the button kinds. Monster is 0, so it is the default value.
/// </summary>
public enum CardButtonType
{
	Monster, Empty, Remove, ListView, HelperMonster, SelectMonster, Add, Unknown,
}

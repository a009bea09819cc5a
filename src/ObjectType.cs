/// <summary>
/// Object type identifiers; dNewCardIcon is the only member, value zero.
/// </summary>
public enum ObjectType
{
	dNewCardIcon,
}

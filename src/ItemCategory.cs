/// <summary>
/// Lists the three item categories an item can belong to.
/// </summary>
public enum ItemCategory
{
	FRAGMENT, CONSUME, PROPS,
}

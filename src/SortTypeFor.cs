/// <summary>
/// Five sort contexts, numbered 0 to 4 in declaration order.
/// </summary>
public enum SortTypeFor
{
	Inventory, Mail, TeamEdit, InventoryUpgrade, ChooseHelper,
}

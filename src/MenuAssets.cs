/// <summary>
/// Maps three menu kinds onto MenuContent page values.
/// </summary>
public class MenuAssets
{
	public enum MenuType
	{
		Inventory = (int)MenuContent.SettingMenu2,
		Language = (int)MenuContent.Social6,
		Credit = (int)MenuContent.Credits,
	}
}

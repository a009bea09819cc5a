// The setting menu's entries, cast to int for MenuController.ShiftMiddleContent: the values are the
// MenuContent numbers of their pages (preferences, language list, credits).
public class MenuAssets
{
	public enum MenuType
	{
		Inventory = (int)MenuContent.SettingMenu2,
		Language = (int)MenuContent.Social6,
		Credit = (int)MenuContent.Credits,
	}
}

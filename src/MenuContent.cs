/// <summary>
/// Identifies each page that MenuController can show. The values are explicit because they are cast
/// to and from int, reused by other enums, and turned into sort-preference key names through
/// ToString.
/// </summary>
public enum MenuContent
{
	/// <summary>
	/// None is -1, which is below every real page value.
	/// </summary>
	None = -1,
	Team1 = 0, Inventory1 = 1, Quest3 = 2, Quest1 = 3, Quest2 = 4, Shop1 = 5, Social1 = 6,
	Quest4 = 7, Quest5 = 8, Quest6 = 9, Team2 = 10, Team3 = 11, SettingMenu1 = 12, SettingMenu2 = 13,
	Shop2 = 14, Shop3 = 15, Shop4 = 16, Inventory2 = 17, Inventory3 = 18, Inventory4 = 19,
	Inventory5 = 20, Inventory6 = 21, ChangeHelper = 22, RewardPage = 23, Result1 = 24, Result2 = 25,
	DrawCard1 = 26, DrawCard2 = 27, Social4 = 28, Social2 = 29, Social8 = 30, Social3 = 31,
	Social5 = 32, Social9 = 33, DrawCardEndResult = 34, FriendRequest = 35, Inventory7 = 36,
	Inventory8 = 37, Inventory9 = 38, Shop5 = 39, Social6 = 40, Social11 = 41, Social7 = 42,
	MailBox = 43, MailContent = 44, Social12 = 45, GameInfo = 46, ContactUs = 47, Credits = 48,
	ContactUs2 = 49, Social10 = 50, Quest7 = 51, _subInfoDepth1 = 52, Start = 53, _subInfoDepth2 = 54,
	Social13 = 55,
}

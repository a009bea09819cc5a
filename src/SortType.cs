// Saved as a number in player prefs.
public enum SortType
{
	Element, Race, Life, Attack, Recover, Rare, CreatedTime, Favor, MonsterId, CanEvol, TeamCost,
	UsedTime, UpgradeExp, SellPrice, AmplifyPoint, MailSendTime, CanUpgrade, LoginTime, FacebookFriend,
}

// Inventory pages opened by number through MenuController.ShiftMiddleContent: each is the MenuContent
// number of its page (the team page, the upgrade material choice, the sell page, the handbook).
public class GamePage
{
	public const int TeamPage = (int)MenuContent.Team1;
	public const int UpgradeMonsterSelectionPage = (int)MenuContent.Inventory3;
	public const int SellCardPage = (int)MenuContent.Inventory7;
	public const int HandbookPage = (int)MenuContent.Inventory8;
}

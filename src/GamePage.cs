/// <summary>
/// Exposes selected MenuContent values as int constants for code that works with plain ints.
/// </summary>
public class GamePage
{
	public const int TeamPage = (int)MenuContent.Team1;
	public const int UpgradeMonsterSelectionPage = (int)MenuContent.Inventory3;
	public const int SellCardPage = (int)MenuContent.Inventory7;
	public const int HandbookPage = (int)MenuContent.Inventory8;
}

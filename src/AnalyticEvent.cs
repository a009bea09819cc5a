/// <summary>
/// Categories of diamond spending, used as part of the logged event name.
/// </summary>
public static class AnalyticEvent
{
	public enum DiamondUseEvent { LuckyDraw, ExtendFrd, ExtendInventory, RestoreStamina, Retrieve }
}

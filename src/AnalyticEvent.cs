// Names of the analytics events that carry a value (AnalyticsManager.DiamondUseEventLog).
public static class AnalyticEvent
{
	public enum DiamondUseEvent { LuckyDraw, ExtendFrd, ExtendInventory, RestoreStamina, Retrieve }
}

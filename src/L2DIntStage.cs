/// <summary>
/// Lists the six stage names that L2DIntStageConverter parses from text.
/// </summary>
public enum L2DIntStage
{
	QnA, ItemSystem, RegularReward, Tutorial, Closing, DailyVoice,
}

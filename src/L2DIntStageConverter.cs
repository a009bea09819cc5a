/*
 * Parses a stage name exactly, case included; on failure it sets QnA and returns false.
 */
using System;

public static class L2DIntStageConverter
{
	public static bool TryParse(string value, out L2DIntStage stage)
	{
		if (Enum.IsDefined(typeof(L2DIntStage), value))
		{
			stage = (L2DIntStage)Enum.Parse(typeof(L2DIntStage), value);
			return true;
		}
		stage = L2DIntStage.QnA;
		return false;
	}
}

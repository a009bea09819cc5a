/*
 * Dialog data for battle rewards; the constructor fixes its dialog type.
 */
using System.Collections.Generic;

public class BattleRewardDialogData : BaseDialogData
{
	public BattleRewardDialogData()
	{
		type = DialogType.BattleRewardDialog;
	}
	public List<int> cardRarityList;

	public Dictionary<int, int> itemDic;
}

using System.Collections.Generic;

// The battle's rewards (BattleRewardDialog): the rarity of each card won and the items won (item id -> count).
public class BattleRewardDialogData : BaseDialogData
{
	public BattleRewardDialogData()
	{
		type = DialogType.BattleRewardDialog;
	}
	public List<int> cardRarityList;

	public Dictionary<int, int> itemDic;
}

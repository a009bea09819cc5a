// LD_MergeBrick1..4 stay consecutive: the lucky draw adds its step to LD_MergeBrick1.
public enum SFXUI
{
	/// <summary>
	/// Members count from zero in declaration order, so Click is 0 and LD_MergeBrick1 is 9, and
	/// LD_MergeBrick1 + 2 gives 11, LD_MergeBrick3. Inserting or removing any member shifts every
	/// later value and any number that points at them; appending after FlashToCard keeps them.
	/// </summary>
	Click, CountNumber, Cancel, FlipHeroSound, missionCompleteEffect, RewardCardChargeSound,
	levelup_clear, ShowCardIcon, LD_ClickBrick, LD_MergeBrick1, LD_MergeBrick2, LD_MergeBrick3,
	LD_MergeBrick4, rarity_common, rarity_common_final, lvMaxEffect, stageUnlockEffect, skillUpEffect,
	SellCard, BattleResultClearWord, BattleResultClearEffect, TGS_RankPerfect, TGS_RankGreat,
	TGS_RankGood, rewardStoneEffect, upgrade_Collect, upgrade_Effect, upgrade_Word_Success,
	upgrade_Word_Amazing, upgrade_Word_Perfect, upgrade_FinalSuccess, upgrade_FinalAmazing,
	upgrade_FinalPerfect, upgrade_CardUp, rewardItemBagffect, characterLevelUpEffect,
	rewardFriendSlotEffect, rewardCoinEffect, rewardFriendPointEffect, rewardMItemEffect,
	skillMaxEffect, ShowDialog, evol_Start, evol_Appear, evol_ChangeChar, evol_Fly, evol_Final,
	CloseGate, OpenGateVertical, OpenGate, rewardStaminaEffect, rarity_rare, rarity_heroic,
	rarity_epic, rarity_legendary, rarity_rare_final, rarity_heroic_final, rarity_epic_final,
	rarity_legendary_final, stageCompleteEffect, LD_StartLuckyDraw, LD_FriendPointStart,
	LD_RotateTurnTable, LD_FriendPointShowBrick, LD_ShowAllBrick, FlashToCard,
}

/// <summary>
/// States of the battle result display, from Init to ShowButton, numbered implicitly from zero.
/// </summary>
public enum BattleResultState
{
	Init, ShowCoinGain, ShowExpGain, ShowHighestDmg, ShowHighestCombo, ShowHighestChain,
	ShowCharacterLevelUp, ShowLevelUp, ShowLevelUpAnimation, ShowStageCompleteAnimation, ShowCard,
	ShowRank, ShowFiniteCycle, ShowMissionComplete, ShowUnlockStage, AddFriend, ShowButton,
}

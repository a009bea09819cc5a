/// <summary>
/// Names dialog kinds. Values follow declaration order, so SmallDialog is 0 and LoadingDialog is 4,
/// which differs from LoadingDialog's value in DialogTypeDetail.
/// </summary>
public enum DialogType
{
	SmallDialog, SmallIconDialog, SmallInputDialog, ThreeButtonDialog, LoadingDialog, DownloadDialog,
	DownloadWithBannerDialog, NewCardDialog, NewCardDialogSP, RewardGoldDialog, RewardStoneDialog,
	RewardStaminaDialog, RewardFriendDialog, RewardFriendSlotDialog, RewardInventoryDialog,
	RewardL2DItemDialog, RewardPresentDialog, SkillUpDialog, SkillMaxDialog, CharacterMaxDialog,
	CharacterLevelUpDialog, StageUnlockDialog, StageCompleteDialog, MissionCompleteDialog,
	FriendRequestDialog, DecomposeDialog, RegisterDialog, BagFullDialog, BattleRewardDialog, SettingsDialog,
}

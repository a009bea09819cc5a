/// <summary>
/// Names dialogs by purpose, as a finer list than DialogType that shares many member names. The two
/// enums are separate types with different numbering, so casting one to the other through int does
/// not keep the name: LoadingDialog is 0 here but 4 in DialogType.
/// </summary>
public enum DialogTypeDetail
{
	LoadingDialog, MessageSmallDialog, ConfirmFriendDrawCardDialog, RetryNetworkDialog, RegisterDialog,
	DirectLoginAccountSelectDialog, CustomSmallDialog, QuitGameDialog, InputDialog,
	RewardPresentDialog, AddInventorySlotDialog, AddFriendSlotDialog, GetRewardDialog,
	RestoreStaminaDialog, MessageThreeButtonDialog, CustomSimpleDialog, RestoreDialog, LoginKickDialog,
	GotKickedDialog, GameResetDialog, AppRestartDialog, NotEnoughFriendPointDialog,
	NoFriendRequestDialog, ConfirmRestoreStaminaDialog, ConfirmPurchaseDiamondDialog,
	ConfirmDrawMagicCardDialog, BagFullDialog, FriendApplicationDialog, CustomFriendRequestDialog,
	DecomposeDialog, RewardFriendDialog, RewardFriendSlotDialog, RewardGoldDialog,
	RewardInventoryDialog, RewardStoneDialog, RewardStaminaDialog, RewardL2DItemDialog, NewCardDialog,
	CharacterMaxDialog, SkillMaxDialog, SkillUpDialog, StageUnlockDialog, BattleRewardDialog,
	RestoreSoulDialog, ConnectionErrorDialog, ConfirmRestoreMultiplayPointDialog, DownloadDialog,
	DownloadWithBannerDialog, SettingsDialog, NewCardDialogSP, CharacterLevelUpDialog,
	StageCompleteDialog, MissionCompleteDialog,
}

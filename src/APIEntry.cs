/// <summary>
/// Defines a fixed catalogue of API endpoints, each pairing a config item from APIConfig.Entry with
/// the response type expected for it. The constructor is private, so instances are created only
/// inside this class, here as the public static readonly fields, and callers pick an endpoint by
/// naming its field. A caller reads item for the endpoint settings and type for the paired response
/// type, which in every entry is ReturnJSONData.BaseData or another type nested in ReturnJSONData.
/// ToString turns an entry into text from its item's category and suffix.
/// </summary>
public class APIEntry {
	/// <summary>
	/// Private, so the static readonly fields below are the only instances; each one binds exactly
	/// one config item to one response type.
	/// </summary>
	private APIEntry(APIConfig.Entry.EntryItem entry, System.Type type) {
		item = entry;
		_reponseType = type;
	}

	/// <summary>
	/// Readonly, so the endpoint settings are fixed at construction; ToString reads its category
	/// and suffix.
	/// </summary>
	public readonly APIConfig.Entry.EntryItem item;
	private readonly string _basepath;
	/// <summary>
	/// Set once in the constructor and exposed only through the type property.
	/// </summary>
	private readonly System.Type _reponseType;

	/// <summary>
	/// Read-only view of the response type; it cannot change after construction because the backing
	/// field is readonly.
	/// </summary>
	public System.Type type {
		get {
			return _reponseType;
		}
	}

	/// <summary>
	/// Static initializers run once, in declaration order, before APIEntry is first used; each one
	/// reads its APIConfig.Entry value at that moment.
	/// </summary>
	public static readonly APIEntry apiConfig = new APIEntry (APIConfig.Entry.config, typeof(ReturnJSONData.ConfigData));
	public static readonly APIEntry apiBundleCheck = new APIEntry (APIConfig.Entry.bundleCheck, typeof(ReturnJSONData.AssetBundleCheckData));
	
	/// <summary>
	/// Bind and rebind are separate entries with separate response types, BindData and RebindData.
	/// </summary>
	public static readonly APIEntry apiBind = new APIEntry (APIConfig.Entry.bind, typeof(ReturnJSONData.BindData));
	public static readonly APIEntry apiRebind = new APIEntry(APIConfig.Entry.rebind, typeof(ReturnJSONData.RebindData));
	
	public static readonly APIEntry apiUserCheckExist = new APIEntry(APIConfig.Entry.checkExist, typeof(ReturnJSONData.CheckExistData));
	/// <summary>
	/// Register and login both declare LoginData, so one handler written for that type can serve
	/// either reply.
	/// </summary>
	public static readonly APIEntry apiRegister = new APIEntry(APIConfig.Entry.register, typeof(ReturnJSONData.LoginData));
	public static readonly APIEntry apiLogin = new APIEntry(APIConfig.Entry.login, typeof(ReturnJSONData.LoginData));
	public static readonly APIEntry apiUserSync = new APIEntry(APIConfig.Entry.sync, typeof(ReturnJSONData.UserSyncData));
	public static readonly APIEntry apiUserSearch = new APIEntry(APIConfig.Entry.search, typeof(ReturnJSONData.UserSearchData));
	/// <summary>
	/// From here many user actions declare UserSyncData, so one handler for that type can process
	/// any of their replies; the type alone does not show which call produced a reply.
	/// </summary>
	public static readonly APIEntry apiUserTeamSave = new APIEntry(APIConfig.Entry.teamSave, typeof(ReturnJSONData.UserSyncData));
	public static readonly APIEntry apiUserHelperSet = new APIEntry(APIConfig.Entry.helperSet, typeof(ReturnJSONData.UserSyncData));
	public static readonly APIEntry apiUserChangeName = new APIEntry(APIConfig.Entry.changeName, typeof(ReturnJSONData.UserSyncData));
	public static readonly APIEntry apiUserChangeLanguage = new APIEntry(APIConfig.Entry.changeLanguage, typeof(ReturnJSONData.UserSyncData));
	public static readonly APIEntry apiUserChangeCaption = new APIEntry(APIConfig.Entry.changeCaption, typeof(ReturnJSONData.UserSyncData));
	public static readonly APIEntry apiUserPortfolio = new APIEntry(APIConfig.Entry.portfolio, typeof(ReturnJSONData.UserPortfolioData));
	public static readonly APIEntry apiFriendPortfolio = new APIEntry(APIConfig.Entry.friendPortfolio, typeof(ReturnJSONData.FriendPortfolioData));

	public static readonly APIEntry apiUserDiamondRestoreStamina = new APIEntry(APIConfig.Entry.diamondRestoreStamina, typeof(ReturnJSONData.UserSyncData));
	public static readonly APIEntry apiUserDiamondExtendFriend = new APIEntry(APIConfig.Entry.diamondExtendFriend, typeof(ReturnJSONData.UserSyncData));
	public static readonly APIEntry apiUserDiamondExtendInventory = new APIEntry(APIConfig.Entry.diamondExtendInventory, typeof(ReturnJSONData.UserSyncData));

	/// <summary>
	/// Friend-point, diamond and item draws all map to DrawCardData, so their replies share one
	/// shape.
	/// </summary>
	public static readonly APIEntry apiUserFriendPointDraw = new APIEntry(APIConfig.Entry.friendPointDraw, typeof(ReturnJSONData.DrawCardData));
	public static readonly APIEntry apiUserDiamondDraw = new APIEntry(APIConfig.Entry.diamondDraw, typeof(ReturnJSONData.DrawCardData));
	public static readonly APIEntry apiUserItemDraw = new APIEntry(APIConfig.Entry.itemDraw, typeof(ReturnJSONData.DrawCardData));

	public static readonly APIEntry apiUserDiamondList = new APIEntry(APIConfig.Entry.diamondList, typeof(ReturnJSONData.DiamondListData));
	public static readonly APIEntry apiUserDiamondPurchase = new APIEntry(APIConfig.Entry.diamondPurchase, typeof(ReturnJSONData.DiamondPurchaseData));

	/// <summary>
	/// rewardClaim, rewardClaimAll and rewardRedeem all map to RewardClaimData, while
	/// missionRewardClaim maps to MissionRewardListData instead.
	/// </summary>
	public static readonly APIEntry apiUserRewardList = new APIEntry(APIConfig.Entry.rewardList, typeof(ReturnJSONData.RewardListData));
	public static readonly APIEntry apiUserRewardClaim = new APIEntry(APIConfig.Entry.rewardClaim, typeof(ReturnJSONData.RewardClaimData));
	public static readonly APIEntry apiUserRewardClaimAll = new APIEntry(APIConfig.Entry.rewardClaimAll, typeof(ReturnJSONData.RewardClaimData));
	public static readonly APIEntry apiUserMissionRewardClaim = new APIEntry(APIConfig.Entry.missionRewardClaim, typeof(ReturnJSONData.MissionRewardListData));
	public static readonly APIEntry apiUserRewardRedeem= new APIEntry(APIConfig.Entry.rewardRedeem, typeof(ReturnJSONData.RewardClaimData));

	public static readonly APIEntry apiDataMonsters = new APIEntry(APIConfig.Entry.monsterData, typeof(ReturnJSONData.MonstersData));
	public static readonly APIEntry apiDataFloors = new APIEntry(APIConfig.Entry.floorData, typeof(ReturnJSONData.FloorsData));
	public static readonly APIEntry apiDataCaptcha = new APIEntry(APIConfig.Entry.captchaData, typeof(ReturnJSONData.CaptchaData));

	public static readonly APIEntry apiImageUpload = new APIEntry(APIConfig.Entry.imageUpload, typeof(ReturnJSONData.ImageUploadData));

	/// <summary>
	/// floorChooseHelper declares FriendListData, the same type as the friend list entries further
	/// down, not a floor-specific type.
	/// </summary>
	public static readonly APIEntry apiFloorChooseHelper = new APIEntry(APIConfig.Entry.floorChooseHelper, typeof(ReturnJSONData.FriendListData));
	public static readonly APIEntry apiFloorEnter = new APIEntry(APIConfig.Entry.floorEnter, typeof(ReturnJSONData.FloorEnterReturnData));
	public static readonly APIEntry apiFloorComplete = new APIEntry(APIConfig.Entry.floorComplete, typeof(ReturnJSONData.FloorEndReturnData));
	/// <summary>
	/// Failing and retrying a floor give UserSyncData, unlike floorEnter and floorComplete, which
	/// have their own types.
	/// </summary>
	public static readonly APIEntry apiFloorFail = new APIEntry(APIConfig.Entry.floorFail, typeof(ReturnJSONData.UserSyncData));
	public static readonly APIEntry apiFloorRetry = new APIEntry (APIConfig.Entry.floorRetry, typeof(ReturnJSONData.UserSyncData));

	public static readonly APIEntry apiLeaderBoard = new APIEntry(APIConfig.Entry.leaderboard, typeof(ReturnJSONData.LeaderBoardData));

	/// <summary>
	/// Declares ReturnJSONData.BaseData itself rather than a more specific type, so only the fields
	/// of BaseData are described for this reply.
	/// </summary>
	public static readonly APIEntry apiFloorVideo = new APIEntry(APIConfig.Entry.floorVideo, typeof(ReturnJSONData.BaseData));

	public static readonly APIEntry apiCardMerge = new APIEntry(APIConfig.Entry.cardMerge, typeof(ReturnJSONData.CardMergeData));
	public static readonly APIEntry apiCardEvolve = new APIEntry(APIConfig.Entry.cardEvolve, typeof(ReturnJSONData.CardEvolveData));
	public static readonly APIEntry apiCardSell = new APIEntry(APIConfig.Entry.cardSell, typeof(ReturnJSONData.CardSellData));
	public static readonly APIEntry apiCardCharge = new APIEntry(APIConfig.Entry.cardCharge, typeof(ReturnJSONData.CardChargeData));
	public static readonly APIEntry apiCardSetTopFav = new APIEntry(APIConfig.Entry.cardSetTopFav, typeof(ReturnJSONData.UserSyncData));
	public static readonly APIEntry apiCardAmplify = new APIEntry(APIConfig.Entry.cardAmplify, typeof(ReturnJSONData.UserSyncData));

	/// <summary>
	/// The friend request entries mix types: send and removeAll declare UserSyncData, while list,
	/// accept, acceptAll and remove declare FriendListData.
	/// </summary>
	public static readonly APIEntry apiFriendRequestSend = new APIEntry(APIConfig.Entry.friendRequestSend, typeof(ReturnJSONData.UserSyncData));
	public static readonly APIEntry apiFriendRequestList = new APIEntry(APIConfig.Entry.getFriendRequestList, typeof(ReturnJSONData.FriendListData));
	public static readonly APIEntry apiFriendRequestAccept = new APIEntry(APIConfig.Entry.friendRequestAccept, typeof(ReturnJSONData.FriendListData));
	public static readonly APIEntry apiFriendRequestAcceptAll = new APIEntry(APIConfig.Entry.friendRequestAcceptAll, typeof(ReturnJSONData.FriendListData));
	public static readonly APIEntry apiFriendRequestRemove = new APIEntry(APIConfig.Entry.friendRequestRemove, typeof(ReturnJSONData.FriendListData));
	public static readonly APIEntry apiFriendRequestRemoveAll = new APIEntry(APIConfig.Entry.friendRequestRemoveAll, typeof(ReturnJSONData.UserSyncData));
	public static readonly APIEntry apiFriendList = new APIEntry(APIConfig.Entry.getFriendList, typeof(ReturnJSONData.FriendListData));
	public static readonly APIEntry apiFriendRemove = new APIEntry(APIConfig.Entry.friendRemove, typeof(ReturnJSONData.FriendListData));

	/// <summary>
	/// Each social mail entry has its own type: mailbox, sent message and read message content.
	/// </summary>
	public static readonly APIEntry apiSocialMailBox = new APIEntry(APIConfig.Entry.socialMailBox, typeof(ReturnJSONData.SocialMailBoxData));
	public static readonly APIEntry apiSocialSendMsg = new APIEntry(APIConfig.Entry.socialSendMsg, typeof(ReturnJSONData.SocialMailSendMsgData));
	public static readonly APIEntry apiSocialReadMsg = new APIEntry(APIConfig.Entry.socialReadMsg, typeof(ReturnJSONData.SocialMailContentData));

	/// <summary>
	/// Preference settings and the contact report also map to UserSyncData.
	/// </summary>
	public static readonly APIEntry apiPreferenceSetting = new APIEntry(APIConfig.Entry.preference, typeof(ReturnJSONData.UserSyncData));

	public static readonly APIEntry apiContactUsReport = new APIEntry(APIConfig.Entry.csReport, typeof(ReturnJSONData.UserSyncData));

	public static readonly APIEntry apiChat = new APIEntry(APIConfig.Entry.chat, typeof(ReturnJSONData.ChatData));

    /// <summary>
    /// Like floorVideo, declares BaseData itself.
    /// </summary>
    public static readonly APIEntry apiWatchdog = new APIEntry(APIConfig.Entry.watchdog, typeof(ReturnJSONData.BaseData));

	public static readonly APIEntry apiDailyUpdate = new APIEntry(APIConfig.Entry.dailyUpdate, typeof(ReturnJSONData.GuidanceDailyUpdateData));

	public static readonly APIEntry apiClaimRegularReward = new APIEntry(APIConfig.Entry.claimRegularReward, typeof(ReturnJSONData.RegularRewardData));

	/// <summary>
	/// Item list, merge and use each have a distinct type; itemUse maps to UserUsedItem, which
	/// lacks the Data suffix most types here carry.
	/// </summary>
	public static readonly APIEntry apiItemList = new APIEntry(APIConfig.Entry.itemList, typeof(ReturnJSONData.UserItemData));
	public static readonly APIEntry apiMergeItem = new APIEntry(APIConfig.Entry.mergeItem, typeof(ReturnJSONData.UserMergeItemData));
	public static readonly APIEntry apiItemUse = new APIEntry(APIConfig.Entry.itemUse, typeof(ReturnJSONData.UserUsedItem));

	/// <summary>
	/// Maps to Live2DQuestion, another type without the Data suffix.
	/// </summary>
	public static readonly APIEntry apiGetQuestions = new APIEntry(APIConfig.Entry.getQuestions, typeof(ReturnJSONData.Live2DQuestion));

	/// <summary>
	/// Builds the entry's text from its item's category followed by its suffix with nothing
	/// inserted between them; for example category "a" and suffix "b" would give "ab".
	/// </summary>
	public override string ToString() {
		return item.category + item.suffix;
	}
}

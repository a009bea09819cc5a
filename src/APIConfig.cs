/*
 * Holds the game server's base address, a proxy secret and a fixed table of server endpoints. Both
 * strings come from environment variables. They are read once, when the class is first used, so
 * later changes to the environment go unseen for the rest of the process. Each endpoint is an
 * immutable EntryItem that pairs a Category with a path suffix, and every suffix starts with '/'.
 * All entries are api except bundleCheck, which is none, and chat, which is the only chat entry.
 */
using System;

public static class APIConfig
{
	/// <summary>
	/// Set through GetServerUrl during static initialisation, so it is never null or empty.
	/// </summary>
	public static readonly string serverUrl = GetServerUrl();

	/// <summary>
	/// Null when GAME_PROXY_SECRET is unset; nothing here supplies a default or checks the value.
	/// </summary>
	public static readonly string proxySecret = Environment.GetEnvironmentVariable("GAME_PROXY_SECRET");

	/// <summary>
	/// Tags each endpoint with the kind of server call it belongs to; none marks an entry outside
	/// both groups.
	/// </summary>
	public enum Category
	{
		none,
		chat,
		api,
	}

	private static string GetServerUrl()
	{
		string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
		return string.IsNullOrEmpty(url) ? "http://127.0.0.1:8080" : url.TrimEnd('/');
	}

	/// <summary>
	/// Each field is built once and shared, so an entry can be passed around and compared by
	/// reference. The suffixes in each group share a leading segment such as "/user" or "/card".
	/// </summary>
	public static class Entry
	{
		/// <summary>
		/// Both fields are readonly and set only in the constructor, so an item cannot change after
		/// it is built.
		/// </summary>
		public class EntryItem
		{
			public readonly Category category;
			public readonly string suffix;

			public EntryItem(Category category, string suffix)
			{
				this.category = category;
				this.suffix = suffix;
			}
		}

		/// <summary>
		/// The /system group is the only group that mixes categories.
		/// </summary>
		public static readonly EntryItem config = new EntryItem(Category.api, "/system/config");
		public static readonly EntryItem bundleCheck = new EntryItem(Category.none, "/system/bundleCheck");
		public static readonly EntryItem csReport = new EntryItem(Category.api, "/system/csReport");
		public static readonly EntryItem watchdog = new EntryItem(Category.api, "/system/watchdog");

		/// <summary>
		/// Account calls, all under /user, from binding and login through to profile settings.
		/// </summary>
		public static readonly EntryItem bind = new EntryItem(Category.api, "/user/bind");
		public static readonly EntryItem rebind = new EntryItem(Category.api, "/user/rebind");
		public static readonly EntryItem checkExist = new EntryItem(Category.api, "/user/checkExist");
		public static readonly EntryItem register = new EntryItem(Category.api, "/user/register");
		public static readonly EntryItem login = new EntryItem(Category.api, "/user/login");
		public static readonly EntryItem sync = new EntryItem(Category.api, "/user/sync");
		public static readonly EntryItem search = new EntryItem(Category.api, "/user/search");
		public static readonly EntryItem teamSave = new EntryItem(Category.api, "/user/teamSave");
		public static readonly EntryItem helperSet = new EntryItem(Category.api, "/user/helperSet");
		public static readonly EntryItem changeName = new EntryItem(Category.api, "/user/changeName");
		public static readonly EntryItem changeLanguage = new EntryItem(Category.api, "/user/changeLanguage");
		public static readonly EntryItem changeCaption = new EntryItem(Category.api, "/user/changeCaption");
		public static readonly EntryItem portfolio = new EntryItem(Category.api, "/user/portfolio");
		public static readonly EntryItem preference = new EntryItem(Category.api, "/user/preference");

		/// <summary>
		/// The field names carry a diamond prefix that the suffixes lack, so match a server path by
		/// its suffix, not by the field name.
		/// </summary>
		public static readonly EntryItem diamondRestoreStamina = new EntryItem(Category.api, "/diamond/restoreStamina");
		public static readonly EntryItem diamondExtendFriend = new EntryItem(Category.api, "/diamond/extendFriend");
		public static readonly EntryItem diamondExtendInventory = new EntryItem(Category.api, "/diamond/extendInventory");
		public static readonly EntryItem diamondList = new EntryItem(Category.api, "/diamond/list");
		public static readonly EntryItem diamondPurchase = new EntryItem(Category.api, "/diamond/purchase");

		/// <summary>
		/// Field names put the kind first (friendPointDraw), while the path puts /draw first, as in
		/// "/draw/friendPoint".
		/// </summary>
		public static readonly EntryItem friendPointDraw = new EntryItem(Category.api, "/draw/friendPoint");
		public static readonly EntryItem diamondDraw = new EntryItem(Category.api, "/draw/diamond");
		public static readonly EntryItem itemDraw = new EntryItem(Category.api, "/draw/item");

		public static readonly EntryItem rewardList = new EntryItem(Category.api, "/reward/list");
		public static readonly EntryItem rewardClaim = new EntryItem(Category.api, "/reward/claim");
		public static readonly EntryItem rewardClaimAll = new EntryItem(Category.api, "/reward/claimAll");
		/// <summary>
		/// This field maps to "/reward/missionClaim", inside the /reward group rather than under a
		/// path of its own.
		/// </summary>
		public static readonly EntryItem missionRewardClaim = new EntryItem(Category.api, "/reward/missionClaim");
		public static readonly EntryItem rewardRedeem = new EntryItem(Category.api, "/reward/redeem");

		/// <summary>
		/// Fetches under /data, including captcha data.
		/// </summary>
		public static readonly EntryItem monsterData = new EntryItem(Category.api, "/data/monster");
		public static readonly EntryItem floorData = new EntryItem(Category.api, "/data/floor");
		public static readonly EntryItem captchaData = new EntryItem(Category.api, "/data/captcha");

		/// <summary>
		/// The /floor group also holds leaderboard, at "/floor/leaderboard".
		/// </summary>
		public static readonly EntryItem floorChooseHelper = new EntryItem(Category.api, "/floor/chooseHelper");
		// API keeps this call's phash as lastphash: the link must hold "/floor/enter".
		public static readonly EntryItem floorEnter = new EntryItem(Category.api, "/floor/enter");
		public static readonly EntryItem floorComplete = new EntryItem(Category.api, "/floor/complete");
		public static readonly EntryItem floorFail = new EntryItem(Category.api, "/floor/fail");
		public static readonly EntryItem floorRetry = new EntryItem(Category.api, "/floor/retry");
		public static readonly EntryItem floorVideo = new EntryItem(Category.api, "/floor/video");
		public static readonly EntryItem leaderboard = new EntryItem(Category.api, "/floor/leaderboard");

		public static readonly EntryItem cardMerge = new EntryItem(Category.api, "/card/merge");
		public static readonly EntryItem cardEvolve = new EntryItem(Category.api, "/card/evolve");
		public static readonly EntryItem cardSell = new EntryItem(Category.api, "/card/sell");
		public static readonly EntryItem cardCharge = new EntryItem(Category.api, "/card/charge");
		public static readonly EntryItem cardSetTopFav = new EntryItem(Category.api, "/card/setTopFav");
		public static readonly EntryItem cardAmplify = new EntryItem(Category.api, "/card/amplify");

		public static readonly EntryItem friendPortfolio = new EntryItem(Category.api, "/friend/portfolio");
		public static readonly EntryItem friendRequestSend = new EntryItem(Category.api, "/friend/requestSend");
		/// <summary>
		/// getFriendRequestList and getFriendList carry a get prefix that their suffixes lack:
		/// "/friend/requestList" and "/friend/list".
		/// </summary>
		public static readonly EntryItem getFriendRequestList = new EntryItem(Category.api, "/friend/requestList");
		public static readonly EntryItem friendRequestAccept = new EntryItem(Category.api, "/friend/requestAccept");
		public static readonly EntryItem friendRequestAcceptAll = new EntryItem(Category.api, "/friend/requestAcceptAll");
		public static readonly EntryItem friendRequestRemove = new EntryItem(Category.api, "/friend/requestRemove");
		public static readonly EntryItem friendRequestRemoveAll = new EntryItem(Category.api, "/friend/requestRemoveAll");
		public static readonly EntryItem getFriendList = new EntryItem(Category.api, "/friend/list");
		public static readonly EntryItem friendRemove = new EntryItem(Category.api, "/friend/remove");

		public static readonly EntryItem socialMailBox = new EntryItem(Category.api, "/social/mailBox");
		public static readonly EntryItem socialSendMsg = new EntryItem(Category.api, "/social/sendMsg");
		public static readonly EntryItem socialReadMsg = new EntryItem(Category.api, "/social/readMsg");
		/// <summary>
		/// imageUpload sits in the /social group although its field name does not say so.
		/// </summary>
		public static readonly EntryItem imageUpload = new EntryItem(Category.api, "/social/imageUpload");

		public static readonly EntryItem dailyUpdate = new EntryItem(Category.api, "/guide/dailyUpdate");
		public static readonly EntryItem claimRegularReward = new EntryItem(Category.api, "/guide/claimRegularReward");
		/// <summary>
		/// getQuestions maps to "/guide/questions", again without the get prefix.
		/// </summary>
		public static readonly EntryItem getQuestions = new EntryItem(Category.api, "/guide/questions");

		public static readonly EntryItem itemList = new EntryItem(Category.api, "/item/list");
		/// <summary>
		/// mergeItem is the field for "/item/merge"; its word order is the reverse of the path.
		/// </summary>
		public static readonly EntryItem mergeItem = new EntryItem(Category.api, "/item/merge");
		public static readonly EntryItem itemUse = new EntryItem(Category.api, "/item/use");

		/// <summary>
		/// Its suffix has a single segment, unlike every other entry, and it is the only entry
		/// tagged chat.
		/// </summary>
		public static readonly EntryItem chat = new EntryItem(Category.chat, "/v");
	}
}

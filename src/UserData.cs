/*
 * Holds a user's state, from account and login fields through level, currencies, stamina, cards,
 * teams, collections and counters, and derives stamina and level progress from it. A few login
 * fields go to MPlayerPrefs: Init reads them, SaveToMPlayerPref writes them and ClearMPlayerPref
 * blanks them. A fuller snapshot goes through Restore: SaveData writes scalars under key-prefixed
 * tags in Parse0 and every card in Parse2 with a count, LoadData reads the scalars and teams back,
 * and the LoadCard coroutine rebuilds cardDic once monster data is loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MH;

public class UserData
{
	/// <summary>
	/// Every team is written as exactly five comma-separated slots, position 0 first; positions
	/// from 5 upward are left out.
	/// </summary>
	private const int TEAM_POSITIONS = 5;

	#region Account

	public string uid = string.Empty;
	public string displayName = string.Empty;
	public string statusMessage = string.Empty;
	public string code = string.Empty;
	/// <summary>
	/// Unlike the other strings, this has no initializer, so it can be null; the savers write it
	/// through ?? string.Empty.
	/// </summary>
	public string session;
	public string loginType = string.Empty;
	public string loginToken = string.Empty;
	public string serverUniqueKey = string.Empty;
	public string curPHash = string.Empty;
	// the last floor enter's phash, sent until the next login
	public string lastPHash = string.Empty;
	public string languageInUse = string.Empty;
	public string defaultLanguage = string.Empty;
	public UserBindingData binding = new UserBindingData();

	public bool isLogin;
	public bool isLoggedIn;
	public bool isTestingUser;
	public bool isDailyFirstLogin;
	public bool userReport;
	public int totalLogin;

	#endregion

	#region Level, currencies, stamina

	public int lv = 1;
	public int exp;
	public int gold;
	public int stone;
	public int friendPoint;
	public int totalDiamondDrawCard;

	public int maxStamina;
	// seconds to a full stamina; negative: that much over the max
	public int fillStaminaInSecond;
	/// <summary>
	/// Seconds per stamina point; zero or less makes stamina read as maxStamina whatever
	/// fillStaminaInSecond holds.
	/// </summary>
	public int rechargeStaminaInSecond = 600;

	/// <summary>
	/// Subtracts the points still missing, rounding a partial point up: at 600 seconds a point, 601
	/// seconds to full gives (601 + 599) / 600 = 2 below max, and 0 gives max. A negative fill adds
	/// whole points truncated toward zero, so -1200 gives max + 2 and -599 gives max.
	/// </summary>
	public int stamina
	{
		get
		{
			if (rechargeStaminaInSecond <= 0)
				return maxStamina;
			if (fillStaminaInSecond > 0)
				return maxStamina - (fillStaminaInSecond + rechargeStaminaInSecond - 1) / rechargeStaminaInSecond;
			return maxStamina - fillStaminaInSecond / rechargeStaminaInSecond;
		}
	}

	/// <summary>
	/// Total exp at which the current level ends: level 2 starts at 100 and spans 200, so 300.
	/// </summary>
	public int nextLvExp
	{
		get { return UserLevelManager.GetLevelData(lv).nextLvExpSumUp; }
	}

	/// <summary>
	/// Floored at 0, so exp past the threshold never reads negative.
	/// </summary>
	public int expToLvUp
	{
		get { return Math.Max(0, nextLvExp - exp); }
	}

	/// <summary>
	/// The share of the current level's span already earned, clamped to 0..1: level 2 with 200 exp
	/// gives (200 - 100) / 200 = 0.5.
	/// </summary>
	public float expPercentage
	{
		get
		{
			UserLevelManager.LevelData level = UserLevelManager.GetLevelData(lv);
			return Mathf.Clamp01((float)(exp - level.sumUpExp) / level.nextLvExp);
		}
	}

	#endregion

	#region Cards and teams

	public Dictionary<int, Card> cardDic = new Dictionary<int, Card>();
	public int maxInventorySize;
	/// <summary>
	/// Card ids flagged as new; SaveNewCardList stores them joined by '|', and RebuildNewCardList
	/// drops ids no longer in cardDic.
	/// </summary>
	public List<int> newCardList = new List<int>();

	// position (0 leader .. 4) -> cardId
	public List<Dictionary<int, int>> teamList = new List<Dictionary<int, int>>();
	public int currentTeamIndex;
	public int maxTeamSize;
	public int maximumTeamNumber;
	public int newTeam;
	/// <summary>
	/// LoadData sets this to TeamListStr() of the teams it has just read.
	/// </summary>
	public string teamListOnServer = string.Empty;

	public int helperCardId;
	public FriendData[] cachedHelperData;
	public string lastFriendId = string.Empty;

	public int cardCount
	{
		get { return cardDic.Count; }
	}

	public bool isInventoryOverload
	{
		get { return cardDic.Count > maxInventorySize; }
	}

	public Dictionary<int, int> currentTeam
	{
		get
		{
			// An out-of-range index yields a new empty dictionary on each call that is not stored
			// in teamList, so changes made to it are lost.
			if (currentTeamIndex >= 0 && currentTeamIndex < teamList.Count)
				return teamList[currentTeamIndex];
			return new Dictionary<int, int>();
		}
	}

	public Card helperCard
	{
		get
		{
			Card card;
			cardDic.TryGetValue(helperCardId, out card);
			return card;
		}
	}

	/// <summary>
	/// Writes each team as five slots, with "0" for an empty one, and joins teams with '|': teams
	/// {0:12, 2:40} and {0:7} give "12,0,40,0,0|7,0,0,0,0". LoadData skips "0" when parsing this
	/// back, so a card id of 0 reads back as an empty slot.
	/// </summary>
	public string TeamListStr()
	{
		List<string> teams = new List<string>();
		foreach (Dictionary<int, int> team in teamList)
		{
			string[] cards = new string[TEAM_POSITIONS];
			for (int pos = 0; pos < TEAM_POSITIONS; pos++)
				cards[pos] = team.ContainsKey(pos) ? team[pos].ToString() : "0";
			teams.Add(string.Join(",", cards));
		}
		return string.Join("|", teams.ToArray());
	}

	#endregion

	#region Collections, friends, rewards

	public List<int> collectedMonsterIds = new List<int>();
	public List<int> notCollectedMonsterIds = new List<int>();
	public List<int> appearedMonsterIds = new List<int>();
	public List<FriendData> friendList = new List<FriendData>();
	public int friendCount;
	public int friendCapacity;
	public UserItemData itemData;
	public List<JSONData.RewardItemData> rewardList = new List<JSONData.RewardItemData>();
	public List<JSONData.MissionRewardItemData> missionRewardList = new List<JSONData.MissionRewardItemData>();
	// stageId -> event score / plays today / tournament score
	public Dictionary<int, int> eventStageDic = new Dictionary<int, int>();
	public Dictionary<int, int> dailyPlayedStageIds = new Dictionary<int, int>();
	public Dictionary<int, int> tournamentScoreDic = new Dictionary<int, int>();
	public double nextRegularRewardTime;
	public int nextRegularRewardCount;

	public int newFdRequest;
	public int newFriend;
	public int newMessage;
	public int newReward;
	public int newMissionReward;

	/// <summary>
	/// Checks the collected ids first and then scans every card, so an id that was never collected
	/// costs a pass over all of cardDic.
	/// </summary>
	public bool isOwnMonsterId(int monsterId)
	{
		if (collectedMonsterIds.Contains(monsterId))
			return true;
		foreach (Card card in cardDic.Values)
		{
			if (card.monsterId == monsterId)
				return true;
		}
		return false;
	}

	#endregion

	#region Anti-cheat (sent with FloorComplete)

	public uint ILCode;
	public string CodeInjection = string.Empty;
	public bool IsMemoryModified;
	public string AppList = string.Empty;
	public float MinMultiplier = 1f;
	public float MaxMultiplier = 1f;
	public int MultiplierFrameCount;

	#endregion

	#region Restore caches: one string a card, read back by Card.LoadData

	/// <summary>
	/// Starts empty, so GetIdxFromCardCache returns -1 until LoadCard fills it.
	/// </summary>
	private string[] idxCardCache = new string[0];
	public string[] monsterCardCache;
	public string[] cardIdCardCache;
	public string[] expCardCache;
	public string[] isFavorCardCache;
	public string[] isTopCardCache;
	public string[] issetReadyForEvolutionCardCache;
	public string[] activeSkillLevelCardCache;
	public string[] activeSkillExpCardCache;
	public string[] atkAPCardCache;
	public string[] hpAPCardCache;
	public string[] recAPCardCache;

	public string[] monsterTeamCache;
	public string[] cardIdTeamCache;
	public string[] expTeamCache;
	public string[] isFavorTeamCache;
	public string[] isTopTeamCache;
	public string[] issetReadyForEvolutionTeamCache;
	public string[] activeSkillLevelTeamCache;
	public string[] atkAPTeamCache;
	public string[] hpAPTeamCache;
	public string[] recAPTeamCache;

	/// <summary>
	/// Finds the slot whose text equals idx: with slots {"0", "3"}, idx 3 gives 1, and a missing
	/// idx gives -1.
	/// </summary>
	public int GetIdxFromCardCache(int idx)
	{
		return Array.IndexOf(idxCardCache, idx.ToString());
	}

	#endregion

	#region MPlayerPrefs

	/// <summary>
	/// Reads the saved login fields, languages and team index, passing an empty string or 0 as the
	/// defaults; lastPHash has its own saver, SaveLastphash.
	/// </summary>
	public void Init()
	{
		uid = MPlayerPrefs.LoadPref<string>("uid", string.Empty);
		session = MPlayerPrefs.LoadPref<string>("session", string.Empty);
		loginType = MPlayerPrefs.LoadPref<string>("loginType", string.Empty);
		loginToken = MPlayerPrefs.LoadPref<string>("loginToken", string.Empty);
		serverUniqueKey = MPlayerPrefs.LoadPref<string>("serverUniqueKey", string.Empty);
		binding.name = MPlayerPrefs.LoadPref<string>("bindingName", string.Empty);
		binding.email = MPlayerPrefs.LoadPref<string>("bindingEmail", string.Empty);
		lastPHash = MPlayerPrefs.LoadPref<string>("UserData-lastPHash", string.Empty);
		languageInUse = MPlayerPrefs.LoadPref<string>("languageInUse", string.Empty);
		defaultLanguage = MPlayerPrefs.LoadPref<string>("defaultLanguage", string.Empty);
		currentTeamIndex = MPlayerPrefs.LoadPref<int>("userData.currentTeamIndex", 0);
	}

	public void SaveToMPlayerPref()
	{
		MPlayerPrefs.SavePref<string>("uid", uid);
		MPlayerPrefs.SavePref<string>("session", session ?? string.Empty);
		MPlayerPrefs.SavePref<string>("loginType", loginType ?? string.Empty);
		MPlayerPrefs.SavePref<string>("loginToken", loginToken ?? string.Empty);
		MPlayerPrefs.SavePref<string>("serverUniqueKey", serverUniqueKey);
		MPlayerPrefs.SavePref<string>("bindingName", binding.name);
		MPlayerPrefs.SavePref<string>("bindingEmail", binding.email);
	}

	public void ClearMPlayerPref()
	{
		// Writes empty strings over the keys rather than removing them, so a later Init reads each
		// cleared field as empty; the language keys and the team index keep their values.
		foreach (string key in new string[] { "uid", "session", "loginType", "loginToken", "serverUniqueKey", "bindingName", "bindingEmail", "UserData-lastPHash", "UserData-newCardList" })
			MPlayerPrefs.SavePref<string>(key, string.Empty);
	}

	public void SaveLastphash()
	{
		MPlayerPrefs.SavePref<string>("UserData-lastPHash", lastPHash);
	}

	public void SaveNewCardList()
	{
		MPlayerPrefs.SavePref<string>("UserData-newCardList", string.Join("|", newCardList.ConvertAll(id => id.ToString()).ToArray()));
	}

	/// <summary>
	/// Keeps the first occurrence of each id still in cardDic, in order, and then saves the result:
	/// [4, 7, 4] with card 7 gone becomes [4].
	/// </summary>
	public void RebuildNewCardList()
	{
		List<int> list = new List<int>();
		foreach (int cardId in newCardList)
		{
			if (cardDic.ContainsKey(cardId) && !list.Contains(cardId))
				list.Add(cardId);
		}
		newCardList = list;
		SaveNewCardList();
	}

	#endregion

	public void SetUserData(JSONData.UserDataDetail data)
	{
		lv = data.level;
		maxStamina = data.maxStamina;
		maxTeamSize = data.teamSize;
	}

	#region Restore (resuming a battle)

	/// <summary>
	/// Writes each scalar to Parse0 under key plus its own tag, so LoadData must read the same tags
	/// with the same key. Parse2 is deleted first so cards from an earlier, larger save cannot
	/// linger. Each card then gets the prefix key[idx], in cardDic's enumeration order, and the
	/// final count goes under da#, which LoadList uses to size its arrays.
	/// </summary>
	public void SaveData(string key)
	{
		Restore restore = Restore.GetInstance();
		restore.AddData("Parse0", key + "ua#", uid);
		restore.AddData("Parse0", key + "ub#", displayName);
		restore.AddData("Parse0", key + "uc#", statusMessage ?? string.Empty);
		restore.AddData("Parse0", key + "ud#", session ?? string.Empty);
		restore.AddData("Parse0", key + "ue#", loginType ?? string.Empty);
		restore.AddData("Parse0", key + "uf#", lv);
		restore.AddData("Parse0", key + "ug#", exp);
		restore.AddData("Parse0", key + "uh#", gold);
		// Shares its tag with SaveStone, which rewrites this one entry on its own.
		restore.AddData("Parse0", key + "st#", stone);
		restore.AddData("Parse0", key + "ui#", friendPoint);
		restore.AddData("Parse0", key + "uj#", maxStamina);
		restore.AddData("Parse0", key + "uk#", fillStaminaInSecond);
		restore.AddData("Parse0", key + "ul#", rechargeStaminaInSecond);
		restore.AddData("Parse0", key + "um#", maxInventorySize);
		restore.AddData("Parse0", key + "un#", helperCardId);
		restore.AddData("Parse0", key + "uo#", friendCount);
		restore.AddData("Parse0", key + "up#", friendCapacity);
		restore.AddData("Parse0", key + "uq#", maxTeamSize);
		restore.AddData("Parse0", key + "ur#", maximumTeamNumber);
		restore.AddData("Parse0", key + "us#", currentTeamIndex);
		restore.AddData("Parse0", key + "ut#", TeamListStr());
		restore.AddData("Parse0", key + "uu#", string.Join(",", collectedMonsterIds.ConvertAll(id => id.ToString()).ToArray()));
		restore.AddData("Parse0", key + "uv#", string.Join(",", appearedMonsterIds.ConvertAll(id => id.ToString()).ToArray()));
		// Without itemData, nothing is written for items; LoadData still creates a fresh one and
		// loads into it.
		if (itemData != null)
			itemData.SaveData("Parse0", key + "uw#");

		restore.DeleteData("Parse2");
		int idx = 0;
		foreach (Card card in cardDic.Values)
		{
			card.SaveData("Parse2", key + "[" + idx + "]", idx);
			idx++;
		}
		restore.AddData("Parse2", key + "da#", idx);
	}

	/// <summary>
	/// Updates just the stone entry and then asks Restore to save Parse0.
	/// </summary>
	public void SaveStone(string key)
	{
		Restore.GetInstance().AddData("Parse0", key + "st#", stone);
		Restore.GetInstance().SaveData("Parse0");
	}

	public void LoadData(string key)
	{
		Restore restore = Restore.GetInstance();
		uid = restore.LoadData<string>("Parse0", key + "ua#", string.Empty);
		displayName = restore.LoadData<string>("Parse0", key + "ub#", string.Empty);
		statusMessage = restore.LoadData<string>("Parse0", key + "uc#", string.Empty);
		session = restore.LoadData<string>("Parse0", key + "ud#", string.Empty);
		loginType = restore.LoadData<string>("Parse0", key + "ue#", string.Empty);
		lv = restore.LoadData<int>("Parse0", key + "uf#");
		exp = restore.LoadData<int>("Parse0", key + "ug#");
		gold = restore.LoadData<int>("Parse0", key + "uh#");
		stone = restore.LoadData<int>("Parse0", key + "st#");
		friendPoint = restore.LoadData<int>("Parse0", key + "ui#");
		maxStamina = restore.LoadData<int>("Parse0", key + "uj#");
		fillStaminaInSecond = restore.LoadData<int>("Parse0", key + "uk#");
		rechargeStaminaInSecond = restore.LoadData<int>("Parse0", key + "ul#");
		maxInventorySize = restore.LoadData<int>("Parse0", key + "um#");
		helperCardId = restore.LoadData<int>("Parse0", key + "un#");
		friendCount = restore.LoadData<int>("Parse0", key + "uo#");
		friendCapacity = restore.LoadData<int>("Parse0", key + "up#");
		maxTeamSize = restore.LoadData<int>("Parse0", key + "uq#");
		maximumTeamNumber = restore.LoadData<int>("Parse0", key + "ur#");
		currentTeamIndex = restore.LoadData<int>("Parse0", key + "us#");

		// Rebuilds teams from the TeamListStr form: "12,0,40,0,0|7,0,0,0,0" gives {0:12, 2:40} and
		// {0:7}. An empty string gives no teams, and a non-numeric slot makes int.Parse throw.
		teamList = new List<Dictionary<int, int>>();
		foreach (string team in restore.LoadData<string>("Parse0", key + "ut#", string.Empty).Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
		{
			Dictionary<int, int> members = new Dictionary<int, int>();
			string[] cards = team.Split(',');
			for (int pos = 0; pos < cards.Length; pos++)
			{
				if (cards[pos] != "0")
					members.Add(pos, int.Parse(cards[pos]));
			}
			teamList.Add(members);
		}
		teamListOnServer = TeamListStr();
		collectedMonsterIds = IdList(restore.LoadData<string>("Parse0", key + "uu#", string.Empty));
		appearedMonsterIds = IdList(restore.LoadData<string>("Parse0", key + "uv#", string.Empty));
		itemData = new UserItemData((JSONData.UserItem[])null);
		itemData.LoadData("Parse0", key + "uw#");
	}

	/// <summary>
	/// "3,5,,8" gives [3, 5, 8] and an empty string gives an empty list; a non-numeric part throws.
	/// </summary>
	private static List<int> IdList(string text)
	{
		return new List<string>(text.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)).ConvertAll(int.Parse);
	}

	/// <summary>
	/// As a coroutine, this must be started or yielded on. It starts a monster data load only when
	/// none is loaded and none is running, then waits while any load runs. It then reads the
	/// per-card caches from Parse2 and creates one Card for each non-empty idx slot.
	/// </summary>
	public IEnumerator LoadCard(string key)
	{
		if (MonsterDB.GetMonsterDataDic().Count == 0 && !MonsterDB.isLoadingData)
			yield return MonsterDB.LoadMonstersData("ao#", true);
		while (MonsterDB.isLoadingData)
			yield return null;

		idxCardCache = LoadList("Parse2", key, "de#");
		monsterCardCache = LoadList("Parse2", key, "oa#");
		cardIdCardCache = LoadList("Parse2", key, "ob#");
		expCardCache = LoadList("Parse2", key, "bk#");
		isFavorCardCache = LoadList("Parse2", key, "oc#");
		isTopCardCache = LoadList("Parse2", key, "od#");
		issetReadyForEvolutionCardCache = LoadList("Parse2", key, "oe#");
		activeSkillLevelCardCache = LoadList("Parse2", key, "of#");
		activeSkillExpCardCache = LoadList("Parse2", key, "og#");
		atkAPCardCache = LoadList("Parse2", key, "oh#");
		hpAPCardCache = LoadList("Parse2", key, "oi#");
		recAPCardCache = LoadList("Parse2", key, "oj#");

		cardDic = new Dictionary<int, Card>();
		for (int i = 0; i < idxCardCache.Length; i++)
		{
			if (idxCardCache[i].Length == 0)
				continue;
			Card card = new Card();
			card.LoadData("Parse2", key, int.Parse(idxCardCache[i]));
			// Indexer assignment, so a repeated cardId replaces the earlier card instead of
			// throwing.
			cardDic[card.cardId] = card;
			// Yields after every hundredth slot (i = 99, 199, ...), spreading a large collection
			// over several frames.
			if (i % 100 == 99)
				yield return null;
		}
		Restore.GetInstance().isCardLoading = false;
	}

	/// <summary>
	/// Reads the same per-card fields from Parse3 into the team caches, except the idx and active
	/// skill exp lists, and creates no cards.
	/// </summary>
	public void LoadTeamToCache(string key)
	{
		monsterTeamCache = LoadList("Parse3", key, "oa#");
		cardIdTeamCache = LoadList("Parse3", key, "ob#");
		expTeamCache = LoadList("Parse3", key, "bk#");
		isFavorTeamCache = LoadList("Parse3", key, "oc#");
		isTopTeamCache = LoadList("Parse3", key, "od#");
		issetReadyForEvolutionTeamCache = LoadList("Parse3", key, "oe#");
		activeSkillLevelTeamCache = LoadList("Parse3", key, "of#");
		atkAPTeamCache = LoadList("Parse3", key, "oh#");
		hpAPTeamCache = LoadList("Parse3", key, "oi#");
		recAPTeamCache = LoadList("Parse3", key, "oj#");
	}

	/// <summary>
	/// The array length comes from key + "da#" in the same file, and slot i from key + "[" + i +
	/// "]" + field, with string.Empty as the default: key "A", i 2 and field "oa#" read "A[2]oa#".
	/// A count of 0 gives an empty array.
	/// </summary>
	private static string[] LoadList(string file, string key, string field)
	{
		Restore restore = Restore.GetInstance();
		string[] list = new string[restore.LoadData<int>(file, key + "da#")];
		for (int i = 0; i < list.Length; i++)
			list[i] = restore.LoadData<string>(file, key + "[" + i + "]" + field, string.Empty);
		return list;
	}

	#endregion
}

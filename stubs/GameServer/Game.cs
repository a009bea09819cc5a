// Stand-in for the game server's logic: the players, their account, items, rewards and diamond uses.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Game
	{
		private readonly GameData _data;
		private readonly Random _random;
		private readonly Dictionary<string, User> _users = new Dictionary<string, User>();
		// The clients' watchdog and contact reports, as received.
		public readonly List<JObject> reports = new List<JObject>();
		private int _nextUid = 100001;
		private int _nextCardId = 1;
		private int _nextRewardId = 1;
		// The stand-in's own address (it serves the pictures of gamedata.json there).
		public string url = "";

		public Game(GameData data)
		{
			_data = data;
			_random = new Random((int)data["seed"]);
		}

		private static long Now
		{
			get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
		}

		private static long Day
		{
			get { return Now / 86400; }
		}

		private static ApiError Fail(int subcode, string message)
		{
			return new ApiError(0, subcode, message);
		}

		private static ApiError Stop(string message)
		{
			return new ApiError(10, 0, message);
		}

		private static int I(JObject r, string key)
		{
			return r[key] == null ? 0 : (int)r[key];
		}

		private static string S(JObject r, string key)
		{
			return (string)r[key] ?? "";
		}

		private static List<int> Ids(string list)
		{
			return list.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
		}

		// The rows of an event list of gamedata.json whose time range (unix seconds, fields start and start + 1) holds now.
		private IEnumerable<string[]> Current(string key, int start)
		{
			return _data[key].Select(e => ((string)e).Split('|')).Where(e => long.Parse(e[start]) <= Now && Now < long.Parse(e[start + 1]));
		}

		// A picture of gamedata.json by its path (null: none).
		public byte[] Picture(string path)
		{
			JToken picture = _data["pictures"][path];
			return picture == null ? null : Convert.FromBase64String((string)picture);
		}

		private int Setting(string key)
		{
			return (int)_data["settings"][key];
		}

		public User FindUser(string uid)
		{
			User user;
			return uid != null && _users.TryGetValue(uid, out user) ? user : null;
		}

		// A call of another session, or of a session from before the day changed, must log in again (respond 3).
		public User CheckSession(string uid, string session)
		{
			User user = FindUser(uid);
			if (user == null || session != user.session || user.sessionDay != Day)
				throw new ApiError(3, 0, "");
			return user;
		}

		public JObject Handle(string call, JObject r, User u)
		{
			switch (call)
			{
				case "system/config": return new JObject { ["data"] = _data["config"].DeepClone() };
				case "system/bundleCheck": return new JObject();
				case "system/watchdog":
				case "system/csReport":
					Console.WriteLine("[server] " + call + " from " + S(r, "uid") + ": " + S(r, "logmessage") + S(r, "content"));
					reports.Add(r);
					return new JObject();
				case "user/register": return Register(r);
				case "user/login": return Login(r, u);
				case "user/sync":
				case "item/list": return UserBlock(u);
				case "user/teamSave": return TeamSave(r, u);
				case "user/preference": StorePreference(r, u); return UserBlock(u);
				case "user/search": return Search(r, u);
				case "user/changeLanguage": u.locale = S(r, "change_language"); return UserBlock(u);
				case "user/changeName": return ChangeName(r, u);
				case "user/changeCaption": u.caption = S(r, "caption").Replace('|', '/'); return UserBlock(u);
				case "user/portfolio":
				case "friend/portfolio": return Portfolio(r, u);
				case "user/helperSet": u.helperCardId = OwnCard(u, I(r, "helperCardId")).cardId; return UserBlock(u);
				case "guide/questions": return Questions(r);
				case "reward/list": return RewardList(u);
				case "reward/claim": return RewardClaim(r, u);
				case "reward/claimAll": return RewardClaimAll(r, u);
				case "reward/missionClaim": return MissionClaim(r, u);
				case "guide/dailyUpdate": return new JObject { ["data"] = _data["dailyUpdate"][(int)(Day % _data["dailyUpdate"].Count())].DeepClone() };
				case "guide/claimRegularReward": return ClaimRegularReward(u);
				case "diamond/restoreStamina": return RestoreStamina(u);
				case "diamond/extendFriend": return ExtendFriend(u);
				case "diamond/extendInventory": return ExtendInventory(r, u);
				// The stone shop's products (DiamondListData): every row of gamedata.json's stoneProducts, itemId|diamonds|productIdentifier|platform.
				case "diamond/list": return new JObject { ["data"] = _data["stoneProducts"].DeepClone() };
				case "item/merge": return MergeItem(r, u);
				case "item/use": return UseItem(r, u);
				case "floor/chooseHelper": return ChooseHelper(u);
				case "floor/enter": return FloorEnter(r, u);
				case "floor/complete": return FloorComplete(r, u);
				case "floor/fail": u.battle = null; return UserBlock(u);
				case "floor/retry": return FloorRetry(r, u);
				case "floor/leaderboard": return Leaderboard(r, u);
				case "card/merge": return CardMerge(r, u);
				case "card/evolve": return CardEvolve(r, u);
				case "card/sell": return CardSell(r, u);
				case "card/setTopFav": return CardSetTopFav(r, u);
				case "card/amplify": return CardAmplify(r, u);
				case "draw/diamond": return Draw(r, u, 0, 1, 2);
				case "draw/friendPoint": return Draw(r, u, 1, 3, 4);
				case "draw/item": return Draw(r, u, 2, 5, 6);
				case "friend/requestSend": return FriendRequestSend(r, u);
				case "friend/requestList": return UserReply(u, new JArray(u.requests.Select(q => RequestString(FindUser(q.Key), q.Value))));
				case "friend/requestAccept": return FriendRequestAccept(r, u);
				case "friend/requestAcceptAll": return FriendRequestAcceptAll(u);
				case "friend/requestRemove": u.requests.Remove(S(r, "targetUid")); return UserBlock(u);
				case "friend/requestRemoveAll": u.requests.Clear(); return UserBlock(u);
				case "friend/list": return UserReply(u, new JArray(u.friends.Select(f => FriendString(FindUser(f)))));
				case "friend/remove": return FriendRemove(r, u);
				case "social/mailBox": return MailBox(u);
				case "social/readMsg": return ReadMsg(r, u);
				case "social/sendMsg": return SendMsg(r, u);
			}
			throw Stop("The server stand-in does not answer " + call);
		}

		private JObject Register(JObject r)
		{
			string name = S(r, "name").Replace('|', '/').Trim();
			int starter = I(r, "monsterId");
			if (name.Length == 0 || !_data.monsters.ContainsKey(starter))
				throw Stop("Give a name and pick a first monster.");
			JToken start = _data["start"];
			User u = new User
			{
				uid = (_nextUid++).ToString(), name = name, loginToken = S(r, "loginToken"), loginType = S(r, "loginType"), timezone = I(r, "timezone"),
				created = Now, lastStaminaRecharge = Now, nextRegularReward = Now, coin = (int)start["coin"], diamond = (int)start["diamond"], friendPoint = (int)start["friendPoint"],
				inventoryCapacity = (int)start["inventoryCapacity"], friendCapacity = (int)start["friendCapacity"], teamNumber = (int)start["teamNumber"],
			};
			u.stamina = MaxStamina(u);
			List<int> team = new[] { starter }.Concat(start["cards"].Select(c => (int)c)).Select(m => NewCard(u, m, 1, false).cardId).ToList().Take(5).ToList();
			u.teamList = string.Join("|", Enumerable.Repeat(string.Join(",", team), u.teamNumber));
			foreach (JProperty item in start["items"])
				u.items[int.Parse(item.Name)] = (int)item.Value;
			foreach (string[] gift in start["rewards"].Select(g => ((string)g).Split('|')))
				u.rewards.Add(new RewardEntry { id = _nextRewardId++, type = int.Parse(gift[0]), value = int.Parse(gift[1]), name = gift[2], created = Now });
			_users[u.uid] = u;
			return LoginReply(u, true, r);
		}

		// A new name, taken as at register: a blank one is refused.
		private JObject ChangeName(JObject r, User u)
		{
			string name = S(r, "name").Replace('|', '/').Trim();
			if (name.Length == 0)
				throw Stop("Give a name.");
			u.name = name;
			return UserBlock(u);
		}

		private JObject Login(JObject r, User u)
		{
			if (u == null)
				throw new ApiError(7, 0, "This player is not on the server (it keeps its players in memory only). Start again to register.");
			if (u.loginToken != S(r, "loginToken"))
				throw Stop("The login token does not match this player.");
			return LoginReply(u, false, r);
		}

		// The login and register reply: the player, the settings and each master list's hash, with the list when the
		// client's hash of it differs (a client that has the list gets no copy).
		private JObject LoginReply(User u, bool isNew, JObject r)
		{
			bool firstToday = u.lastLogin / 86400 != Day;
			if (firstToday)
				u.loginCount++;
			u.lastLogin = Now;
			u.session = Guid.NewGuid().ToString("N");
			u.sessionDay = Day;
			JObject data = new JObject
			{
				["isNewUser"] = isNew, ["dailyFirstLogin"] = firstToday, ["userReport"] = true, ["luckydrawEvent"] = _data["luckydrawEvent"].DeepClone(),
				["nextRegularRewardTime"] = u.nextRegularReward, ["nextRegularRewardCount"] = u.regularRewardCount,
				["loginAdsEvent"] = new JArray(Current("loginAdsEvent", 0).Select(e => { e[5] = url + e[5]; return string.Join("|", e); })),
				["stageBonusEvent"] = new JArray(Current("stageBonusEvent", 0).Select(e => string.Join("|", e))),
				["urgentStage"] = new JArray(Current("urgentStage", 1).Select(e => string.Join("|", e))),
			};
			// the floors' stories, at each login: floorId|storyId|showOrder (0 before the battle, 1 after the result)|showPosition|showTime
			// (seconds); the game fetches a story's picture from <url>/story/<storyId>.png
			data["floorStory"] = _data["floorStory"].DeepClone();
			// The announcements' rows: "" where there is nothing to say (the game adds a row for each message that is not "").
			data["dailyMessage"] = "";
			data["rewardMessage"] = u.rewards.Count > 0 ? "There are " + u.rewards.Count + " gifts in your reward box." : "";
			data["friendRequestMessage"] = u.requests.Count > 0 ? "There are " + u.requests.Count + " friend requests waiting." : "";
			foreach (string[] h in GameData.HASHED)
			{
				data[h[0]] = _data.hashes[h[0]];
				if (S(r, h[0]) != _data.hashes[h[0]])
					foreach (string key in h.Skip(1))
						data[key] = _data[key].DeepClone();
			}
			JObject reply = UserBlock(u, data);
			// the stages the player's clears have unlocked (a clear that unlocks one sends that one)
			reply["userData"]["unlockedStageIds"] = new JArray(u.unlockedStages);
			reply["settings"] = _data["settings"].DeepClone();
			reply["dropdownMessages"] = new JArray(Current("dropdownMessages", 1).Select(e => string.Join("|", e)));
			return reply;
		}

		private JObject TeamSave(JObject r, User u)
		{
			string[] teams = S(r, "teamList").Split('|');
			foreach (string team in teams)
			{
				List<int> ids = Ids(team);
				if (teams.Length > u.teamNumber || ids.Count > 5 || ids.Any(id => id != 0 && !u.cards.ContainsKey(id)) || !Ids(teams[0]).Any(id => id != 0))
					throw Stop("This team cannot be saved.");
			}
			u.teamList = S(r, "teamList");
			return UserBlock(u);
		}

		// The settings come as numbers and booleans; the client reads them back as numbers.
		private static void StorePreference(JObject r, User u)
		{
			u.preference = new JObject();
			foreach (string key in new[] { "music", "soundEffect", "previewStyle", "statusBar", "notification", "filterProfile", "skillConfirmation", "evolveAnimation", "isSkipBattle", "urgentGroup" })
				if (r[key] != null)
					u.preference[key] = r[key].Type == JTokenType.Boolean ? ((bool)r[key] ? 1 : 0) : r[key].DeepClone();
		}

		// The guide's help (Live2D Q&A): the questions of a screen (view: its name), the sub-questions of a question that has
		// them (isParent 1) or the answer of one (view: its refId).
		private JObject Questions(JObject r)
		{
			string view = S(r, "view");
			JToken answer = _data["answers"][view], questions = _data["questions"][view];
			JObject data = answer != null ? new JObject { ["type"] = "answer", ["back"] = 1, ["result"] = answer.DeepClone() }
				: I(r, "isParent") == 1 && questions != null ? new JObject { ["type"] = "sub-question", ["back"] = 1, ["result"] = questions.DeepClone() }
				: new JObject { ["type"] = "question", ["back"] = 0, ["result"] = questions == null ? new JArray() : questions.DeepClone() };
			return new JObject { ["data"] = data };
		}

		// Gives a prize (reward box and missions) and counts it in the reply's data as RewardClaimData reads it.
		private void Give(User u, int type, int value, JObject data)
		{
			if (type == 3)
			{
				if (u.cards.Count >= u.inventoryCapacity)
					throw Fail(1, "The inventory is full.");
				((JArray)(data["cardList"] ?? (data["cardList"] = new JArray()))).Add(CardJson(NewCard(u, value, 1, false)));
				return;
			}
			string key = type == 1 ? "diamond" : type == 2 ? "coin" : type == 6 ? "friendPoint" : null;
			if (key == null)
				throw Stop("This reward cannot be given.");
			if (type == 1) u.diamond += value;
			else if (type == 2) u.coin += value;
			else u.friendPoint += value;
			data[key] = (data[key] == null ? 0 : (int)data[key]) + value;
		}

		// A mission by its id (done once its floor is cleared).
		private string[] Mission(int id)
		{
			return Missions.FirstOrDefault(m => int.Parse(m[0]) == id);
		}

		// The missions of gamedata: id|group title|title|floor to clear|prize type|prize value.
		private IEnumerable<string[]> Missions
		{
			get { return _data["missions"].Select(m => ((string)m).Split('|')); }
		}

		private static bool MissionDone(User u, string[] mission)
		{
			return u.completedFloors.Contains(int.Parse(mission[3]));
		}

		// The reward box (id|0|created|claimBefore|name|0|0|type|value|isNew) and the missions (JSONData.MissionRewardItemData).
		private JObject RewardList(User u)
		{
			JArray missions = new JArray(Missions.Select(m => string.Join("|", m[0], 1, 1, m[0], 1, m[3], 1, m[4], m[5], 0, 0, 0, 0, m[1], m[2],
				MissionDone(u, m) ? 1 : 0, MissionDone(u, m) ? 1 : 0, 1, u.claimedMissions.GetValueOrDefault(int.Parse(m[0])), 1)));
			JObject data = new JObject { ["bonusReward"] = new JArray(u.rewards.Select(g => string.Join("|", g.id, 0, g.created, 0, g.name, 0, 0, g.type, g.value, 1))), ["missionReward"] = missions };
			return UserReply(u, data);
		}

		private JObject RewardClaim(JObject r, User u)
		{
			RewardEntry gift = u.rewards.Find(g => g.id == I(r, "userRewardId"));
			if (gift == null)
				throw Stop("This reward is not in the reward box.");
			JObject data = new JObject();
			Give(u, gift.type, gift.value, data);
			u.rewards.Remove(gift);
			return UserBlock(u, data);
		}

		// Every coin (type "coin") or stone ("diamond") gift of the box at once.
		private JObject RewardClaimAll(JObject r, User u)
		{
			int type = S(r, "type") == "diamond" ? 1 : S(r, "type") == "coin" ? 2 : 0;
			JObject data = new JObject();
			foreach (RewardEntry gift in u.rewards.Where(g => g.type == type).ToList())
			{
				Give(u, gift.type, gift.value, data);
				u.rewards.Remove(gift);
			}
			return UserBlock(u, data);
		}

		private JObject MissionClaim(JObject r, User u)
		{
			string[] mission = Mission(I(r, "missionRewardId"));
			if (mission == null)
				throw Stop("There is no such mission.");
			if (!MissionDone(u, mission))
				throw Fail(1, "The mission is not complete.");
			if (u.claimedMissions.ContainsKey(int.Parse(mission[0])))
				throw Fail(2, "The mission's reward is already claimed.");
			JObject data = new JObject();
			Give(u, int.Parse(mission[4]), int.Parse(mission[5]), data);
			u.claimedMissions[int.Parse(mission[0])] = Now;
			return UserBlock(u, data);
		}

		private JObject ClaimRegularReward(User u)
		{
			string reward = "";
			if (Now >= u.nextRegularReward)
			{
				JToken pool = _data["regularReward"]["rewards"];
				reward = (string)pool[_random.Next(pool.Count())];
				int[] v = reward.Split('|').Take(3).Select(int.Parse).ToArray();
				if (v[0] == 0) AddItem(u, v[1], v[2]);
				else if (v[0] == 1) u.coin += v[1] * v[2];
				else if (v[0] == 2) u.friendPoint += v[1] * v[2];
				else if (v[0] == 5) u.diamond += v[1] * v[2];
				u.regularRewardCount++;
				u.nextRegularReward = Now + (int)_data["regularReward"]["seconds"];
			}
			return UserBlock(u, new JObject { ["reward"] = reward, ["nextRegularRewardTime"] = u.nextRegularReward, ["count"] = u.regularRewardCount });
		}

		private JObject RestoreStamina(User u)
		{
			Regen(u);
			if (u.diamond < Setting("diamondRestoreStamina"))
				throw Fail(4, "Not enough magic stones.");
			if (u.stamina >= MaxStamina(u))
				throw Fail(5, "Stamina is already full.");
			u.diamond -= Setting("diamondRestoreStamina");
			u.stamina += MaxStamina(u);
			return UserBlock(u);
		}

		private JObject ExtendFriend(User u)
		{
			if (u.diamond < Setting("diamondExtendFriendCapacity"))
				throw Fail(6, "Not enough magic stones.");
			if (u.friendCapacity + 5 > Setting("friendsCapacity"))
				throw Fail(1, "The friend list is at its largest.");
			u.diamond -= Setting("diamondExtendFriendCapacity");
			u.friendCapacity += 5;
			return UserBlock(u);
		}

		private JObject ExtendInventory(JObject r, User u)
		{
			int qty = Math.Max(1, I(r, "qty"));
			if (u.diamond < qty * Setting("diamondExtendInventory"))
				throw Fail(2, "Not enough magic stones.");
			if (u.inventoryCapacity + qty * 5 > Setting("inventoryCapacity"))
				throw Fail(3, "The inventory is at its largest.");
			u.diamond -= qty * Setting("diamondExtendInventory");
			u.inventoryCapacity += qty * 5;
			return UserBlock(u);
		}

		// Merging takes each material of the item's recipe (id@qty, the item itself among them) qty times for each of amount
		// results (mergeResult type^values).
		private JObject MergeItem(JObject r, User u)
		{
			ItemRow item;
			int amount = I(r, "amount");
			if (!_data.items.TryGetValue(I(r, "itemId"), out item) || item.material.Length == 0 || amount <= 0)
				throw Stop("This item cannot be merged.");
			if (item.material.Any(m => Count(u, m[0]) < m[1] * amount))
				throw Fail(1, "Not enough items to merge.");
			foreach (int[] m in item.material)
				AddItem(u, m[0], -m[1] * amount);
			JArray result = new JArray();
			for (int i = 0; i < amount; i++)
			{
				int value = item.mergeResultValues[_random.Next(item.mergeResultValues.Length)];
				if (item.mergeResultType == 0) AddItem(u, value, 1);
				else if (item.mergeResultType == 1) u.coin += value;
				else if (item.mergeResultType == 2) u.friendPoint += value;
				else if (item.mergeResultType == 3 || item.mergeResultType == 4) NewCard(u, value, 1, false);
				else if (item.mergeResultType == 5) u.diamond += value;
				result.Add(item.mergeResultType + "|" + value + "|1|1");
			}
			return UserBlock(u, new JObject { ["description"] = "", ["result"] = result });
		}

		// Stamina potions: each gives useResultEffect stamina; the reply's data is the stamina restored.
		private JObject UseItem(JObject r, User u)
		{
			ItemRow item;
			int amount = I(r, "amount");
			if (!_data.items.TryGetValue(I(r, "itemId"), out item) || (item.type != 4 && item.type != 6) || amount <= 0)
				throw Stop("This item cannot be used.");
			if (Count(u, item.id) < amount)
				throw Fail(1, "Not enough items.");
			Regen(u);
			AddItem(u, item.id, -amount);
			u.stamina += amount * item.useEffect;
			return UserBlock(u, amount * item.useEffect);
		}

		private static int Count(User u, int itemId)
		{
			int n;
			return u.items.TryGetValue(itemId, out n) ? n : 0;
		}

		private static void AddItem(User u, int itemId, int amount)
		{
			u.items[itemId] = Count(u, itemId) + amount;
			if (u.items[itemId] <= 0)
				u.items.Remove(itemId);
		}

		private int MaxStamina(User u)
		{
			return (int)_data["stamina"]["base"] + (int)_data["stamina"]["perLevel"] * u.level;
		}

		// One stamina point every restoreSeconds up to the maximum; the clock runs from the last point given.
		private void Regen(User u)
		{
			int step = (int)_data["stamina"]["restoreSeconds"];
			if (u.stamina >= MaxStamina(u))
			{
				u.lastStaminaRecharge = Now;
				return;
			}
			long points = (Now - u.lastStaminaRecharge) / step;
			u.stamina = (int)Math.Min(MaxStamina(u), u.stamina + points);
			u.lastStaminaRecharge = u.stamina >= MaxStamina(u) ? Now : u.lastStaminaRecharge + points * step;
		}

		// The player's level: 100 * n exp from level n to n + 1 (the game's UserLevelManager); a new level refills stamina.
		private bool AddExp(User u, int exp)
		{
			int before = u.level;
			u.exp += exp;
			while (u.level < Setting("maxLevel") && u.exp >= 50 * u.level * (u.level + 1))
				u.level++;
			if (u.level > before)
				u.stamina = Math.Max(u.stamina, MaxStamina(u));
			return u.level > before;
		}

		private CardState NewCard(User u, int monsterId, int level, bool diamondDraw)
		{
			MonsterRow m = _data.monsters[monsterId];
			CardState c = new CardState { cardId = _nextCardId++, monsterId = monsterId, exp = m.LevelToExp(Math.Min(level, m.maxLevel)), created = (int)Now, isDiamondDraw = diamondDraw ? 1 : 0 };
			u.cards[c.cardId] = c;
			Seen(u, monsterId, true);
			return c;
		}

		private static void Seen(User u, int monsterId, bool owned)
		{
			if (!u.appeared.Contains(monsterId)) u.appeared.Add(monsterId);
			if (owned && !u.collected.Contains(monsterId)) u.collected.Add(monsterId);
		}

		private int CardLevel(CardState c)
		{
			return _data.monsters[c.monsterId].ExpToLevel(c.exp);
		}

		// Exp for a card, up to its monster's maximum level.
		private void AddCardExp(CardState c, int exp)
		{
			MonsterRow m = _data.monsters[c.monsterId];
			c.exp = Math.Min(m.LevelToExp(m.maxLevel), c.exp + exp);
		}

		private static List<int> TeamCards(User u)
		{
			return u.teamList.Split('|', ',').Where(s => s.Length > 0).Select(int.Parse).Where(id => id != 0).ToList();
		}

		// The card other players borrow: the one the player set (user/helperSet), else the leader of the first team.
		private static CardState HelperCard(User u)
		{
			CardState c;
			return u.cards.TryGetValue(u.helperCardId, out c) ? c : u.cards[TeamCards(u)[0]];
		}

		// created|cardId|monsterId|level|exp|awakeSkillLV|skillLevel|skillExp|atkAP|hpAP|recAP|unassignAP|isDiamondDraw
		private string CardString(CardState c)
		{
			return string.Join("|", c.created, c.cardId, c.monsterId, CardLevel(c), c.exp, 0, c.skillLevel, c.skillExp, c.atkAP, c.hpAP, c.recAP, c.unassignAP, c.isDiamondDraw);
		}

		private JObject CardJson(CardState c)
		{
			return new JObject
			{
				["cardId"] = c.cardId, ["monsterId"] = c.monsterId, ["level"] = CardLevel(c), ["exp"] = c.exp, ["awakeSkillLV"] = 0, ["skillLevel"] = c.skillLevel, ["skillExp"] = c.skillExp,
				["created"] = c.created, ["atkAP"] = c.atkAP, ["hpAP"] = c.hpAP, ["recAP"] = c.recAP, ["unassignAP"] = c.unassignAP, ["isDiamondDraw"] = c.isDiamondDraw,
			};
		}

		// The "user" block (UserDataDetail).
		private JObject UserJson(User u)
		{
			Regen(u);
			return new JObject
			{
				["uid"] = u.uid, ["name"] = u.name, ["code"] = u.uid, ["statusCaption"] = u.caption, ["session"] = u.session, ["loginType"] = u.loginType, ["locale"] = u.locale,
				["localDateTime"] = DateTime.UtcNow.AddHours(u.timezone).ToString("yyyy-MM-dd HH:mm:ss"), ["timezone"] = u.timezone, ["lastLogin"] = u.lastLogin, ["loginCount"] = u.loginCount,
				["created"] = u.created, ["updated"] = Now, ["level"] = u.level, ["exp"] = u.exp, ["coin"] = u.coin, ["diamond"] = u.diamond, ["ring"] = 0, ["friendPoint"] = u.friendPoint,
				["friendCount"] = u.friends.Count, ["friendCapacity"] = u.friendCapacity, ["helperCardId"] = HelperCard(u).cardId, ["diamondDrawTotal"] = u.diamondDrawTotal,
				["inventoryCapacity"] = u.inventoryCapacity, ["cardCount"] = u.cards.Count, ["currentStamina"] = u.stamina, ["maxStamina"] = MaxStamina(u),
				["lastStaminaRecharge"] = u.lastStaminaRecharge, ["staminaRestoreCountdown"] = (int)_data["stamina"]["restoreSeconds"], ["urgentStageGroup"] = 0, ["servertime"] = Now,
				["teamSize"] = 5, ["teamNumber"] = u.teamNumber, ["teamList"] = u.teamList, ["dailyUpdateExpire"] = (Day + 1) * 86400 - Now,
				["notificationList"] = new JObject { ["newFriend"] = 0, ["newFdRequest"] = u.requests.Count, ["newReward"] = u.rewards.Count,
					["newMissionReward"] = Missions.Count(m => MissionDone(u, m) && !u.claimedMissions.ContainsKey(int.Parse(m[0]))), ["newMessage"] = u.unread.Values.Sum() },
			};
		}

		// A reply of the player's user row and its own data.
		private JObject UserReply(User u, JToken data)
		{
			return new JObject { ["user"] = UserJson(u), ["data"] = data };
		}

		// The full player (UserDataExtend): user, userData, every card and item, with the reply's own data.
		private JObject UserBlock(User u, JToken data = null)
		{
			JObject userData = new JObject
			{
				["completedFloorIds"] = new JArray(u.completedFloors), ["completedStageIds"] = new JArray(u.completedStages), ["playedFloorIds"] = new JArray(u.playedFloors),
				["lockedFloorIds"] = new JArray(), ["collectedMonsterIds"] = new JArray(u.collected), ["appearedMonsterIds"] = new JArray(u.appeared),
				["myFavourite"] = new JArray(u.favourite), ["topDisplay"] = new JArray(u.top), ["dailyPlayedStageIds"] = new JObject(),
			};
			if (u.preference != null)
				userData["preference"] = u.preference.DeepClone();
			// the player's best clear of each ranked floor: "floorId|score|rank"
			userData["floorStat"] = new JArray(_ranks.Where(p => p.Value.ContainsKey(u.uid)).Select(p => p.Key + "|" + p.Value[u.uid].score + "|" + RankLetter(p.Value[u.uid].score)));
			JObject block = new JObject
			{
				["user"] = UserJson(u), ["userData"] = userData, ["cards"] = new JArray(u.cards.Values.Select(CardString)),
				["userItems"] = new JArray(u.items.Select(i => i.Key + "|" + i.Value + "|" + u.created)),
			};
			if (data != null)
				block["data"] = data;
			return block;
		}
	}
}

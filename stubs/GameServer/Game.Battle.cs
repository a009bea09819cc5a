// Stand-in for the game server's floors: helpers, floor enter (the battle from gamedata.json), complete, retry, leaderboard.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Game
	{
		// Best clear of each player on each ranked floor.
		private readonly Dictionary<int, Dictionary<string, RankRecord>> _ranks = new Dictionary<int, Dictionary<string, RankRecord>>();

		// The guide from gamedata.json lends its card to anyone (the tutorial floor asks for it as helper uid 1).
		private CardState NpcCard()
		{
			JToken npc = _data["npcHelper"];
			MonsterRow m = _data.monsters[(int)npc["monsterId"]];
			return new CardState { cardId = (int)npc["cardId"], monsterId = m.id, exp = m.LevelToExp(m.maxLevel), skillLevel = m.skillCap, skillExp = SKILL_EXP[m.skillCap - 1] };
		}

		// cardId#monsterId#exp#level#skillLevel#awakeLevel#skillExp#atkAP#hpAP#recAP
		private string HelperCardString(CardState c)
		{
			return string.Join("#", c.cardId, c.monsterId, c.exp, CardLevel(c), c.skillLevel, 0, c.skillExp, c.atkAP, c.hpAP, c.recAP);
		}

		// uid|name|status|lastLogin|level|isBanned|helperCardId|helperCard|friendType|fbUid|created
		private JArray Helpers(User u)
		{
			JArray list = new JArray();
			foreach (User h in u.friends.Select(FindUser).Concat(_users.Values.Where(o => o != u && !u.friends.Contains(o.uid))).Take(9))
				list.Add(string.Join("|", h.uid, h.name, h.caption, h.lastLogin, h.level, 0, HelperCard(h).cardId, HelperCardString(HelperCard(h)), u.friends.Contains(h.uid) ? 1 : 0, "", h.created));
			JToken npc = _data["npcHelper"];
			list.Add(string.Join("|", (string)npc["uid"], (string)npc["name"], (string)npc["caption"], Now, (int)npc["level"], 0, (int)npc["cardId"], HelperCardString(NpcCard()), 0, "", 0));
			return list;
		}

		// The card lent by the player or the game's own helper of that uid (null: nobody).
		private CardState HelperOf(string uid)
		{
			User owner = FindUser(uid);
			return uid == (string)_data["npcHelper"]["uid"] ? NpcCard() : owner != null ? HelperCard(owner) : null;
		}

		private JObject ChooseHelper(User u)
		{
			return UserReply(u, new JObject { ["helpers"] = Helpers(u) });
		}

		private JObject FloorEnter(JObject r, User u)
		{
			FloorRow f;
			int floorId = I(r, "floorId");
			JToken battle = _data["battles"][floorId.ToString()];
			if (!_data.floors.TryGetValue(floorId, out f) || battle == null)
				throw Fail(1, "There is no such floor.");
			// the floor before it in its stage, or before a stage's first floor the stage that opens it, is cleared
			int previous = _data.StageFloors(f.stageId).Select(s => s.id).Where(id => id < floorId).DefaultIfEmpty(0).Max(), stage = _data.stagePrevious[f.stageId];
			if (previous != 0 ? !u.completedFloors.Contains(previous) : stage != 0 && !u.completedStages.Contains(stage))
				throw Fail(2, "Clear the floor before this one first.");
			// a stage of type LOCKED_ONEOFF, LOCKED_WEEKLY or UNLOCK_BY_CONDITION (the row's 15, 16, 20) opens once a clear unlocks it
			if (new[] { 15, 16, 20 }.Contains(_data.stageType[f.stageId]) && !u.unlockedStages.Contains(f.stageId))
				throw Fail(2, "This stage is locked.");
			Regen(u);
			// a stage bonus event of half stamina (type 1) halves it, rounded up, as the game shows it
			int stamina = Current("stageBonusEvent", 0).Any(e => e[2] == f.stageId.ToString() && e[3] == "1") ? (f.stamina + 1) / 2 : f.stamina;
			if (u.stamina < stamina)
				throw Fail(3, "Not enough stamina.");
			u.stamina -= stamina;
			List<int> team = Ids(u.teamList.Split('|')[I(r, "team")]);
			foreach (int monsterId in team.Where(id => id != 0).Select(id => u.cards[id].monsterId))
				u.used[monsterId] = u.used.GetValueOrDefault(monsterId) + 1;
			if (team.Count > 0 && team[0] != 0)
				u.leaders[u.cards[team[0]].monsterId] = u.leaders.GetValueOrDefault(u.cards[team[0]].monsterId) + 1;
			string helperUid = S(r, "helperUid");
			CardState helper = HelperOf(helperUid);
			u.battle = new BattleEntry { floorId = floorId, hash = Guid.NewGuid().ToString("N"), helperUid = helper != null ? helperUid : null, helperIsFriend = u.friends.Contains(helperUid), start = Now };
			if (!u.playedFloors.Contains(floorId))
				u.playedFloors.Add(floorId);
			foreach (JToken e in battle["enemy"])
				Seen(u, int.Parse(((string)e).Split('|')[2]), false);
			JObject floor = new JObject
			{
				["floorId"] = floorId, ["stageId"] = f.stageId, ["zoneId"] = _data.stageZone[f.stageId], ["title"] = f.title, ["noOfWaves"] = battle["waveList"].Count(),
				["stamina"] = f.stamina, ["floorExp"] = f.exp, ["floorCoin"] = f.coin, ["isFever"] = f.isFever, ["feverMode"] = f.feverMode, ["feverBonus"] = f.feverBonus, ["isRank"] = 0,
				["script"] = "", ["wavePositionList"] = battle["wavePositionList"].DeepClone(), ["bgmName"] = "50", ["bossBgmName"] = "51", ["brickType"] = 0, ["floorHash"] = u.battle.hash,
			};
			// the floor's conversations, as the JSON text ConversationManager reads: [{ wave, timing (0 the wave's start, 1 its end), lines:
			// [{ name, text, choices (none: a tap goes on) }] }]
			if (battle["script"] != null)
				floor["script"] = battle["script"].ToString(Formatting.None);
			return UserBlock(u, new JObject
			{
				["floor"] = floor,
				["helper"] = helper == null ? "" : string.Join("|", helper.cardId, helper.monsterId, helper.exp, CardLevel(helper), helper.skillLevel, helper.created, helper.atkAP, helper.hpAP, helper.recAP),
				["floorLimit"] = new JArray(f.floorLimit.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(l => l.Replace('@', '|'))),
				["enemy"] = battle["enemy"].DeepClone(), ["waveList"] = battle["waveList"].DeepClone(),
			});
		}

		private BattleEntry CheckBattle(JObject r, User u)
		{
			if (u.battle == null || u.battle.floorId != I(r, "floorId") || u.battle.hash != S(r, "floorHash"))
				throw Stop("This floor was not entered.");
			return u.battle;
		}

		// A won floor: the floor's exp to the player and to each card of the team (up to its maximum level), its coins, every
		// drop of its waves, the first clear's stone, its mission's message and the stage it unlocks, friend points for the helper.
		private JObject FloorComplete(JObject r, User u)
		{
			BattleEntry b = CheckBattle(r, u);
			FloorRow f = _data.floors[b.floorId];
			int coin = f.coin, diamonds = 0;
			JArray cardList = new JArray(), cardIds = new JArray(), items = new JArray();
			foreach (JToken enemy in _data["battles"][b.floorId.ToString()]["waveList"].SelectMany(w => w))
			{
				JToken drop = enemy["drop"];
				if (drop == null) continue;
				if ((string)drop["type"] == "money") coin += (int)drop["qty"];
				else if ((string)drop["type"] == "item")
				{
					AddItem(u, (int)drop["id"], (int)drop["qty"]);
					items.Add(drop["id"] + "|" + drop["qty"]);
				}
				else
				{
					CardState c = NewCard(u, (int)drop["id"], (int)drop["qty"], false);
					cardList.Add(CardJson(c));
					cardIds.Add(c.cardId);
				}
			}
			bool stageClear = false;
			JArray missionMessages = new JArray(), unlocked = new JArray();
			if (!u.completedFloors.Contains(f.id))
			{
				u.completedFloors.Add(f.id);
				diamonds = (int)_data["firstClearDiamond"];
				stageClear = _data.StageFloors(f.stageId).All(s => u.completedFloors.Contains(s.id));
				if (stageClear)
					u.completedStages.Add(f.stageId);
				// the missions this clear completes ("id|name") and the stages it unlocks
				foreach (string[] m in Missions.Where(m => int.Parse(m[3]) == f.id))
					missionMessages.Add(m[0] + "|" + m[1]);
				if (f.unlockStage != 0 && !u.unlockedStages.Contains(f.unlockStage))
				{
					u.unlockedStages.Add(f.unlockStage);
					unlocked.Add(f.unlockStage);
				}
			}
			JArray levelUpCards = new JArray();
			foreach (CardState c in Ids(S(r, "team")).Where(u.cards.ContainsKey).Select(id => u.cards[id]))
			{
				int level = CardLevel(c);
				AddCardExp(c, f.exp);
				if (CardLevel(c) > level)
					levelUpCards.Add(c.cardId);
			}
			int friendPoint = b.helperUid == null ? 0 : (int)_data["helperFriendPoint"][b.helperIsFriend ? "friend" : "adventurer"];
			u.coin += coin;
			u.diamond += diamonds;
			u.friendPoint += friendPoint;
			bool levelUp = AddExp(u, f.exp);
			// the choices made in the floor's conversations ("wave#timing#line#choice", comma-separated) are logged
			if (S(r, "ConversationChoice").Length > 0)
				Console.WriteLine("[server] floor/complete from " + u.uid + ": floor " + f.id + ", conversation choices " + S(r, "ConversationChoice"));
			if (S(r, "isPrefChanged") == "1")
				StorePreference(r, u);
			JObject data = new JObject
			{
				["isLvUp"] = levelUp, ["isStageClear"] = stageClear, ["cardList"] = cardList, ["cardIds"] = cardIds, ["gainDiamonds"] = diamonds,
				["gainCoin"] = coin, ["gainExp"] = f.exp, ["gainFdPt"] = friendPoint, ["items"] = items, ["cardLevelUpExp"] = f.exp, ["levelUpCard"] = levelUpCards,
			};
			if (f.showRanking == 1)
				data["rankData"] = Rank(u, b, r);
			if (_data.stageType[f.stageId] == 1)
				CycleScore(u, f, r, data);
			u.battle = null;
			JObject reply = UserBlock(u, data);
			if (unlocked.Count > 0)
				reply["userData"]["unlockedStageIds"] = unlocked;
			if (missionMessages.Count > 0)
				reply["missionMessages"] = missionMessages;
			return reply;
		}

		// A clear's score falls with the seconds between floor enter and complete; the best one counts. The clear's rank data:
		// its stats from the battle's (battleStat "coin|item|exp|turns|…"; battleTurnStat a row a turn, BattleStatLog's fields
		// joined by "|": combo the 48th, maxChain the 54th, attack the 57th, from 0), the whole score from the time, and its
		// rank a letter down from S for each 300 points under 3600 (F at most).
		private JObject Rank(User u, BattleEntry b, JObject r)
		{
			long time = Now - b.start;
			CardState helper = b.helperUid == null ? null : HelperOf(b.helperUid);
			IEnumerable<CardState> members = Ids(S(r, "team")).Select(id => u.cards.GetValueOrDefault(id)).Append(helper);
			RankRecord record = new RankRecord
			{
				uid = u.uid, score = (int)Math.Max(1, 3600 - time), timeUsed = time, updated = Now,
				team = string.Join(",", members.Select(c => c == null ? "0#0#0" : c.monsterId + "#" + CardLevel(c) + "#" + c.skillLevel)),
			};
			Dictionary<string, RankRecord> floor;
			if (!_ranks.TryGetValue(b.floorId, out floor))
				_ranks[b.floorId] = floor = new Dictionary<string, RankRecord>();
			RankRecord best;
			if (!floor.TryGetValue(u.uid, out best) || best.score < record.score)
				floor[u.uid] = record;
			List<string[]> turns = S(r, "battleTurnStat").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(t => t.Split('|')).ToList();
			Func<int, IEnumerable<int>> stat = i => turns.Select(t => int.Parse(t[i])).DefaultIfEmpty();
			return new JObject
			{
				["avgCC"] = stat(54).Average().ToString("0.0"), ["avgCB"] = stat(48).Average().ToString("0.0"), ["turn"] = int.Parse(S(r, "battleStat").Split('|')[3]),
				["maxDmg"] = stat(57).Max(), ["totalDmg"] = stat(57).Sum(), ["time_used"] = time, ["maxCombo"] = stat(48).Max(), ["maxComboChain"] = stat(54).Max(),
				["CScore"] = 0, ["CCScore"] = 0, ["turnScore"] = 0, ["opsTimeScore"] = record.score, ["maxDmgScore"] = 0, ["score"] = record.score,
				["rank"] = RankLetter(record.score),
			};
		}

		private static string RankLetter(int score)
		{
			return "SABCDEF".Substring(Math.Min(6, (3600 - score) / 300), 1);
		}

		// A cycle floor's end, won or lost (the game completes it either way): endWave, the waves beaten as the game sends it, each
		// worth cycleScore's wave points; its completed points when every wave was beaten, its boss points when the last wave held a
		// boss (an enemy row's isBoss) and so fell too; eventScore their sum, added to the player's total on the stage (totalEventScore).
		private void CycleScore(User u, FloorRow f, JObject r, JObject data)
		{
			JToken battle = _data["battles"][f.id.ToString()], score = _data["cycleScore"];
			int waves = battle["waveList"].Count(), endWave = Math.Min(I(r, "endWave"), waves);
			HashSet<int> last = battle["waveList"].Last().Select(e => (int)e["enemyDataId"]).ToHashSet();
			bool boss = endWave == waves && battle["enemy"].Select(e => ((string)e).Split('|')).Any(e => last.Contains(int.Parse(e[0])) && e[28] == "1");
			data["endWave"] = endWave;
			data["waveScore"] = endWave * (int)score["wave"];
			data["completedScore"] = endWave == waves ? (int)score["completed"] : 0;
			data["bossScore"] = boss ? (int)score["boss"] : 0;
			data["eventScore"] = (int)data["waveScore"] + (int)data["completedScore"] + (int)data["bossScore"];
			data["totalEventScore"] = u.eventScores[f.stageId] = u.eventScores.GetValueOrDefault(f.stageId) + (int)data["eventScore"];
		}

		private JObject FloorRetry(JObject r, User u)
		{
			CheckBattle(r, u);
			if (u.diamond < Setting("diamondFloorRetry"))
				throw Fail(1, "Not enough magic stones.");
			u.diamond -= Setting("diamondFloorRetry");
			return UserBlock(u);
		}

		// uid|name|status|lastLogin|level|helperCardId|helperCard|rank|score|timeUsed|team|updated
		private JObject Leaderboard(JObject r, User u)
		{
			Dictionary<string, RankRecord> floor = _ranks.GetValueOrDefault(I(r, "floorId")) ?? new Dictionary<string, RankRecord>();
			List<RankRecord> order = floor.Values.OrderByDescending(x => x.score).ThenBy(x => x.updated).ToList();
			Func<RankRecord, string> row = x =>
			{
				User p = FindUser(x.uid);
				CardState c = HelperCard(p);
				return string.Join("|", p.uid, p.name, p.caption, p.lastLogin, p.level, c.cardId, HelperCardString(c) + "#" + c.unassignAP, order.IndexOf(x) + 1, x.score, x.timeUsed, x.team, x.updated);
			};
			JObject data = new JObject { ["topUsers"] = new JArray(order.Take(10).Select(row)), ["nextUpdateTime"] = Now };
			if (floor.ContainsKey(u.uid))
				data["selfRecord"] = row(floor[u.uid]);
			return UserBlock(u, data);
		}
	}
}

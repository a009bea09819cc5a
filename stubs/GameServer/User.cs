// Stand-in for the game server's player records, kept in memory.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class CardState
	{
		public int cardId, monsterId, exp, skillLevel = 1, skillExp, created, atkAP, hpAP, recAP, unassignAP, isDiamondDraw;
	}

	public class MailEntry
	{
		public string from, content;
		public long time;
	}

	// A gift in the player's reward box: its prize type (1 stones, 2 coins, 3 a card of the monster, 6 friend points) and value.
	public class RewardEntry
	{
		public int id, type, value;
		public string name;
		public long created;
	}

	// The floor a player entered and has not finished yet.
	public class BattleEntry
	{
		public int floorId;
		public string hash, helperUid;
		public bool helperIsFriend;
		public long start;
	}

	public class RankRecord
	{
		public string uid, team;
		public int score;
		public long timeUsed, updated;
	}

	public class User
	{
		public string uid, name, loginToken, loginType, session, caption = "", locale = "en_US", teamList;
		public long sessionDay, created, lastLogin, lastStaminaRecharge, nextRegularReward;
		public int timezone, loginCount, level = 1, exp, coin, diamond, friendPoint, stamina, inventoryCapacity, friendCapacity, teamNumber, diamondDrawTotal, regularRewardCount, helperCardId;
		public Dictionary<int, CardState> cards = new Dictionary<int, CardState>();
		public SortedDictionary<int, int> items = new SortedDictionary<int, int>();
		public List<int> completedFloors = new List<int>(), completedStages = new List<int>(), playedFloors = new List<int>(), collected = new List<int>(), appeared = new List<int>(), favourite = new List<int>(), top = new List<int>();
		public List<RewardEntry> rewards = new List<RewardEntry>();
		// Missions whose reward is claimed: mission id -> time.
		public Dictionary<int, long> claimedMissions = new Dictionary<int, long>();
		public JObject preference;
		public List<string> friends = new List<string>();
		// Friend requests sent to this player: sender uid -> time.
		public Dictionary<string, long> requests = new Dictionary<string, long>();
		// Conversations by the other player's uid, and how many of their messages are unread.
		public Dictionary<string, List<MailEntry>> mail = new Dictionary<string, List<MailEntry>>();
		public Dictionary<string, int> unread = new Dictionary<string, int>();
		public BattleEntry battle;
		// How often each monster went into a floor in the team, and as its leader: monster id -> floor enters.
		public Dictionary<int, int> used = new Dictionary<int, int>(), leaders = new Dictionary<int, int>();
		// The player's event score on each cycle stage, all its plays together: stage id -> score.
		public Dictionary<int, int> eventScores = new Dictionary<int, int>();
		// The stages the player's clears have unlocked (a floor row's stage to unlock).
		public List<int> unlockedStages = new List<int>();
	}
}

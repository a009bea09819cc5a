// Stand-in for the game server's social side: player search, friend requests, friends and mail between friends.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Game
	{
		// uid|name|status|lastLogin|level|friendCount|friendCapacity|isBanned|helperCardId|helperCard|friendType|fbUid|created|earnFP
		private string FriendString(User f)
		{
			return string.Join("|", f.uid, f.name, f.caption, f.lastLogin, f.level, f.friends.Count, f.friendCapacity, 0, HelperCard(f).cardId, HelperCardString(HelperCard(f)), 1, "", f.created, 0);
		}

		// uid|requestTime|name|status|lastLogin|level|isBanned|helperCardId|helperCard
		private string RequestString(User f, long time)
		{
			return string.Join("|", f.uid, time, f.name, f.caption, f.lastLogin, f.level, 0, HelperCard(f).cardId, HelperCardString(HelperCard(f)));
		}

		private User Other(JObject r, string key, User u)
		{
			User t = FindUser(S(r, key));
			if (t == null || t == u)
				throw Fail(1, "There is no player with this ID.");
			return t;
		}

		private JObject Search(JObject r, User u)
		{
			User t = Other(r, "targetUid", u);
			CardState c = HelperCard(t);
			return new JObject
			{
				["data"] = new JObject
				{
					["userData"] = new JObject
					{
						["uid"] = t.uid, ["name"] = t.name, ["level"] = t.level, ["statusCaption"] = t.caption, ["lastLogin"] = t.lastLogin,
						["helperCard"] = string.Join("#", c.cardId, c.monsterId, c.exp, CardLevel(c), c.skillLevel, 0), ["isFriend"] = u.friends.Contains(t.uid),
					},
				},
			};
		}

		// The five monsters most often in the floors entered, with the times: monsterId#times|...
		private static string Top5(Dictionary<int, int> times)
		{
			return string.Join("|", times.OrderByDescending(m => m.Value).ThenBy(m => m.Key).Take(5).Select(m => m.Key + "#" + m.Value));
		}

		// A player's profile (UserPortfolioData, FriendPortfolioData): the monsters most used in floors, the monsters collected, the floors cleared.
		private JObject Portfolio(JObject r, User u)
		{
			User t = r["targetUid"] == null ? u : Other(r, "targetUid", u);
			int last = t.completedFloors.DefaultIfEmpty(0).Max();
			JObject data = new JObject
			{
				["uid"] = t.uid, ["name"] = t.name, ["statusCaption"] = t.caption, ["level"] = t.level, ["fbuid"] = "", ["loginCount"] = t.loginCount,
				["unlockCard"] = t.collected.Count + "|" + _data.monsters.Count, ["mainStoryProgress"] = last == 0 ? "" : last + "|" + 100 * t.completedFloors.Count / _data.floors.Count,
				["top5UsedMonsterId"] = Top5(t.used), ["top5LeaderMonsterId"] = Top5(t.leaders),
				["top5UsedHelperMonsterId"] = "", ["topUsedFriendUId"] = "",
			};
			return UserReply(u, data);
		}

		private JObject FriendRequestSend(JObject r, User u)
		{
			User t = Other(r, "targetUid", u);
			if (u.friends.Contains(t.uid))
				throw Fail(2, "You are friends already.");
			if (t.requests.ContainsKey(u.uid))
				throw Fail(3, "The request was sent already.");
			t.requests[u.uid] = Now;
			return UserBlock(u);
		}

		// Subcodes the game handles: 1 no such request, 2 own friend list full, 4 the other's list full.
		private void Accept(User u, string uid)
		{
			User t = FindUser(uid);
			if (t == null || !u.requests.ContainsKey(uid))
				throw Fail(1, "There is no such friend request.");
			if (u.friends.Count >= u.friendCapacity)
				throw Fail(2, "Your friend list is full.");
			if (t.friends.Count >= t.friendCapacity)
				throw Fail(4, "The other player's friend list is full.");
			u.requests.Remove(uid);
			t.requests.Remove(u.uid);
			u.friends.Add(uid);
			t.friends.Add(u.uid);
		}

		private JObject FriendRequestAccept(JObject r, User u)
		{
			Accept(u, S(r, "targetUid"));
			return UserBlock(u);
		}

		private JObject FriendRequestAcceptAll(User u)
		{
			foreach (string uid in u.requests.Keys.ToList())
			{
				User t = FindUser(uid);
				if (u.friends.Count < u.friendCapacity && t.friends.Count < t.friendCapacity)
					Accept(u, uid);
			}
			return UserBlock(u);
		}

		private JObject FriendRemove(JObject r, User u)
		{
			User t = Other(r, "targetUid", u);
			u.friends.Remove(t.uid);
			t.friends.Remove(u.uid);
			return UserBlock(u);
		}

		// mailbox: other uid -> "unread|last message|time", friendList: the friends (the game drops mail of anyone else).
		private JObject MailBox(User u)
		{
			JObject box = new JObject();
			foreach (KeyValuePair<string, List<MailEntry>> c in u.mail.Where(c => u.friends.Contains(c.Key) && c.Value.Count > 0))
				box[c.Key] = u.unread.GetValueOrDefault(c.Key) + "|" + c.Value.Last().content + "|" + c.Value.Last().time;
			return UserReply(u, new JObject { ["mailbox"] = box, ["friendList"] = new JArray(u.friends.Select(f => FriendString(FindUser(f)))) });
		}

		// The conversation with to_uid, oldest first: "content|senderUid|x|sendTime"; it is read now.
		private JObject ReadMsg(JObject r, User u)
		{
			User t = Other(r, "to_uid", u);
			u.unread.Remove(t.uid);
			return UserReply(u, new JArray(u.mail.GetValueOrDefault(t.uid, new List<MailEntry>()).Select(m => m.content + "|" + m.from + "|0|" + m.time)));
		}

		private static List<MailEntry> Conversation(User u, string other)
		{
			List<MailEntry> list;
			if (!u.mail.TryGetValue(other, out list))
				u.mail[other] = list = new List<MailEntry>();
			return list;
		}

		private JObject SendMsg(JObject r, User u)
		{
			User t = Other(r, "to_uid", u);
			string text = S(r, "msg").Replace('|', '/').Trim();
			if (!u.friends.Contains(t.uid) || text.Length == 0)
				throw Stop("Mail goes to friends only, and it needs a text.");
			MailEntry m = new MailEntry { from = u.uid, content = text, time = Now };
			Conversation(u, t.uid).Add(m);
			Conversation(t, u.uid).Add(m);
			t.unread[u.uid] = t.unread.GetValueOrDefault(u.uid) + 1;
			return new JObject();
		}
	}
}

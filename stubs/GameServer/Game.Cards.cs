// Stand-in for the game server's cards: merge, evolve, sell, amplify, top/favourite and the three lucky draws.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Game
	{
		// The skill exp each skill level starts at (CardView.activeSkillLvUpTable: level 2 from 1, level 3 from 3, ...).
		private static readonly int[] SKILL_EXP = { 0, 1, 3, 6, 10, 14, 19, 24, 30, 36, 42, 49, 56, 63, 71 };

		// Materials: the player's cards, not the target, not in a team.
		private List<CardState> Materials(User u, IEnumerable<int> ids, int targetId)
		{
			List<int> list = ids.ToList();
			List<int> team = TeamCards(u);
			if (list.Count == 0 || list.Distinct().Count() != list.Count || list.Any(id => id == targetId || !u.cards.ContainsKey(id) || team.Contains(id)))
				throw Stop("These cards cannot be used.");
			return list.Select(id => u.cards[id]).ToList();
		}

		private void RemoveCards(User u, IEnumerable<CardState> cards)
		{
			foreach (CardState c in cards)
			{
				u.cards.Remove(c.cardId);
				u.top.Remove(c.cardId);
				u.favourite.Remove(c.cardId);
			}
		}

		private CardState OwnCard(User u, int cardId)
		{
			CardState c;
			if (!u.cards.TryGetValue(cardId, out c))
				throw Stop("This card is not yours.");
			return c;
		}

		// The game's merge (InventoryController.CalculateMergeExp, GameMaths.MergeCoin): each material gives its merge exp,
		// half as much again for the target's attribute, for 100 coins times the target's level; a lucky merge gives 1.5 or 2 times.
		// A material of the same monster gives one skill exp; the skill level is the one that exp reaches, up to the monster's cap.
		private JObject CardMerge(JObject r, User u)
		{
			CardState target = OwnCard(u, I(r, "sourceCardId"));
			List<CardState> materials = Materials(u, Ids(S(r, "targetCardIds")), target.cardId);
			MonsterRow m = _data.monsters[target.monsterId];
			int cost = materials.Count * 100 * CardLevel(target);
			if (u.coin < cost)
				throw Stop("Not enough coins.");
			int exp = 0;
			foreach (CardState c in materials)
			{
				MonsterRow cm = _data.monsters[c.monsterId];
				int e = cm.baseMergeExp + cm.incMergeExp * (CardLevel(c) - 1);
				exp += cm.attribute == m.attribute ? (int)(e * 1.5f) : e;
			}
			int roll = _random.Next(100), bonus = roll < 5 ? 3 : roll < 20 ? 2 : 1;
			AddCardExp(target, exp * (bonus + 1) / 2);
			target.skillExp += materials.Count(c => c.monsterId == target.monsterId);
			target.skillLevel = Math.Min(Math.Max(1, m.skillCap), SKILL_EXP.Count(e => e <= target.skillExp));
			u.coin -= cost;
			RemoveCards(u, materials);
			return UserBlock(u, new JObject { ["coin"] = cost, ["bonus"] = bonus, ["card"] = CardJson(target) });
		}

		// A card at its maximum level with exactly the monster's evolve materials becomes the next monster at level 1.
		private JObject CardEvolve(JObject r, User u)
		{
			List<Tuple<CardState, List<CardState>>> evolves = new List<Tuple<CardState, List<CardState>>>();
			foreach (JToken e in (JArray)r["evolveCardList"] ?? new JArray())
			{
				CardState card = OwnCard(u, (int)e["sourceCardId"]);
				MonsterRow m = _data.monsters[card.monsterId];
				List<CardState> materials = Materials(u, e["targetCardIds"].Select(t => (int)t), card.cardId);
				if (m.evolveTo == 0 || CardLevel(card) < m.maxLevel || !materials.Select(c => c.monsterId).OrderBy(x => x).SequenceEqual(m.evolveFrom.OrderBy(x => x)))
					throw Stop("This card cannot evolve with these materials.");
				evolves.Add(Tuple.Create(card, materials));
			}
			if (evolves.Count == 0 || evolves.SelectMany(e => e.Item2).Distinct().Count() != evolves.Sum(e => e.Item2.Count))
				throw Stop("Nothing to evolve.");
			foreach (Tuple<CardState, List<CardState>> e in evolves)
			{
				e.Item1.monsterId = _data.monsters[e.Item1.monsterId].evolveTo;
				e.Item1.exp = 0;
				Seen(u, e.Item1.monsterId, true);
				RemoveCards(u, e.Item2);
			}
			return UserBlock(u, new JObject { ["card"] = new JArray(evolves.Select(e => CardJson(e.Item1))) });
		}

		// Card.sellCoin: baseSellCoin + incSellCoin * level.
		private JObject CardSell(JObject r, User u)
		{
			List<CardState> cards = Materials(u, Ids(S(r, "targetCardIds")), 0);
			foreach (CardState c in cards)
			{
				MonsterRow m = _data.monsters[c.monsterId];
				u.coin += m.baseSellCoin + m.incSellCoin * CardLevel(c);
			}
			RemoveCards(u, cards);
			return UserBlock(u);
		}

		// Amplify (AmplificationUI): the card's monster names its materials: a card of a series of apSeries gives 1 AP, a monster
		// of apDirectUp a whole AP level (5); the points, up to the AP the card can still take (its monster's maxAP), go to the
		// stat of amplifyType (0 hp, 1 attack, 2 recovery).
		private JObject CardAmplify(JObject r, User u)
		{
			CardState target = OwnCard(u, I(r, "sourceCardId"));
			List<CardState> materials = Materials(u, Ids(S(r, "targetCardIds")), target.cardId);
			MonsterRow m = _data.monsters[target.monsterId];
			Func<CardState, int> give = c => m.apDirectUp.Contains(c.monsterId) ? 5 : m.apSeries.Contains(_data.monsters[c.monsterId].series) ? 1 : 0;
			int type = I(r, "amplifyType"), room = m.maxAP - target.hpAP - target.atkAP - target.recAP - target.unassignAP;
			if (room <= 0 || type < 0 || type > 2 || materials.Any(c => give(c) == 0))
				throw Stop("This card cannot be amplified with these materials.");
			int points = Math.Min(room, materials.Sum(give));
			if (type == 0) target.hpAP += points;
			else if (type == 1) target.atkAP += points;
			else target.recAP += points;
			RemoveCards(u, materials);
			return UserBlock(u, new JObject { ["coin"] = 0, ["bonus"] = 1, ["card"] = CardJson(target) });
		}

		private JObject CardSetTopFav(JObject r, User u)
		{
			u.top = Ids(S(r, "topdisplayCardIds")).Where(u.cards.ContainsKey).ToList();
			u.favourite = Ids(S(r, "favouriteCardIds")).Where(u.cards.ContainsKey).ToList();
			return UserBlock(u);
		}

		// A machine of luckydrawEvent (type 0 stones, 1 friend points, 2 the item typeValue) costs typeCount a draw and gives
		// a seeded random pick of its machineCards; ten stone draws give eleven cards, the first stone draw is free.
		private JObject Draw(JObject r, User u, int type, int noCurrency, int bagFull)
		{
			MachineRow machine;
			int quantity = Math.Max(1, I(r, "quantity"));
			if (!_data.machines.TryGetValue(I(r, "machine"), out machine) || machine.type != type)
				throw Stop("There is no such lucky draw machine.");
			int count = type == 0 && quantity == 10 ? 11 : quantity;
			if (u.cards.Count + count > u.inventoryCapacity)
				throw Fail(bagFull, "The inventory is full.");
			int cost = type == 0 && quantity == 1 && u.diamondDrawTotal == 0 ? 0 : machine.typeCount * quantity;
			int have = type == 0 ? u.diamond : type == 1 ? u.friendPoint : Count(u, machine.typeValue);
			if (have < cost)
				throw Fail(noCurrency, type == 0 ? "Not enough magic stones." : type == 1 ? "Not enough friend points." : "Not enough items.");
			if (type == 0) u.diamond -= cost;
			else if (type == 1) u.friendPoint -= cost;
			else AddItem(u, machine.typeValue, -cost);
			JToken pool = _data["machineCards"][machine.id.ToString()];
			List<CardState> cards = Enumerable.Range(0, count).Select(i => NewCard(u, (int)pool[_random.Next(pool.Count())], 1, type == 0)).ToList();
			if (type == 0)
				u.diamondDrawTotal += count;
			return UserBlock(u, new JObject { ["cardList"] = new JArray(cards.Select(CardJson)), ["cardIds"] = new JArray(cards.Select(c => c.cardId)) });
		}
	}
}

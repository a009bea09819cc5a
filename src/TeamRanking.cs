/*
 * Grades a team from its members. Each member whose card is in the user's card dictionary and has
 * a monster adds 2 × level ÷ maxLevel, the leader in position 0 adds its leader skill's score over
 * those cards, and the total is scaled so 20 points reaches Rank.S, which is also the cap.
 */
using System.Collections.Generic;

// The server sends no grade table: this one is the project's.
public static class TeamRanking
{
	public static Rank CalculateTeam(Dictionary<int, int> team)
	{
		List<Card> cards = new List<Card>();
		foreach (KeyValuePair<int, int> member in team)
		{
			Card card;
			if (YPData.userData.cardDic.TryGetValue(member.Value, out card) && card.monster != null)
				cards.Add(card);
		}
		float points = 0f;
		Card leader;
		if (team.ContainsKey(0) && YPData.userData.cardDic.TryGetValue(team[0], out leader) && leader.monster != null && leader.leaderSkill != null)
			points += leader.leaderSkill.GetTeamRankScore(cards);
		foreach (Card card in cards)
			points += 2f * card.level / card.maxLevel;
		// Truncates toward zero: 10 points gives half of Rank.S's value, rounded down.
		int rank = (int)(points * (int)Rank.S / 20f);
		return (Rank)System.Math.Min(rank, (int)Rank.S);
	}
}

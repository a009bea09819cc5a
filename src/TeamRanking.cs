using System.Collections.Generic;

// Grades a team (position -> cardId). The server sends no table; the grade comes from the data the cards hold:
// the leader skill's fit (CardLeaderSkill.GetTeamRankScore, 2 points a fitting member) plus up to 2 points a
// member for its level, 0..20 points spread over F..S.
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
		int rank = (int)(points * (int)Rank.S / 20f);
		return (Rank)System.Math.Min(rank, (int)Rank.S);
	}
}

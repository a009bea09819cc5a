/*
 * Holds one leaderboard entry, filled either from a parsed floor-top JSON record or, through
 * GenerateMyDefaultData, from the current user's data as a placeholder marked isDefaultData with
 * rank 0. RankToString turns the stored rank into display text.
 */
using System.Collections.Generic;
using UnityEngine;

public class UserRankData
{
	//common date
	public int uid;
	public string name;
	public string statusCaption;
	public long lastLogin;
	public int level;
	public int helperCardId;
	public Card helperCard;
	public int rank;
	public int score;
	public long timeUsed;
	public bool isDefaultData;

	//UserRank
	public List<TeamMember> teamMembers;

	//LineRank
	public long updated;

	public class TeamMember
	{
		public int monsterId;
		public int level;
		public int skillLevel;

		public TeamMember ()
		{
			monsterId = 0;
			level = 0;
			skillLevel = 0;
		}

		public TeamMember (JSONData.floorTopUserData.TeamMember _teamMember)
		{
			monsterId = _teamMember.monsterId;
			level = _teamMember.level;
			skillLevel = _teamMember.skillLevel;
		}
	}
		
	public UserRankData ()
	{
		
	}

	public UserRankData (JSONData.floorTopUserData _floorData)
	{
		isDefaultData = false;
		uid = _floorData.uid;
		name = _floorData.name;
		statusCaption = _floorData.statusCaption;
		lastLogin = _floorData.lastLogin;
		level = _floorData.level;
		helperCardId = _floorData.helperCardId;
		helperCard = new Card (_floorData.helperCard);
		rank = _floorData.rank;
		score = _floorData.score;
		timeUsed = _floorData.timeUsed;
		teamMembers = new List<TeamMember> ();
		// A null or empty source array leaves an empty list, not null. Null slots become all-zero
		// members, so the list keeps one entry per source slot.
		if (_floorData.teamMember != null && _floorData.teamMember.Length > 0) {
			for (int i = 0; i < _floorData.teamMember.Length; i++) {
				if (_floorData.teamMember [i] != null) {
					TeamMember teamMember = new TeamMember (_floorData.teamMember [i]);
					teamMembers.Add (teamMember);
				} else {
					TeamMember teamMember = new TeamMember ();
					teamMembers.Add (teamMember);
				}
			}
		}
		updated = _floorData.updated;
	}

	public void GenerateMyDefaultData ()
	{
		UserData userData = YPData.userData;
		isDefaultData = true;
		// The user's uid is held as a string and parsed here, so a non-numeric value throws a
		// FormatException.
		uid = userData != null ? int.Parse (userData.uid) : 0;
		name = userData != null ? userData.displayName : string.Empty;
		statusCaption = userData != null ? userData.statusMessage : string.Empty;
		lastLogin = 0;
		level = userData != null ? userData.lv : 0;
		helperCardId = userData != null ? userData.helperCardId : 0;
		helperCard = userData != null ? userData.helperCard.Clone () : null;
		rank = 0;
		timeUsed = 0;
		// Unlike the JSON constructor, which always builds a list, this leaves teamMembers null,
		// so readers must check for null.
		teamMembers = null;
		updated = 0;
	}

	public string RankToString ()
	{
		// Rank 0 means no rank. For example, 150 gives "150", 201 gives the out-of-200 label, and
		// a negative rank gives an empty string.
		if (rank == 0) {
			return LM.Text ("LABEL_LEADERBOARD_NORANK", TranslationTable.MCSV);
		} else if (rank > 200) {
			return LM.Text ("LABEL_LEADERBOARD_OUTOF200", TranslationTable.MCSV);
		} else if (rank > 0 && rank <= 200) {

			return rank.ToString ();
		} else {
			return string.Empty;
		}
	}
}

/*
 * Holds one leader skill's id, type, icon, category and a jagged table of parameters in protected
 * value types. It builds name and description text keys from the id and scores a team against the
 * skill. GetTeamRankScore picks its rule from the category and reads its targets from the table,
 * so the rows the constructor filled must match what the category reads.
 */
using System.Collections.Generic;
using AntiCheatTools.ProtectedTypes;

[System.Serializable]
public class CardLeaderSkill {
    /// <summary>
    /// Builds an empty skill with eight one-element rows set to 0. Type, icon and category stay 0,
    /// so GetTeamRankScore matches no case and returns 0.
    /// </summary>
    public CardLeaderSkill(int skill_id){
		skillId = skill_id;
		_param = new floatProtected[8][];
		for(int i = 0; i < _param.Length; i++){
			_param[i] = new floatProtected[1];
			_param[i][0] = 0;
		}
	}
	
	public CardLeaderSkill(int skill_id, int tId, int icon_id, int cat,  float[][] param){
		skillId = skill_id;
		_typeId = (intProtected)tId;
		_iconId = (intProtected)icon_id;
		_category = (intProtected)cat;
		_param = new floatProtected[param.Length][];
		for(int i = 0; i < _param.Length; i++){
			// A null row stays null, and any scoring case that reads it throws
			// NullReferenceException.
			if(param[i] == null){
				_param[i] = null;
			}else{
				_param[i] = new floatProtected[param[i].Length];
				for(int j = 0; j < _param[i].Length; j++){
					_param[i][j] = (floatProtected)param[i][j];
				}
			}
		}
	}

	private floatProtected[][] _param;

	private intProtected _skillId = 0;
	public int skillId{
		get{return _skillId;}
		set{_skillId = value;}
	}
	
	private intProtected _typeId = 0;
	public int typeId{
		get{return _typeId;}
	}
	
	private intProtected _iconId = 0;
	public int iconId{
		get{return _iconId;}
	}
	
	private intProtected _category = 0;
	public int category{
		get{return _category;}
	}

	public floatProtected[][] param
	{
		get{ return _param; }
	}
	
	public string name{
		get{
			return LM.Text("LeaderSkillName_"+skillId, TranslationTable.MCSV);
		}
	}
	
	public string description{
		get{
			return LM.Text("LeaderSkillDescription_"+skillId, TranslationTable.MCSV);
		}
	}

	/// <summary>
	/// Each card that meets the category's condition adds 2, and unlisted categories give 0. For
	/// example, category 1 with param[0][0] of 3, where three of five cards have race 3, scores 6.
	/// </summary>
	public int GetTeamRankScore(List<Card> teamCard)
	{
		float score = 0f;

		List<AttributeType> attributes;
		switch(category)
		{
		case 1:
		case 2:
		case 30:
			for(int i = 0; i < teamCard.Count; i++)
			{
				if((int)teamCard[i].race == (int)param[0][0])
				{
					score += 2;
				}
			}
			break;
		case 3:
		case 15:
		case 18:
		case 19:
		case 28:
		case 29:
		case 31:
			for(int i = 0; i < teamCard.Count; i++)
			{
				if((int)teamCard[i].attribute == (int)param[0][0])
				{
					score += 2;
				}
			}
			break;
		case 4:
			for(int i = 0; i < teamCard.Count; i++)
			{
				// Needs at least two rows. A card matching the attribute, the race or both counts
				// once.
				if((int)teamCard[i].attribute == (int)param[0][0] ||
				   (int)teamCard[i].race == (int)param[1][0])
				{
					score += 2;
				}
			}
			break;
		case 5:
		case 6:
		case 7:
		case 8:
		case 10:
		case 11:
		case 12:
		case 13:
		case 14:
		case 16:
		case 17:
		case 20:
		case 21:
		case 22:
		case 23:
		case 24:
		case 25:
		case 26:
		case 27:
			score = teamCard.Count * 2;
			break;
		// Each card adds 2 × distinct attributes / 5, and the float total is truncated. Five cards
		// with five different attributes score 5 × 2 = 10. Other counts give fractional shares, so
		// truncation can drop part of a point.
		case 9:
			attributes = new List<AttributeType>();
			for(int i = 0; i < teamCard.Count; i++)
			{
				if(!attributes.Contains(teamCard[i].attribute))
				{
					attributes.Add(teamCard[i].attribute);
				}
			}

			for(int i = 0; i < teamCard.Count; i++)
			{
				score += 2 * (float)attributes.Count / 5;
			}
			break;
		}

		return (int)score;
	}
}

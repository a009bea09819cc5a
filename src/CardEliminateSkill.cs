/*
 * Holds one elimination skill's ids, category, bonus and buff values and a jagged parameter table,
 * all in AntiCheatTools protected types, and looks up its localized name and description by skill
 * id.
 */
using AntiCheatTools.ProtectedTypes;

[System.Serializable]
public class CardEliminateSkill
{
	private intProtected _skillId = 0;
	private intProtected _typeId = 0;
	private intProtected _iconId = 0;
	private intProtected _category = 0;
	private intProtected _bonusType = 0;
	private AntiCheatTools.ProtectedTypes.intProtected _buffId = 0;

	private floatProtected[][] _param;

	public CardEliminateSkill (int skill_id)
	{
		skillId = skill_id;
		// The default table has 8 rows, each holding a single 0.
		_param = new floatProtected[8][];
		for (int i = 0; i < _param.Length; i++) {
			_param [i] = new floatProtected[1];
			_param [i] [0] = 0f;
		}
	}

	public CardEliminateSkill (int skill_id, int tId, int icon_id, int cat, int bType, int buffId, float[][] param)
	{
		skillId = skill_id;
		_typeId = tId;
		_iconId = icon_id;
		_category = cat;
		_bonusType = bType;
		_buffId = buffId;

		// The param array is an open-ended jagged array of floats to make maintaining config easier.
		_param = new AntiCheatTools.ProtectedTypes.floatProtected[param.Length][];
		// Each row is copied element by element into protected floats, and null rows stay null, so
		// later changes to the caller's array do not reach this skill.
		for (int i = 0; i < _param.Length; i++) {
			if (param [i] == null) {
				_param [i] = null;
			} else {
				_param [i] = new AntiCheatTools.ProtectedTypes.floatProtected[param [i].Length];
				for (int j = 0; j < _param [i].Length; j++) {
					_param [i] [j] = param [i] [j];
				}
			}
		}
	}

	public int skillId {
		get {
			return _skillId;
		}
		set {
			_skillId = value;
		}
	}

	public int typeId {
		get {
			return _typeId;
		}
	}

	public int iconId {
		get {
			return _iconId;
		}
	}

	public int category {
		get {
			return _category;
		}
	}

	public int bonusType {
		get {
			return _bonusType;
		}
	}

	public int buffId {
		get {
			return _buffId;
		}
	}

	public floatProtected[][] param {
		get {
			// Returns the internal table itself, so callers can change its values.
			return _param;
		}
	}

	public string name {
		get {
			return LM.Text ("EliminateSkillName_" + skillId, TranslationTable.MCSV);
		}
	}

	public string description {
		get {
			return LM.Text ("EliminateSkillDescription_" + skillId, TranslationTable.MCSV);
		}
	}

	private string dummyName ()
	{
		// Fixed text for skill ids 0 and 1, empty for any other id; name and description use the
		// localized lookup instead.
		string result = string.Empty;
		switch (this.skillId) {
		case 0:
			result = "無";
			break;
		case 1:
			result = "炎之號令";
			break;
		default:
			break;
		}
		return result;
	}

	private string dummyDescription ()
	{
		string result = string.Empty;
		switch (this.skillId) {
		case 0:
			result = "無";
			break;
		case 1:
			result = "向右消除火、木、光屬性方塊時，累積１點能量，向右消除水屬性方塊時，累積２點能量，能量累積上限為１０點；向左消除任一方塊時，消耗５點能量１００%掉落火屬性方塊，能量不足５點時，則按能量數量機率掉落火屬性方塊。瘋狂模式下，向右消除屬性方塊時，所獲得的能量倍化。";
			break;
		default:
			break;
		}
		return result;
	}
}

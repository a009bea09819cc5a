/*
 * Holds one active skill's ids and its parameter and factor tables, with every number stored in
 * the protected int and float types from AntiCheatTools. The constructor copies the raw float
 * tables into protected jagged arrays, and name looks up localized text by skill id.
 */
using AntiCheatTools.ProtectedTypes;

[System.Serializable]
public class CardActiveSkill
{
	// a "null" group of the server's param string
	public const float NULL_VALUE = -9999f;

	private intProtected _skillId = 0;
	private intProtected _typeId = 0;
	private intProtected _iconId = 0;
	private intProtected _category = 0;

	private floatProtected[][] _param;
	private floatProtected[][] _factor;

	public CardActiveSkill(int skill_id, int tId, int maxLevel, bool isActive, int icon_id, int cat, float[][] param, float[][] factor)
	{
		skillId = skill_id;
		_typeId = tId;
		_iconId = icon_id;
		_category = cat;
		_param = ToProtected(param);
		_factor = ToProtected(factor);
	}

	/// <summary>
	/// Copies each row into a new protected row. A null row becomes a one-entry row holding
	/// NULL_VALUE, so later indexing finds a value instead of null. A null values array throws on
	/// values.Length.
	/// </summary>
	private static floatProtected[][] ToProtected(float[][] values)
	{
		floatProtected[][] result = new floatProtected[values.Length][];
		for (int i = 0; i < result.Length; i++) {
			float[] row = values [i] ?? new float[] { NULL_VALUE };
			result [i] = new floatProtected[row.Length];
			for (int j = 0; j < row.Length; j++) {
				result [i] [j] = row [j];
			}
		}
		return result;
	}

	public int skillId {
		get { return _skillId; }
		set { _skillId = value; }
	}

	public int typeId {
		get { return _typeId; }
	}

	public int iconId {
		get { return _iconId; }
	}

	public int category {
		get { return _category; }
	}

	public floatProtected[][] param {
		get { return _param; }
	}

	// [base, per level] per ActiveSkillStrengthType
	public floatProtected[][] factor {
		get { return _factor; }
	}

	public string name {
		get { return LM.Text("ActiveSkillName_" + skillId, TranslationTable.MCSV); }
	}
}

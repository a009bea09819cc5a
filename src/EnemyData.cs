/*
 * Holds one enemy's stats and placement, built from individual values, copied from another
 * instance, or read back from the Restore store under a key prefix. SaveData writes the fields as
 * separate entries under that prefix, and the string constructor reads the same suffixes back, so
 * the two lists must stay in step. Type, SkillName and Skill derive their values from
 * SubEnemyIndex and SkillId.
 */
using UnityEngine;

public class EnemyData
{
	public int Id;
	public int EnemyId;
	public int PowEffId;
	public int Hp;
	public int Atk;
	public int Def;
	public int Attribute;
	public int NormalCd;
	public int InitCd;
	public int SkillId;
	public int PositionIndex;
	public int Size;
	public bool IsFly;
	public int SubEnemyIndex;
	public bool IsBoss;
	public Vector3 StagePosition;
	public Vector3 StageRotation;
	// The server sends no scale: 1 unless set.
	public float TransformScale = 1f;

	public EnemyData(int monsterId, int enemyId, int powEffId, int hp, int atk, int def, int attribute, int normalCd, int initCd, int characteristic,
		int positionIndex, int size, bool isFly, int subIndex, bool isBoss, Vector3 stagePosition = default(Vector3), Vector3 stageRotation = default(Vector3))
	{
		Id = monsterId;
		EnemyId = enemyId;
		PowEffId = powEffId;
		Hp = hp;
		Atk = atk;
		Def = def;
		Attribute = attribute;
		NormalCd = normalCd;
		InitCd = initCd;
		// The constructor's characteristic argument becomes SkillId.
		SkillId = characteristic;
		PositionIndex = positionIndex;
		Size = size;
		IsFly = isFly;
		SubEnemyIndex = subIndex;
		IsBoss = isBoss;
		StagePosition = stagePosition;
		StageRotation = stageRotation;
	}

	public EnemyData(EnemyData data) : this(data.Id, data.EnemyId, data.PowEffId, data.Hp, data.Atk, data.Def, data.Attribute, data.NormalCd, data.InitCd,
		data.SkillId, data.PositionIndex, data.Size, data.IsFly, data.SubEnemyIndex, data.IsBoss, data.StagePosition, data.StageRotation)
	{
		// TransformScale is not a constructor parameter, so the copy sets it separately; without
		// this line a copy would keep the default of 1.
		TransformScale = data.TransformScale;
	}

	public EnemyData(string key)
	{
		Restore r = Restore.GetInstance();
		Id = r.LoadData<int>("Parse5", key + "fa#");
		EnemyId = r.LoadData<int>("Parse5", key + "fb#");
		PowEffId = r.LoadData<int>("Parse5", key + "fc#");
		Hp = r.LoadData<int>("Parse5", key + "fd#");
		Atk = r.LoadData<int>("Parse5", key + "fe#");
		Def = r.LoadData<int>("Parse5", key + "ff#");
		Attribute = r.LoadData<int>("Parse5", key + "fg#");
		NormalCd = r.LoadData<int>("Parse5", key + "fh#");
		InitCd = r.LoadData<int>("Parse5", key + "fi#");
		SkillId = r.LoadData<int>("Parse5", key + "fj#");
		PositionIndex = r.LoadData<int>("Parse5", key + "fk#");
		Size = r.LoadData<int>("Parse5", key + "fl#");
		IsFly = r.LoadData<bool>("Parse5", key + "fm#");
		// The last argument is the fallback value, -1 here, which Type reads as Normal;
		// TransformScale likewise falls back to 1.
		SubEnemyIndex = r.LoadData<int>("Parse5", key + "fn#", -1);
		IsBoss = r.LoadData<bool>("Parse5", key + "fo#");
		// StagePosition is stored as three floats, one per axis.
		StagePosition = new Vector3(r.LoadData<float>("Parse5", key + "fp#"), r.LoadData<float>("Parse5", key + "fq#"), r.LoadData<float>("Parse5", key + "fr#"));
		TransformScale = r.LoadData<float>("Parse5", key + "fs#", 1f);
	}

	public void SaveData(string key)
	{
		Restore r = Restore.GetInstance();
		r.AddData("Parse5", key + "fa#", Id);
		r.AddData("Parse5", key + "fb#", EnemyId);
		r.AddData("Parse5", key + "fc#", PowEffId);
		r.AddData("Parse5", key + "fd#", Hp);
		r.AddData("Parse5", key + "fe#", Atk);
		r.AddData("Parse5", key + "ff#", Def);
		r.AddData("Parse5", key + "fg#", Attribute);
		r.AddData("Parse5", key + "fh#", NormalCd);
		r.AddData("Parse5", key + "fi#", InitCd);
		r.AddData("Parse5", key + "fj#", SkillId);
		r.AddData("Parse5", key + "fk#", PositionIndex);
		r.AddData("Parse5", key + "fl#", Size);
		r.AddData("Parse5", key + "fm#", IsFly);
		r.AddData("Parse5", key + "fn#", SubEnemyIndex);
		r.AddData("Parse5", key + "fo#", IsBoss);
		r.AddData("Parse5", key + "fp#", StagePosition.x);
		r.AddData("Parse5", key + "fq#", StagePosition.y);
		r.AddData("Parse5", key + "fr#", StagePosition.z);
		r.AddData("Parse5", key + "fs#", TransformScale);
	}

	public EnemyType Type
	{
		// A negative index gives Normal, 0 gives Parent and any positive value gives Child, so 2
		// gives Child.
		get { return SubEnemyIndex < 0 ? EnemyType.Normal : (SubEnemyIndex == 0 ? EnemyType.Parent : EnemyType.Child); }
	}

	public string SkillName
	{
		// Builds the text key from SkillId, so 12 gives EnemySkillName_12, and passes it to
		// LM.Text with the MCSV table.
		get { return LM.Text("EnemySkillName_" + SkillId, TranslationTable.MCSV); }
	}

	public string Skill
	{
		get { return LM.Text("EnemySkillDescription_" + SkillId, TranslationTable.MCSV); }
	}
}

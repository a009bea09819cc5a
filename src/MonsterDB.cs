/*
 * Keeps static tables of monster data and of active, leader and eliminate skills, saved to and
 * restored from the Restore store. Each skill kind is stored as one serialized list, while each
 * monster is stored as separate per-field entries under an indexed key, plus a count.
 * LoadMonstersData first fills any empty skill table and then rebuilds every monster, linking it
 * to skills by id, so skills must be loaded before monsters. The sorted id list is cached and
 * rebuilt whenever it is cleared or its size no longer matches the dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AntiCheatTools.ProtectedTypes;

public static class MonsterDB
{
	/// <summary>
	/// Represents one skill as plain arrays for ObjectSerializer. Only active skills fill factor.
	/// </summary>
	[Serializable]
	private class SkillRecord
	{
		// id, typeId, iconId, category (+ bonusType, buffId for eliminate skills)
		public int[] head;
		public float[][] param;
		public float[][] factor;
	}

	/// <summary>
	/// Keyed by monster id, so adding a monster with an existing id replaces the old one.
	/// </summary>
	private static Dictionary<int, Monster> _monsterDataDic = new Dictionary<int, Monster>();
	/// <summary>
	/// Cache for monsterIdList; null forces a rebuild on the next read.
	/// </summary>
	private static List<int> _monsterIdList;

	public static Dictionary<int, CardActiveSkill> activeSkills = new Dictionary<int, CardActiveSkill>();
	public static Dictionary<int, CardLeaderSkill> leaderSkills = new Dictionary<int, CardLeaderSkill>();
	public static Dictionary<int, CardEliminateSkill> eliminateSkills = new Dictionary<int, CardEliminateSkill>();

	/// <summary>
	/// This flag is true while LoadMonstersData runs, and an async load keeps it true across
	/// frames.
	/// </summary>
	public static bool isLoadingData;

	public static Dictionary<int, Monster> GetMonsterDataDic()
	{
		return _monsterDataDic;
	}

	/// <summary>
	/// An unknown id gives TryGetValue's default value instead of an exception.
	/// </summary>
	public static Monster GetMonsterDataDic(int monsterId)
	{
		Monster monster;
		_monsterDataDic.TryGetValue(monsterId, out monster);
		return monster;
	}

	public static List<int> monsterIdList
	{
		get
		{
			// The ids come back in ascending order. For example, dictionary keys 7, 3 and 5 give
			// the list 3, 5, 7.
			if (_monsterIdList == null || _monsterIdList.Count != _monsterDataDic.Count)
			{
				_monsterIdList = new List<int>(_monsterDataDic.Keys);
				_monsterIdList.Sort();
			}
			return _monsterIdList;
		}
	}

	public static void AddMonsterData(Monster monster)
	{
		_monsterDataDic[monster.id] = monster;
		// Drops the cached id list so the next read rebuilds it from the dictionary.
		_monsterIdList = null;
	}

	public static bool CheckIsCollected(int monsterId)
	{
		return YPData.userData.collectedMonsterIds.Contains(monsterId);
	}

	public static bool CheckIsAppeared(int monsterId)
	{
		return YPData.userData.appearedMonsterIds.Contains(monsterId);
	}

	#region Monsters

	/// <summary>
	/// Each monster saves itself under the key plus its position, as in key[0] and key[1].
	/// Positions follow the dictionary's enumeration order, not id order.
	/// </summary>
	public static void SaveData(string key)
	{
		int idx = 0;
		foreach (Monster monster in _monsterDataDic.Values)
		{
			monster.SaveData(key + "[" + idx + "]", idx);
			idx++;
		}
		// The count tells LoadMonstersData how many indexed entries to read, and the Parse1 group
		// is flushed after it is written.
		Restore.GetInstance().AddData("Parse1", key + "da#", idx);
		Restore.GetInstance().SaveData("Parse1");
	}

	public static IEnumerator LoadMonstersData(string key, bool isAsync)
	{
		isLoadingData = true;
		// The skill tables load only when they are empty, and before any monster, because each
		// monster looks up its skills by id.
		if (activeSkills.Count == 0)
			LoadActiveSkillsData(key);
		if (leaderSkills.Count == 0)
			LoadLeaderSkillsData(key);
		if (eliminateSkills.Count == 0)
			LoadEliminateSkillsData(key);

		Restore restore = Restore.GetInstance();
		int count = restore.LoadData<int>("Parse1", key + "da#");
		// Clearing first means a count of 0 leaves an empty table rather than stale monsters.
		_monsterDataDic.Clear();
		_monsterIdList = null;
		for (int i = 0; i < count; i++)
		{
			string k = key + "[" + i + "]";
			Monster m = new Monster();
			m.id = restore.LoadData<int>("Parse1", k + "ja#");
			m.name = restore.LoadData<string>("Parse1", k + "pa#");
			m.racialType = restore.LoadData<RacialType>("Parse1", k + "pb#");
			m.rareType = restore.LoadData<RareType>("Parse1", k + "pc#");
			m.attribute = restore.LoadData<AttributeType>("Parse1", k + "jf#");
			m.series = restore.LoadData<int>("Parse1", k + "pd#");
			m.star = restore.LoadData<int>("Parse1", k + "pe#");
			m.maxLevel = restore.LoadData<int>("Parse1", k + "pf#");
			m.maxExp = restore.LoadData<int>("Parse1", k + "pg#");
			m.minHP = restore.LoadData<int>("Parse1", k + "ph#");
			m.maxHP = restore.LoadData<int>("Parse1", k + "pi#");
			m.maxAP = restore.LoadData<int>("Parse1", k + "paj#");
			m.minAttack = restore.LoadData<int>("Parse1", k + "pj#");
			m.maxAttack = restore.LoadData<int>("Parse1", k + "pk#");
			m.minRecover = restore.LoadData<int>("Parse1", k + "pl#");
			m.maxRecover = restore.LoadData<int>("Parse1", k + "pm#");
			m.teamSize = restore.LoadData<int>("Parse1", k + "pn#");
			m.expType = restore.LoadData<int>("Parse1", k + "pv#");
			m.growthType = restore.LoadData<GrowthType>("Parse1", k + "paa#");
			m.baseMergeExp = restore.LoadData<int>("Parse1", k + "po#");
			m.incMergeExp = restore.LoadData<int>("Parse1", k + "pp#");
			m.evolveMonsterId = restore.LoadData<int>("Parse1", k + "pq#");
			m.baseEvolveCoin = restore.LoadData<int>("Parse1", k + "pr#");
			m.baseSellCoin = restore.LoadData<int>("Parse1", k + "ps#");
			m.incSellCoin = restore.LoadData<int>("Parse1", k + "pt#");
			m.evolutionRule = IntList(restore.LoadData<string>("Parse1", k + "pw#", string.Empty));
			m.isDisplay = restore.LoadData<bool>("Parse1", k + "pac#");
			int skillId = restore.LoadData<int>("Parse1", k + "pad#");
			// An id with no loaded skill leaves the monster's leader skill unset.
			if (leaderSkills.ContainsKey(skillId))
				m.leaderSkill = leaderSkills[skillId];
			// Active skill ids are stored as one joined string, and ids with no loaded skill are
			// dropped. For example, ids 4 and 9 with only 4 known give one skill.
			m.activeSkillList = IntList(restore.LoadData<string>("Parse1", k + "pae#", string.Empty)).FindAll(activeSkills.ContainsKey).ConvertAll(id => activeSkills[id]);
			skillId = restore.LoadData<int>("Parse1", k + "paf#");
			if (eliminateSkills.ContainsKey(skillId))
				m.eliminateSkill = eliminateSkills[skillId];
			m.activeSkillCap = restore.LoadData<int>("Parse1", k + "pag#");
			// Each CP value is wrapped in MIntParam, so it gets its own key from the shared seed.
			m.CP = IntList(restore.LoadData<string>("Parse1", k + "pah#", string.Empty)).ConvertAll(cp => new MIntParam(cp));
			m.activeSkillStrengthType = (ActiveSkillStrengthType)restore.LoadData<int>("Parse1", k + "pai#");
			m.apSeriesList = IntList(restore.LoadData<string>("Parse1", k + "pak#", string.Empty));
			m.apDirectUpList = IntList(restore.LoadData<string>("Parse1", k + "pal#", string.Empty));
			AddMonsterData(m);
			// An async load yields one frame after every 100 monsters, at indexes 99, 199 and so
			// on. Even a sync load runs only when the enumerator is iterated, for example by
			// StartCoroutine.
			if (isAsync && i % 100 == 99)
				yield return null;
		}
		isLoadingData = false;
	}

	private static List<int> IntList(string list)
	{
		// Empty entries are removed, so an empty string gives an empty list. A non-numeric entry
		// makes int.Parse throw.
		return new List<string>(list.Split(Restore.LIST_SEPARATOR, StringSplitOptions.RemoveEmptyEntries)).ConvertAll(int.Parse);
	}

	#endregion

	#region Skills

	public static void SaveActiveSkillsData(string key)
	{
		List<SkillRecord> list = new List<SkillRecord>();
		// The order of head here must match the indexes that LoadActiveSkillsData reads back.
		foreach (CardActiveSkill skill in activeSkills.Values)
			list.Add(new SkillRecord { head = new int[] { skill.skillId, skill.typeId, skill.iconId, skill.category }, param = skill.param.ToFloats(), factor = skill.factor.ToFloats() });
		SaveSkills(key + "asd#", list);
	}

	public static void LoadActiveSkillsData(string key)
	{
		List<SkillRecord> list = LoadSkills(key + "asd#");
		// When nothing is saved, the current table is kept; a saved list replaces it entirely.
		if (list == null)
			return;
		activeSkills.Clear();
		// The constructor's third and fourth arguments are fixed at 0 and true, because the record
		// does not store them.
		foreach (SkillRecord r in list)
			activeSkills[r.head[0]] = new CardActiveSkill(r.head[0], r.head[1], 0, true, r.head[2], r.head[3], r.param, r.factor);
	}

	public static void SaveLeaderSkillsData(string key)
	{
		List<SkillRecord> list = new List<SkillRecord>();
		foreach (CardLeaderSkill skill in leaderSkills.Values)
			list.Add(new SkillRecord { head = new int[] { skill.skillId, skill.typeId, skill.iconId, skill.category }, param = skill.param.ToFloats() });
		SaveSkills(key + "lsd#", list);
	}

	public static void LoadLeaderSkillsData(string key)
	{
		List<SkillRecord> list = LoadSkills(key + "lsd#");
		if (list == null)
			return;
		leaderSkills.Clear();
		foreach (SkillRecord r in list)
			leaderSkills[r.head[0]] = new CardLeaderSkill(r.head[0], r.head[1], r.head[2], r.head[3], r.param);
	}

	public static void SaveEliminateSkillsData(string key)
	{
		List<SkillRecord> list = new List<SkillRecord>();
		foreach (CardEliminateSkill skill in eliminateSkills.Values)
			list.Add(new SkillRecord { head = new int[] { skill.skillId, skill.typeId, skill.iconId, skill.category, skill.bonusType, skill.buffId }, param = skill.param.ToFloats() });
		SaveSkills(key + "esd#", list);
	}

	public static void LoadEliminateSkillsData(string key)
	{
		List<SkillRecord> list = LoadSkills(key + "esd#");
		if (list == null)
			return;
		eliminateSkills.Clear();
		foreach (SkillRecord r in list)
			eliminateSkills[r.head[0]] = new CardEliminateSkill(r.head[0], r.head[1], r.head[2], r.head[3], r.head[4], r.head[5], r.param);
	}

	public static void LoadFeverSkillsData()
	{
		// If a saved list exists, it is wrapped in a FeverSkillsData reply object and passed to
		// APIReturnProcessHelper.FeverSkillsData.
		List<JSONData.FeverSkillData> saved = ObjectSerializer.DeserializeObject<List<JSONData.FeverSkillData>>(Restore.GetInstance().LoadData<string>("Parse4", "qf#", null));
		if (saved != null)
			APIReturnProcessHelper.FeverSkillsData(new ReturnJSONData.FeverSkillsData { feverSkills = saved.ToArray() });
	}

	// plain floats: the protected ones are masked with per-run keys
	private static void SaveSkills(string key, List<SkillRecord> list)
	{
		// Each save flushes the Parse4 group immediately.
		Restore.GetInstance().AddData("Parse4", key, ObjectSerializer.SerializeObject(list), false);
		Restore.GetInstance().SaveData("Parse4");
	}

	private static List<SkillRecord> LoadSkills(string key)
	{
		// A missing key hands null to the deserializer, and the Load methods treat a null result
		// as nothing saved.
		return ObjectSerializer.DeserializeObject<List<SkillRecord>>(Restore.GetInstance().LoadData<string>("Parse4", key, null));
	}

	#endregion
}

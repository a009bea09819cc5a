/*
 * Keeps key-value string data for numbered save files in memory, loads each file from persistent
 * storage on first touch, and writes it back whole; it also runs the save and resume flow for a
 * battle floor. AddData with isSave marks a file dirty, and LateUpdate writes each dirty file once
 * per frame, so several changes in one frame cost one write; SaveData writes at once. Values are
 * stored as invariant-culture strings, enums as their integer, and LoadData converts them back to
 * the requested type. A marker file records an entered floor, which LoadGame offers to resume.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using FSTower;
using UnityEngine;

public class Restore : MonoBehaviour
{
	public static char[] LIST_SEPARATOR = { ',' };
	public static char[] SHARP_SEPARATOR = { '#' };
	public static char[] MONSTER_SEPARATOR = { '|' };

	private const string MONSTER_FILE = "Parse1";
	private const string TEAM_FILE = "Parse3";
	private const string BATTLE_FILE = "Parse5";
	private const string MARK_FILE = "Parse6";
	/// <summary>
	/// The full delete walks files Parse0 to Parse8.
	/// </summary>
	private const int FILE_COUNT = 9;

	private static Restore _instance;

	/// <summary>
	/// Maps a file name to its key-value map; an entry is created on first access and mirrors the
	/// file.
	/// </summary>
	private readonly Dictionary<string, Dictionary<string, string>> _files = new Dictionary<string, Dictionary<string, string>>();
	/// <summary>
	/// Files waiting for LateUpdate to write them; SaveData removes its own file from this set.
	/// </summary>
	private readonly HashSet<string> _dirty = new HashSet<string>();

	/// <summary>
	/// Set when the player accepts a resume and cleared by RestoreFinish, ClearFloor or EnterFloor.
	/// </summary>
	public bool isRunRestore;
	public bool isInitBattle;
	public bool isCardLoading;
	public bool haveUnclearedFloor;
	public bool isRestoreDialogShowing;
	/// <summary>
	/// How many times the current floor has been resumed; 0 after EnterFloor.
	/// </summary>
	public int restoredTime;

	public static Restore GetInstance()
	{
		if (_instance == null)
		{
			GameObject go = new GameObject("[Restore]");
			DontDestroyOnLoad(go);
			_instance = go.AddComponent<Restore>();
		}
		return _instance;
	}

	void Awake()
	{
		_instance = this;
		// Reads the marker file so a fresh start knows whether a floor was left unfinished.
		haveUnclearedFloor = IsExist(MARK_FILE);
	}

	void LateUpdate()
	{
		if (_dirty.Count == 0)
			return;
		// Iterates a copy, because SaveData removes each file from the set during the loop.
		foreach (string file in _dirty.ToArray())
			SaveData(file);
	}

	#region Store

	public void AddData<T>(string file, string key, T value, bool isSave = false)
	{
		Dictionary<string, string> data = _File(file);
		// A null value removes the key, so LoadData then returns the default.
		if (value == null)
			data.Remove(key);
		else
			data[key] = value is Enum ? Convert.ToInt32(value).ToString() : Convert.ToString(value, CultureInfo.InvariantCulture);
		if (isSave)
			_dirty.Add(file);
	}

	public T LoadData<T>(string file, string key, object defaultValue = null)
	{
		string text;
		if (!_File(file).TryGetValue(key, out text))
			return defaultValue == null ? default(T) : (T)defaultValue;
		Type type = typeof(T);
		if (type == typeof(string))
			return (T)(object)text;
		if (type.IsEnum)
			return (T)Enum.ToObject(type, int.Parse(text, CultureInfo.InvariantCulture));
		// For example "True" converts to a bool and "12" to an int; malformed text throws.
		return (T)Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
	}

	public void SaveData(string file)
	{
		_dirty.Remove(file);
		Dictionary<string, string> data = _File(file);
		string path = _Path(file);
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		// The file is a count followed by pairs of length-prefixed strings, which _File reads
		// back. Writing to a .tmp file first means a failed write leaves the previous file whole.
		using (BinaryWriter writer = new BinaryWriter(File.Create(path + ".tmp")))
		{
			writer.Write(data.Count);
			foreach (KeyValuePair<string, string> pair in data)
			{
				writer.Write(pair.Key);
				writer.Write(pair.Value);
			}
		}
		// File.Move fails when the destination exists, so the old file is deleted first;
		// File.Delete ignores a missing path.
		File.Delete(path);
		File.Move(path + ".tmp", path);
	}

	public bool IsExist(string file)
	{
		Dictionary<string, string> data;
		// True if the cache holds entries or a file is on disk; an empty cached map with no file
		// counts as absent.
		return (_files.TryGetValue(file, out data) && data.Count > 0) || File.Exists(_Path(file));
	}

	public void DeleteData(string file = null)
	{
		if (file == null)
		{
			// the server's config (BootLoader) is the device's, not the player's: it stays for the next start
			string config = LoadData<string>("Parse0", "aj#");
			// Each call clears both the cached map and the file on disk.
			for (int i = 0; i < FILE_COUNT; i++)
				DeleteData("Parse" + i);
			// Marks Parse0 dirty, so LateUpdate rewrites it.
			if (config != null)
				AddData("Parse0", "aj#", config, true);
			return;
		}
		_files.Remove(file);
		_dirty.Remove(file);
		if (File.Exists(_Path(file)))
			File.Delete(_Path(file));
		// Refreshed after every delete, so removing the marker file clears the flag.
		haveUnclearedFloor = IsExist(MARK_FILE);
	}

	private static string _Path(string file)
	{
		return Path.Combine(Application.persistentDataPath, "Restore", file);
	}

	private Dictionary<string, string> _File(string file)
	{
		Dictionary<string, string> data;
		if (!_files.TryGetValue(file, out data))
		{
			data = new Dictionary<string, string>();
			if (File.Exists(_Path(file)))
			{
				using (BinaryReader reader = new BinaryReader(File.OpenRead(_Path(file))))
				{
					// Reads back the count-then-pairs layout written by SaveData.
					for (int n = reader.ReadInt32(); n > 0; n--)
						data[reader.ReadString()] = reader.ReadString();
				}
			}
			// Cached even when empty, so the disk is checked only once per file.
			_files[file] = data;
		}
		return data;
	}

	#endregion

	#region Flow

	public void LoadGame()
	{
		if (!haveUnclearedFloor)
			return;
		// BootLoader resumes only a battle saved by this version (dg#): a floor entered but never saved is not offered
		if (LoadData<double>(MARK_FILE, "dg#") != VersionConfig.VERSION)
		{
			ClearFloor();
			return;
		}
		isRestoreDialogShowing = true;
		DialogManager.GetInstance().ShowRestoreDialog(GameTools.CreateCallback(() => {
			isRunRestore = true;
			isInitBattle = LoadData<bool>(MARK_FILE, "di#");
			// The incremented count is written out at once, so it survives another interruption,
			// e.g. a stored 1 becomes 2 on disk before the battle resumes.
			restoredTime = LoadData<int>(MARK_FILE, "dd#") + 1;
			AddData(MARK_FILE, "dd#", restoredTime);
			SaveData(MARK_FILE);
			isRestoreDialogShowing = false;
		}), GameTools.CreateCallback(() => {
			ClearFloor();
			isRestoreDialogShowing = false;
		}));
	}

	/// <summary>
	/// Writes the user, floor and team data, saves the team, battle and marker files at once, and
	/// resets the resume count to 0. The marker file then makes haveUnclearedFloor true on the next
	/// start too.
	/// </summary>
	public void EnterFloor()
	{
		Watchdog.SetTimer("GoToBattle");
		isRunRestore = false;
		isInitBattle = false;
		restoredTime = 0;
		YPData.AddUserData();
		YPData.SaveData();
		YPData.curFloorData.SaveData("ce#");
		_SaveTeam();
		SaveData(TEAM_FILE);
		SaveData(BATTLE_FILE);
		AddData(MARK_FILE, "dd#", restoredTime);
		SaveData(MARK_FILE);
		haveUnclearedFloor = true;
	}

	public void GoToBattle()
	{
		Watchdog.SetTimer("GoToBattle");
		// Restores the random channel states stored in the battle file, so a resumed battle draws
		// the same numbers.
		Rand.LoadSeeds();
		YPData.gameState = GameState.Battling;
		GameManager.LoadScene("LoadingScene");
	}

	public void RestoreFinish()
	{
		isRunRestore = false;
	}

	public void ClearFloor()
	{
		// Deleting the marker file also sets haveUnclearedFloor to false.
		DeleteData(BATTLE_FILE);
		DeleteData(MARK_FILE);
		isRunRestore = false;
		isInitBattle = false;
		restoredTime = 0;
	}

	public void ResetDrag()
	{
		AddData(MARK_FILE, "db#", false);
		SaveData(MARK_FILE);
	}

	public void ClearMonsterDic()
	{
		// Pending edits are written before the cache is dropped; the next access re-reads the file
		// from disk.
		if (_dirty.Contains(MONSTER_FILE))
			SaveData(MONSTER_FILE);
		_files.Remove(MONSTER_FILE);
	}

	public void SaveFloorStatus()
	{
		BattleController battle = BaseSingleton<BattleController>.GetInstance();
		// These writes set values without isSave, so nothing reaches disk until the battle file is
		// saved or marked dirty.
		AddData(BATTLE_FILE, "cv#", battle.SkipFirstRound);
		AddData(BATTLE_FILE, "cc#", battle.CurrentWave);
		AddData(BATTLE_FILE, "cd#", battle.FeverBuffRound);
		AddData(BATTLE_FILE, "cx#", TowerFeverController.waveFeverCount);
		AddData(BATTLE_FILE, "cn#", battle.currentLootData);
		AddData(BATTLE_FILE, "cad#", battle.PlayTimeTimer);
		AddData(BATTLE_FILE, "eam#", battle.TimeLimitTimer);
		PauseMenuController pause = PauseMenuController.GetInstance();
		AddData(BATTLE_FILE, "cab#", string.Join(new string(LIST_SEPARATOR), pause.dropCardList));
		// Each drop becomes key#value and the drops are joined by commas, e.g. item 5 ×2 and item
		// 9 ×1 give "5#2,9#1".
		AddData(BATTLE_FILE, "cac#", string.Join(new string(LIST_SEPARATOR), pause.dropItemDic.Select(p => p.Key + new string(SHARP_SEPARATOR) + p.Value)));
		AddData(BATTLE_FILE, "cae#", ObjectSerializer.SerializeObject(BaseSingleton<AttackController>.GetInstance().activeSkillDataList));
		AddData(BATTLE_FILE, "cj#", TeamController.GetInstance().Hp);
		_SaveTeam();
		// Each enemy becomes position#hp#cooldown, and the enemies are joined by '|'.
		AddData(BATTLE_FILE, "ck#", string.Join(new string(MONSTER_SEPARATOR), BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic.Values
			.Select(e => string.Join(new string(SHARP_SEPARATOR), e.PositionIndex, e.Hp, e.currentCd))));
		FSTowerController tower = FSTowerController.GetInstance();
		_SaveBlocks("cg#", tower.towerBlockProperties);
		_SaveBlocks("ch#", tower.blockDropHandler.tipBlockList);
		tower.stat.SaveData("cy#");
		BaseSingleton<LeaderSkillManager>.GetInstance().SaveParameter("co#");
		BaseSingleton<ActiveSkillManager>.GetInstance().SaveParameter("cu#");
		BaseSingleton<EliminateSkillManager>.GetInstance().SaveParameter("ct#");
		BaseSingleton<EnemySkillManager>.GetInstance().SaveParameter();
		BaseSingleton<PlayerBuffManager>.GetInstance().SaveData("cl#");
		BaseSingleton<EnemyBuffManager>.GetInstance().SaveData("cm#");
	}

	public void SaveBattleStat() { BattleStatController.SaveBattleStat("cw#"); }
	public void SaveBattleTurnStat() { BattleStatController.SaveBattleTurnStat("cp#"); }
	public void SaveBattleWaveStat() { BattleStatController.SaveBattleWaveStat("cq#"); }
	public void SaveDamageRecord() { BattleStatController.SaveDamageRecord("cr#"); }
	public void SaveTeamStat() { BattleStatController.SaveTeamStat("caf#"); }
	public void SaveKilledMonster() { BattleStatController.SaveKilledMonster("cz#"); }

	/// <summary>
	/// Rebuilds the player and enemy buffs written by SaveFloorStatus under cl# and cm#.
	/// </summary>
	public void LoadTeamdataStatus()
	{
		_LoadBuffs(BaseSingleton<PlayerBuffManager>.GetInstance(), "cl#");
		_LoadBuffs(BaseSingleton<EnemyBuffManager>.GetInstance(), "cm#");
	}

	private void _SaveTeam()
	{
		List<string> team = new List<string>();
		// Slots are read in ascending key order, and each card is saved under its position in that
		// order, e.g. keys 0, 2 and 5 go to [0], [1] and [2].
		foreach (int index in YPData.curTeamData.Keys.OrderBy(k => k))
		{
			TeammateData mate = YPData.curTeamData[index];
			mate.Card.SaveData(TEAM_FILE, "ci#na#[" + team.Count + "]", team.Count);
			// Type, team index and skill cooldown joined by '#'; the members are then joined by
			// '|'.
			team.Add(string.Join(new string(SHARP_SEPARATOR), (int)mate.Type, mate.TeamIndex, mate.CurrentSkillCD));
		}
		AddData(TEAM_FILE, "ci#na#da#", team.Count);
		AddData(BATTLE_FILE, "ci#", string.Join(new string(MONSTER_SEPARATOR), team));
	}

	private void _SaveBlocks(string key, List<TowerBlockProperty> blocks)
	{
		// The count goes under key + "da#" and each block saves itself by index.
		AddData(BATTLE_FILE, key + "da#", blocks.Count);
		for (int i = 0; i < blocks.Count; i++)
			blocks[i].SaveData(key, i);
	}

	private void _LoadBuffs<T>(BaseBuffManager<T> manager, string key) where T : MonoBehaviour
	{
		// Layout: key + "da#" holds the number of lists; each list key + "[i]" holds its target
		// index under "de#" and its buff count under "da#", e.g. "cl#[0]de#".
		int lists = LoadData<int>(BATTLE_FILE, key + "da#");
		for (int i = 0; i < lists; i++)
		{
			string listKey = key + "[" + i + "]";
			int idx = LoadData<int>(BATTLE_FILE, listKey + "de#");
			int count = LoadData<int>(BATTLE_FILE, listKey + "da#");
			for (int j = 0; j < count; j++)
			{
				// The saved buff is only a holder for the stored fields; AddBuff creates the live
				// buff, and its parameters are restored onto it afterwards.
				BaseBuff saved = new BaseBuff();
				saved.LoadData(listKey, j);
				BaseBuff buff = manager.AddBuff(idx, saved.iconId, saved.state, saved.buffType, saved.magnitude, saved.duration,
					saved.timeType, saved.description, saved.isFromEnemy, saved.parameter, saved.isFeverBuff);
				buff.LoadParameter(listKey, j);
			}
		}
	}

	#endregion
}

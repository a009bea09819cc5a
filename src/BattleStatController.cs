/*
 * Collects statistics for one battle in static fields: per-turn logs, per-wave stats, damage
 * records, team stats, killed monster ids, conversation choices and a BattleStat of totals. Battle
 * code calls the Record and Add methods as events happen, and the _Turn and _Wave properties write
 * into the newest entry. The Export methods flatten the data to comma-joined strings. The Save and
 * Load pairs write each piece to Restore under a caller key and read it back. Everything is
 * static, so ResetStat is what separates one battle's data from the next.
 */
using System.Collections.Generic;
using System.Linq;

public static class BattleStatController
{
	/// <summary>
	/// Every Restore read and write here uses this file name, so changing it leaves earlier saved
	/// data unreadable.
	/// </summary>
	const string FILE = "Parse5";

	static BattleStat _battleStat = _NewBattleStat();
	static List<BattleStatLog> _turnStatList = new List<BattleStatLog>();
	static List<BattleWaveStat> _waveStatList = new List<BattleWaveStat>();
	static List<MonsterDamageRecord> _damageRecordList = new List<MonsterDamageRecord>();
	static List<TeamStat> _teamStatList = new List<TeamStat>();
	static List<int> _killedMonsterList = new List<int>();
	static List<string> _conversationChoiceList = new List<string>();
	/// <summary>
	/// These two live outside _battleStat and are saved under their own suffixed keys.
	/// </summary>
	static float _extendedControlTime;
	static int _endWave;

	static BattleStat _NewBattleStat()
	{
		return new BattleStat { CoinAcquired = 0, ItemAcquired = 0, ExpAcquired = 0, TotalTurns = 0 };
	}

	/// <summary>
	/// Newest turn log. On an empty list it calls AddTurn first, which also bumps a wave's
	/// TurnUsed, so recording a stat before any turn starts silently creates a turn and a wave.
	/// </summary>
	static BattleStatLog _Turn
	{
		get
		{
			if (_turnStatList.Count == 0)
				AddTurn();
			return _turnStatList[_turnStatList.Count - 1];
		}
	}

	static BattleWaveStat _Wave
	{
		get
		{
			if (_waveStatList.Count == 0)
				AddWave();
			return _waveStatList[_waveStatList.Count - 1];
		}
	}

	public static void ResetStat()
	{
		_battleStat = _NewBattleStat();
		_turnStatList.Clear();
		_waveStatList.Clear();
		_damageRecordList.Clear();
		_teamStatList.Clear();
		_killedMonsterList.Clear();
		_conversationChoiceList.Clear();
		_extendedControlTime = 0;
		_endWave = 0;
	}

	#region Turn, wave, team
	public static void AddTurn()
	{
		// Running totals, meaning totalTime and the 3/4/5 brick totals, carry over from the
		// previous log, and a blank log seeds the first turn. Per-turn counters start at their
		// defaults.
		BattleStatLog last = _turnStatList.Count > 0 ? _turnStatList[_turnStatList.Count - 1] : new BattleStatLog();
		BattleController battle = BaseSingleton<BattleController>.GetInstance();
		// Count is read before Add, so turn is 1-based: with two logs stored, the new one gets
		// turn 3. wave is 0 when no BattleController exists.
		_turnStatList.Add(new BattleStatLog
		{
			wave = battle != null ? battle.CurrentWave : 0,
			turn = _turnStatList.Count + 1,
			totalTime = last.totalTime,
			totalWaterBrick3 = last.totalWaterBrick3, totalWaterBrick4 = last.totalWaterBrick4, totalWaterBrick5 = last.totalWaterBrick5,
			totalFireBrick3 = last.totalFireBrick3, totalFireBrick4 = last.totalFireBrick4, totalFireBrick5 = last.totalFireBrick5,
			totalWindBrick3 = last.totalWindBrick3, totalWindBrick4 = last.totalWindBrick4, totalWindBrick5 = last.totalWindBrick5,
			totalThunderBrick3 = last.totalThunderBrick3, totalThunderBrick4 = last.totalThunderBrick4, totalThunderBrick5 = last.totalThunderBrick5,
			totalBrick3 = last.totalBrick3, totalBrick4 = last.totalBrick4, totalBrick5 = last.totalBrick5,
		});
		_Wave.TurnUsed++;
	}

	/// <summary>
	/// Writes this turn's results into the newest log, then recomputes maxima and averages over all
	/// logs including it. For example, attacks of 100 and 300 give highestAttack 300 and avgAttack
	/// 200. TotalTurns counts calls to this method, separately from the number of logs.
	/// </summary>
	public static void AddBattleTurnStat(int damage, int combo, int chain, int maxChain)
	{
		BattleStatLog log = _Turn;
		log.attack = damage;
		log.combo = combo;
		log.chain = chain;
		log.maxChain = maxChain;
		log.highestAttack = _turnStatList.Max(t => t.attack);
		log.highestCombo = _turnStatList.Max(t => t.combo);
		log.highestChain = _turnStatList.Max(t => t.chain);
		log.highestMaxChain = _turnStatList.Max(t => t.maxChain);
		log.avgAttack = _turnStatList.Average(t => t.attack);
		log.avgCombo = _turnStatList.Average(t => t.combo);
		log.avgChain = _turnStatList.Average(t => t.chain);
		log.avgMaxChain = _turnStatList.Average(t => t.maxChain);
		log.avgWaterBrick = _turnStatList.Average(t => t.waterBrick);
		log.avgFireBrick = _turnStatList.Average(t => t.fireBrick);
		log.avgWindBrick = _turnStatList.Average(t => t.windBrick);
		log.avgThunderBrick = _turnStatList.Average(t => t.thunderBrick);
		log.avgHealBrick = _turnStatList.Average(t => t.healBrick);
		_battleStat.TotalTurns++;
	}

	/// <summary>
	/// Listed counters start at 0. MinPlayerHp, MinPlayerDamageTaken and MinPlayerRecovery are not
	/// set here and keep BattleWaveStat's defaults, which the Min records compare against.
	/// </summary>
	public static void AddWave()
	{
		_waveStatList.Add(new BattleWaveStat
		{
			TimeUsed = 0, TurnUsed = 0, FeverModeEntered = 0, ActiveSkillUsed = 0, LeaderEliminateSkillUsed = 0, PartnerEliminateSkillUsed = 0,
			TowerCollapseTimes = 0, GameOverTimes = 0, RetryTimes = 0, EnemyAttackCount = 0, MaxPlayerDamageTaken = 0, TotalPlayerDamageTaken = 0,
			MaxPlayerRecovery = 0, TotalPlayerRecovery = 0, EnemyHpSum = 0, EnemyAtkSum = 0, EnemyDefSum = 0, EnemyCdSum = 0, EnemyInitCdSum = 0,
			MaxControlTimeReached = 0, FeverModeKillBoss = 0, TotalPlayTime = 0,
		});
	}

	public static void SetEndWave()
	{
		// Unlike AddTurn, this reads CurrentWave without checking for a missing BattleController.
		_endWave = BaseSingleton<BattleController>.GetInstance().CurrentWave;
	}

	public static void AddTeamStat()
	{
		TeamStat stat = new TeamStat();
		// Stores the TeamStat's own ToString text in its stat field, which is the value
		// TeamStatExport joins.
		stat.stat = stat.ToString();
		_teamStatList.Add(stat);
	}
	#endregion

	#region Damage, loot
	public static void AddDamageRecord(int teamIndex, int charAtk, float a, float b, float c, float atkRatio)
	{
		_damageRecordList.Add(new MonsterDamageRecord { TeamIndex = teamIndex, CharAtk = charAtk, A = a, B = b, C = c, AtkRatio = atkRatio });
	}

	/// <summary>
	/// Targets the first record for this team whose FinalAtkRatio still equals -99999f. With no
	/// such record the call does nothing.
	/// </summary>
	public static void AddFinalDamageRecord(int teamIndex, float finalAtkRatio)
	{
		MonsterDamageRecord record = _damageRecordList.FirstOrDefault(r => r.TeamIndex == teamIndex && r.FinalAtkRatio == -99999f);
		if (record != null)
			record.FinalAtkRatio = finalAtkRatio;
	}

	public static void VerifyDamage()
	{
		// Sets the flag when any record's A*B*C differs from AtkRatio by more than 1% of AtkRatio,
		// or by more than 0.01 when AtkRatio is below 1. For example, A=2, B=1.5, C=1 against
		// AtkRatio 3.1 is a gap of 0.1 over a tolerance of 0.031, so it sets the flag. It never
		// clears the flag.
		if (_damageRecordList.Any(r => System.Math.Abs(r.A * r.B * r.C - r.AtkRatio) > 0.01f * System.Math.Max(1f, r.AtkRatio)))
			YPData.userData.IsMemoryModified = true;
	}

	public static void AddCoin(int coin)
	{
		_battleStat.CoinAcquired += coin;
	}

	public static void AddItem(int itemCount)
	{
		// Assigns rather than adds, so the last count passed is what BattleStatExport reports.
		_battleStat.ItemAcquired = itemCount;
	}

	public static void AddKilledMonster(int monsterId)
	{
		_killedMonsterList.Add(monsterId);
	}

	public static void AddConversationChoice(int wave, int timing, int line, int choice)
	{
		_conversationChoiceList.Add(wave + "#" + timing + "#" + line + "#" + choice);
	}
	#endregion

	#region Bricks
	/// <summary>
	/// Each brick record adds n to the newest turn log.
	/// </summary>
	public static void RecordWaterBrick(int n) { _Turn.waterBrick += n; }
	public static void RecordFireBrick(int n) { _Turn.fireBrick += n; }
	public static void RecordWindBrick(int n) { _Turn.windBrick += n; }
	public static void RecordThunderBrick(int n) { _Turn.thunderBrick += n; }
	public static void RecordHealBrick(int n) { _Turn.healBrick += n; }
	public static void RecordCopperBrick(int n) { _Turn.copperBrick += n; }
	public static void RecordSilverBrick(int n) { _Turn.silverBrick += n; }
	public static void RecordGoldBrick(int n) { _Turn.goldBrick += n; }
	public static void RecordDiamondBrick(int n) { _Turn.diamondBrick += n; }
	public static void RecordStoneBrick(int n) { _Turn.stoneBrick += n; }
	public static void RecordBombBrick(int n) { _Turn.bombBrick += n; }
	public static void RecordCatBrick(int n) { _Turn.catBrick += n; }
	/// <summary>
	/// Sized records update both the turn count and the running total that AddTurn copies forward.
	/// For example, totalBrick3 of 4 plus n=2 gives 6, and the next turn starts from 6.
	/// </summary>
	public static void RecordBrick3(int n) { _Turn.brick3 += n; _Turn.totalBrick3 += n; }
	public static void RecordBrick4(int n) { _Turn.brick4 += n; _Turn.totalBrick4 += n; }
	public static void RecordBrick5(int n) { _Turn.brick5 += n; _Turn.totalBrick5 += n; }
	public static void RecordWaterBrick3(int n) { _Turn.waterBrick3 += n; _Turn.totalWaterBrick3 += n; }
	public static void RecordWaterBrick4(int n) { _Turn.waterBrick4 += n; _Turn.totalWaterBrick4 += n; }
	public static void RecordWaterBrick5(int n) { _Turn.waterBrick5 += n; _Turn.totalWaterBrick5 += n; }
	public static void RecordFireBrick3(int n) { _Turn.fireBrick3 += n; _Turn.totalFireBrick3 += n; }
	public static void RecordFireBrick4(int n) { _Turn.fireBrick4 += n; _Turn.totalFireBrick4 += n; }
	public static void RecordFireBrick5(int n) { _Turn.fireBrick5 += n; _Turn.totalFireBrick5 += n; }
	public static void RecordWindBrick3(int n) { _Turn.windBrick3 += n; _Turn.totalWindBrick3 += n; }
	public static void RecordWindBrick4(int n) { _Turn.windBrick4 += n; _Turn.totalWindBrick4 += n; }
	public static void RecordWindBrick5(int n) { _Turn.windBrick5 += n; _Turn.totalWindBrick5 += n; }
	public static void RecordThunderBrick3(int n) { _Turn.thunderBrick3 += n; _Turn.totalThunderBrick3 += n; }
	public static void RecordThunderBrick4(int n) { _Turn.thunderBrick4 += n; _Turn.totalThunderBrick4 += n; }
	public static void RecordThunderBrick5(int n) { _Turn.thunderBrick5 += n; _Turn.totalThunderBrick5 += n; }
	#endregion

	#region Wave records
	public static void RecordEnemyHpSum(int hp) { _Wave.EnemyHpSum += hp; }
	public static void RecordEnemyAtkSum(int atk) { _Wave.EnemyAtkSum += atk; }
	public static void RecordEnemyDefSum(int def) { _Wave.EnemyDefSum += def; }
	public static void RecordEnemyCdSum(int cd) { _Wave.EnemyCdSum += cd; }
	public static void RecordEnemyInitCdSum(int cd) { _Wave.EnemyInitCdSum += cd; }
	public static void RecordEnemyAttackCount() { _Wave.EnemyAttackCount++; }
	public static void RecordActiveSkillUsed() { _Wave.ActiveSkillUsed++; }
	public static void RecordFeverModeEntered() { _Wave.FeverModeEntered++; }
	public static void RecordTowerCollapseTimes() { _Wave.TowerCollapseTimes++; }
	public static void RecordMaxControlTimeReached() { _Wave.MaxControlTimeReached++; }
	public static void RecordGameOverTimes() { _Wave.GameOverTimes++; }
	public static void RecordRetryTimes() { _Wave.RetryTimes++; }
	/// <summary>
	/// Assigns, so the last value wins. _extendedControlTime, by contrast, accumulates over the
	/// whole battle rather than per wave.
	/// </summary>
	public static void RecordTotalPlayTime(float time) { _Wave.TotalPlayTime = time; }
	public static void RecordExtendedControlTime(float time) { _extendedControlTime += time; }

	public static void RecordLeaderEliminateSkillUsed()
	{
		_Wave.LeaderEliminateSkillUsed++;
		_Turn.leaderEliminateSkiliUsed++;
	}

	public static void RecordPartnerEliminateSkillUsed()
	{
		_Wave.PartnerEliminateSkillUsed++;
		_Turn.partnerEliminateSkiliUsed++;
	}

	/// <summary>
	/// Adds to the wave's TimeUsed and the turn's totalTime but assigns the turn's time. Calls of 2
	/// and then 3 in one turn leave time at 3 and raise totalTime by 5.
	/// </summary>
	public static void RecordTimeUsed(float time)
	{
		_Wave.TimeUsed += time;
		_Turn.time = time;
		_Turn.totalTime += time;
	}

	/// <summary>
	/// Only ever lowers MinPlayerHp from the value the wave started with.
	/// </summary>
	public static void RecordMinPlayerHp(int hp)
	{
		if (hp < _Wave.MinPlayerHp)
			_Wave.MinPlayerHp = hp;
	}

	/// <summary>
	/// For example, hits of 30 and then 50 add 80 to the total and leave a max of at least 50.
	/// </summary>
	public static void RecordPlayerDamageTaken(int damage)
	{
		BattleWaveStat wave = _Wave;
		wave.MinPlayerDamageTaken = System.Math.Min(wave.MinPlayerDamageTaken, damage);
		wave.MaxPlayerDamageTaken = System.Math.Max(wave.MaxPlayerDamageTaken, damage);
		wave.TotalPlayerDamageTaken += damage;
	}

	public static void RecordPlayerRecovery(int recovery)
	{
		BattleWaveStat wave = _Wave;
		wave.MinPlayerRecovery = System.Math.Min(wave.MinPlayerRecovery, recovery);
		wave.MaxPlayerRecovery = System.Math.Max(wave.MaxPlayerRecovery, recovery);
		wave.TotalPlayerRecovery += recovery;
	}
	#endregion

	#region Getters
	/// <summary>
	/// Empty lists return 0 because Enumerable.Max throws on an empty sequence.
	/// </summary>
	public static int GetHighestAttack() { return _turnStatList.Count == 0 ? 0 : _turnStatList.Max(t => t.attack); }
	public static int GetHighestCombo() { return _turnStatList.Count == 0 ? 0 : _turnStatList.Max(t => t.combo); }
	public static int GetHighestMaxChain() { return _turnStatList.Count == 0 ? 0 : _turnStatList.Max(t => t.maxChain); }
	public static int GetTotalTurns() { return _battleStat.TotalTurns; }
	public static int GetRetryTimes() { return _waveStatList.Sum(w => w.RetryTimes); }
	public static int TotalRetryTimes() { return GetRetryTimes(); }
	public static int GetTotalGameOverTimes() { return _waveStatList.Sum(w => w.GameOverTimes); }
	#endregion

	#region Export (FloorComplete)
	/// <summary>
	/// Lists are exported through each element's ToString, except teams, which use the stored stat
	/// string, and turns, which are built by reflection.
	/// </summary>
	public static string EndWaveExport() { return _endWave.ToString(); }
	public static string BattleStatExport() { return _battleStat + "|" + _extendedControlTime; }
	public static string TeamStatExport() { return string.Join(",", _teamStatList.Select(t => t.stat)); }
	public static string DamageRecordExport() { return string.Join(",", _damageRecordList); }
	public static string BattleWaveStatExport() { return string.Join(",", _waveStatList); }
	public static string KilledMonsterExport() { return string.Join(",", _killedMonsterList); }
	public static string ExportConversationChoice() { return string.Join(",", _conversationChoiceList); }

	public static string BattleTurnStatExport()
	{
		// Each turn becomes the values of all public BattleStatLog fields joined by pipes, and the
		// turns are joined by commas. Adding a public field adds a column. Column order follows
		// what GetFields returns.
		return string.Join(",", _turnStatList.Select(t => string.Join("|", typeof(BattleStatLog).GetFields().Select(f => f.GetValue(t)))));
	}
	#endregion

	#region Save, load (Restore)
	/// <summary>
	/// Stores the serialized BattleStat under key, the extended control time under key+"ect#", the
	/// end wave under key+"ew#" and the choice list under key+"cc#". LoadBattleStat reads the same
	/// suffixes, so the two must stay in step.
	/// </summary>
	public static void SaveBattleStat(string key)
	{
		_Save(key, _battleStat);
		Restore.GetInstance().AddData(FILE, key + "ect#", _extendedControlTime);
		Restore.GetInstance().AddData(FILE, key + "ew#", _endWave);
		_Save(key + "cc#", _conversationChoiceList);
	}
	public static void SaveBattleTurnStat(string key) { _Save(key, _turnStatList); }
	public static void SaveBattleWaveStat(string key) { _Save(key, _waveStatList); }
	public static void SaveDamageRecord(string key) { _Save(key, _damageRecordList); }
	public static void SaveTeamStat(string key) { _Save(key, _teamStatList); }
	public static void SaveKilledMonster(string key) { _Save(key, _killedMonsterList); }

	/// <summary>
	/// Anything that deserializes to null falls back to a fresh BattleStat or an empty list.
	/// </summary>
	public static void LoadBattleStat(string key)
	{
		_battleStat = _Load(key, _NewBattleStat());
		_extendedControlTime = Restore.GetInstance().LoadData<float>(FILE, key + "ect#");
		_endWave = Restore.GetInstance().LoadData<int>(FILE, key + "ew#");
		_conversationChoiceList = _Load(key + "cc#", new List<string>());
	}
	/// <summary>
	/// Loading replaces the list object, so references to the old list stop seeing updates.
	/// </summary>
	public static void LoadBattleTurnStat(string key) { _turnStatList = _Load(key, new List<BattleStatLog>()); }
	public static void LoadBattleWaveStat(string key) { _waveStatList = _Load(key, new List<BattleWaveStat>()); }
	public static void LoadDamageRecord(string key) { _damageRecordList = _Load(key, new List<MonsterDamageRecord>()); }
	public static void LoadTeamStat(string key) { _teamStatList = _Load(key, new List<TeamStat>()); }
	public static void LoadKilledMonster(string key) { _killedMonsterList = _Load(key, new List<int>()); }

	static void _Save(string key, object value)
	{
		Restore.GetInstance().AddData(FILE, key, ObjectSerializer.SerializeObject(value));
	}

	/// <summary>
	/// Falls back to the supplied empty value when deserialization yields null, so a loaded field
	/// is never null.
	/// </summary>
	static T _Load<T>(string key, T empty)
	{
		T value = ObjectSerializer.DeserializeObject<T>(Restore.GetInstance().LoadData<string>(FILE, key));
		return value == null ? empty : value;
	}
	#endregion
}

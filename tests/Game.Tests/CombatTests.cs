using System;
using System.Collections.Generic;
using System.Reflection;
using FSTower;
using UnityEngine;
using Xunit;

// The battle scene as the combat rules see it: the team, the wave's enemies and the battle's controllers and managers.
public static class CombatRig
{
	// A monster of the server's master data (APIReturnProcessHelper.MonstersData): hp, attack and recovery the same at every level.
	public static string Monster(int id, AttributeType element, RacialType race, int hp, int atk, int rec, int leaderSkill = 0, string activeSkills = "0", int eliminateSkill = 0, string cd = "0")
	{
		return id + "|M" + id + "|" + (int)element + "|1|" + (int)race + "|3|50|1000|" + hp + "|" + hp + "|" + atk + "|" + atk + "|" + rec + "|" + rec + "|" + leaderSkill + "|" + activeSkills + "|" + eliminateSkill + "|1|1|1|0|0|0|0|0||1|" + cd + "|5|0|0|0|0";
	}

	// Master data as login sends it (skills first, then the monsters naming them), then a battle with the team (monster ids,
	// 0 the leader, the last the helper) in the scene.
	public static void Start(string[] monsters, int[] team, string[] activeSkills = null, string[] leaderSkills = null, string[] eliminateSkills = null, string[] enemySkills = null)
	{
		// This runs first, and every step below sets state on the world it begins.
		TestEngine.Fresh();
		// The error list is cleared and the log hooked before any game code runs, so every
		// exception from this start onwards fails Stop.
		_errors.Clear();
		Application.logMessageReceived += _Log;
		YPData.Init();
		GlobalStatus.Init();
		// The limited combo mode is off unless a test sets it after Start.
		GlobalStatus.IS_LIMITED_COMBO_ATTACK_RATIO = false;
		// Active skills are loaded before the monsters that name them, and the monsters last of
		// all.
		APIReturnProcessHelper.ActiveSkillsData(Parse<JSONData.ActiveSkillData>(activeSkills, (d, s) => d.ParseCustomArray(s)));
		// Skill 0 stands for none (category 0): every monster names a leader and an eliminate skill.
		APIReturnProcessHelper.LeaderSkillsData(Parse<JSONData.LeaderSkillData>(With("0|0|0|0|0", leaderSkills), (d, s) => d.ParseCustomArray(s)));
		APIReturnProcessHelper.EliminateSkillsData(Parse<JSONData.EliminateSkillData>(With("0|0|0|0|0|0|0", eliminateSkills), (d, s) => d.ParseCustomArray(s)));
		APIReturnProcessHelper.EnemySkillData(Parse<JSONData.EnemySkillData>(enemySkills, (d, s) => d.ParseCustomArray(s)));
		APIReturnProcessHelper.MonstersData(new ReturnJSONData.MonstersData { monsters = Parse<JSONData.MonsterData>(monsters, (d, s) => d.ParseCustomArray(s)) });
		YPData.curTeamData = new Dictionary<int, TeammateData>();
		for (int i = 0; i < team.Length; i++)
		{
			// The first member is the leader and the last is the helper; a team of one gets
			// Leader, because i == 0 is tested first.
			TeamMemberType type = i == 0 ? TeamMemberType.Leader : i == team.Length - 1 ? TeamMemberType.Ally : TeamMemberType.Normal;
			// The helper always sits at index 5, whatever the team's length. For { WATER, FIRE }
			// that gives the water leader at 0 and the fire helper at 5, which is why the tests
			// read charIcon[5].
			int index = i == team.Length - 1 ? 5 : i;
			YPData.curTeamData.Add(index, new TeammateData(new Card(MonsterDB.GetMonsterDataDic(team[i])), type, index));
		}
		// A floor of one wave (its enemies come with Enemy()), no limits, no loot.
		FloorData floor = new FloorData();
		floor.battleData = new BattleData();
		floor.battleData.FloorLimit = new FloorLimitData();
		floor.battleData.LootData = new LootData();
		// The one wave is the one that CurrentWave = 0 points to below.
		floor.battleData.WaveDataList.Add(new BattleData.WaveData());
		YPData.curFloorData = floor;
		AudioManager.GetInstance();

		// The boot scene's GameManager (asleep: its start-up belongs to the boot).
		if (GameManager.GetInstance() == null)
		{
			new GameObject("LogForDontDestroy").AddComponent<LogForDontDestroy>();
			// It is disabled, so its own start-up does not run in these tests.
			new GameObject("GameManager").AddComponent<GameManager>().enabled = false;
		}
		// host's BattleInitScene on the first stage's scene; its tower is not entered (its own tests build it)
		Host.BattleScene.LoadPrefabs();
		TowerResources.CreateResource(null);
		// The floor's SceneId and the battleSceneDic key are the same number and must change
		// together.
		floor.battleData.SceneId = 1015;
		YPData.floors.zoneLevelDic[0] = new ZoneLevelData();
		ResourcesManager.GetInstance().battleSceneDic[1015] = Resources.Load<GameObject>("Scenes/Scene1015");
		Host.BattleScene.BattleInitScene();
		TestEngine.Frames(1);
		// BattleController.OnEnter (its stage, camera path, tower and wave loading are not part of these tests): the battle's data,
		// the first wave, the skill and buff managers, the team, the interface.
		GameObject battle = BattleController.GetInstance().gameObject;
		// _battleData is private and set by its name, so a rename of the field breaks every combat
		// test here.
		typeof(BattleController).GetField("_battleData", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(BattleController.GetInstance(), floor.battleData);
		BattleController.GetInstance().CurrentWave = 0;
		battle.AddComponent<LeaderSkillManager>();
		battle.AddComponent<ActiveSkillManager>();
		battle.AddComponent<EliminateSkillManager>();
		battle.AddComponent<FeverSkillManager>();
		battle.AddComponent<EnemySkillManager>();
		battle.AddComponent<PlayerBuffManager>();
		battle.AddComponent<EnemyBuffManager>();
		TeamController.GetInstance().OnEnter();
		AttackController.GetInstance().OnEnter();
		Battle2DGui.GetInstance().OnEnter();
		// The round clock is the battle's own (GameManager.EndBattle drops the last one).
		RoundTimeController.GetInstance().Destroy();
		RoundTimeController.GetInstance();
		AttackController.GetInstance().StartBattleCalculation();
		TestEngine.Frames(1);
	}

	/// <summary>
	/// Puts the skill 0 row ahead of the given rows; null rows give that row alone.
	/// </summary>
	static string[] With(string first, string[] rows)
	{
		List<string> all = new List<string> { first };
		all.AddRange(rows ?? new string[0]);
		return all.ToArray();
	}

	/// <summary>
	/// Null rows give an empty array. Each row is parsed, in order, into a new T.
	/// </summary>
	static T[] Parse<T>(string[] rows, Action<T, string> parse) where T : new()
	{
		rows = rows ?? new string[0];
		T[] result = new T[rows.Length];
		for (int i = 0; i < rows.Length; i++)
		{
			result[i] = new T();
			parse(result[i], rows[i]);
		}
		return result;
	}

	public static void Stop()
	{
		// The log is unhooked and the loop reset before the assert, so a failing test still leaves
		// no hook behind.
		Application.logMessageReceived -= _Log;
		PlayerLoop.Reset();
		Assert.True(_errors.Count == 0, string.Join("\n", _errors));
	}

	static readonly List<string> _errors = new List<string>();

	static void _Log(string message, string stack, LogType type)
	{
		// Only exceptions are collected; errors and warnings logged by the game do not fail a
		// test.
		if (type == LogType.Exception)
			_errors.Add(message + "\n" + stack);
	}

	public static TeammateData Teammate(int index)
	{
		return TeamController.GetInstance().GetTeammate(index);
	}

	// An enemy of the wave as BattleEnemyController._SpawnEnemy sets it up on its monster prefab: its data, then its skill.
	public static BattleEnemy Enemy(int position, AttributeType attribute, int hp, int atk, int def, int cd = 3, int skillId = 0, int subIndex = -1)
	{
		// The object stays inactive while BattleEnemy is added and given its data, because Unity
		// runs a new component's Awake only once its object is active.
		GameObject monster = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Monsters/1"));
		monster.SetActive(false);
		MonsterPrefabData prefab = monster.GetComponent<MonsterPrefabData>();
		BattleEnemy enemy = monster.AddComponent<BattleEnemy>();
		enemy.InitWithData(new EnemyData(1, 1, 0, hp, atk, def, (int)attribute, cd, cd, skillId, position, 1, false, subIndex, false), prefab);
		// The enemy that UpdateEnemyData returns is the one activated and registered.
		enemy = EnemySkillManager.GetInstance().UpdateEnemyData(enemy);
		monster.SetActive(true);
		// It is registered under its PositionIndex after the update; a boss of parts at place 2
		// ends under 3002. Two enemies on one key make Dictionary.Add throw.
		BattleEnemyController.GetInstance().waveEnemyDicKeyList.Add(enemy.PositionIndex);
		BattleEnemyController.GetInstance().waveEnemyDic.Add(enemy.PositionIndex, enemy);
		return enemy;
	}

	// A merge of the tower as FSTowerController hands it on.
	public static void Merge(BlockType type, int count)
	{
		// Every brick of the merge has the one type given.
		List<TowerBlockProperty> blocks = new List<TowerBlockProperty>();
		List<BlockType> types = new List<BlockType>();
		for (int i = 0; i < count; i++)
		{
			blocks.Add(new TowerBlockProperty { type = type });
			types.Add(type);
		}
		AttackController.GetInstance().AssignBlocks(blocks, types, RemoveBlockDirection.None, Vector3.zero);
	}
}

public class CombatTests : IDisposable
{
	/// <summary>
	/// These are both the monsters' ids and the team's card ids.
	/// </summary>
	const int WATER = 1, FIRE = 2;

	// A water and a fire teammate (attack 100, hp 1000, recovery 50 each); the fire one is the helper.
	static void Team(params string[] enemySkills)
	{
		CombatRig.Start(new[] { CombatRig.Monster(WATER, AttributeType.Water, RacialType.Human, 1000, 100, 50), CombatRig.Monster(FIRE, AttributeType.Fire, RacialType.Human, 1000, 100, 50) },
			new[] { WATER, FIRE }, enemySkills: enemySkills);
	}

	// The damage each enemy takes from the round's merge attacks, by position.
	static Dictionary<int, int> Damage()
	{
		int hits;
		Dictionary<int, int> damage = new Dictionary<int, int>();
		// Hits from every teammate are summed per enemy position, and enemies that are not hit do
		// not appear.
		foreach (List<DamageIndex> teammate in AttackController.GetInstance().AttackOrder(out hits))
			foreach (DamageIndex hit in teammate)
				damage[hit.index] = (damage.ContainsKey(hit.index) ? damage[hit.index] : 0) + hit.realDamage;
		return damage;
	}

	public void Dispose()
	{
		CombatRig.Stop();
	}

	// A merge charges the teammates of the bricks' attribute (the icon shows the multiplier) and their attack hits the enemy.
	[Fact]
	public void MergingThreeWaterBricksChargesTheWaterTeammateAndHitsTheEnemy()
	{
		Team();
		CombatRig.Enemy(2, AttributeType.Fire, 5000, 100, 10);
		CombatRig.Merge(BlockType.Water, 3);
		TestEngine.Frames(30);
		Assert.Equal("x1.0", Battle2DGui.GetInstance().charIcon[0].textMultiplier.text);
		Assert.False(Battle2DGui.GetInstance().charIcon[5].widgetMultiplier.gameObject.activeSelf);
		// Water against a fire enemy doubles the attack of 100 and the defence of 10 is taken off:
		// 100 * 2 - 10 = 190.
		Assert.Equal(new Dictionary<int, int> { { 2, 100 * 2 - 10 } }, Damage());
	}

	// Merge size (3-4 bricks strike one enemy, 5 every enemy, 25% more a brick), the attribute matrix and the enemy's defence (at least 1).
	[Theory]
	[InlineData(3, AttributeType.Water, 0, 100, 1)]
	[InlineData(4, AttributeType.Water, 0, 125, 1)]
	[InlineData(5, AttributeType.Water, 0, 150, 2)]
	[InlineData(3, AttributeType.Fire, 0, 200, 1)]
	[InlineData(3, AttributeType.Thunder, 0, 50, 1)]
	[InlineData(3, AttributeType.Nihility, 0, 150, 1)]
	[InlineData(3, AttributeType.Water, 30, 70, 1)]
	[InlineData(3, AttributeType.Water, 500, 1, 1)]
	public void TheMergeTheAttributesAndTheDefenceSetTheDamage(int bricks, AttributeType enemyAttribute, int def, int damage, int enemiesHit)
	{
		// Two enemies of one kind at places 1 and 3, so that a single attack hits one and a
		// five-brick merge hits both. Four bricks give 100 * 1.25 = 125, defence 30 gives 100 - 30
		// = 70, and defence 500 still deals 1.
		Team();
		CombatRig.Enemy(1, enemyAttribute, 5000, 100, def);
		CombatRig.Enemy(3, enemyAttribute, 5000, 100, def);
		CombatRig.Merge(BlockType.Water, bricks);
		Dictionary<int, int> dealt = Damage();
		Assert.Equal(enemiesHit, dealt.Count);
		Assert.All(dealt.Values, d => Assert.Equal(damage, d));
	}

	// A merge on a boss of parts (its main part's place is 1000 * (place + 1) + place): the merge's attack goes through to its hit.
	[Fact]
	public void TheMergeAttackHitsABossOfParts()
	{
		Team();
		BattleEnemy boss = CombatRig.Enemy(2, AttributeType.Fire, 5000, 100, 10, subIndex: 0);
		CombatRig.Merge(BlockType.Water, 3);
		AttackController.GetInstance().StartAttackProccess();
		TestEngine.Frames(300);
		// 1000 * (2 + 1) + 2 = 3002.
		Assert.Equal(3002, boss.PositionIndex);
		// 5000 - 190 = 4810.
		Assert.Equal(5000 - (100 * 2 - 10), boss.Hp);
	}

	// A single attack hits the enemy it hurts most, unless the player has locked another one with a tap.
	[Theory]
	[InlineData(false, 1, 200)]
	[InlineData(true, 3, 50)]
	public void ASingleAttackHitsTheLockedEnemyOrTheOneItHurtsMost(bool lockThunder, int target, int damage)
	{
		Team();
		// Unlocked, water deals 200 to the fire enemy and only 50 to the thunder one, so the fire
		// enemy at place 1 is the one hit.
		CombatRig.Enemy(1, AttributeType.Fire, 5000, 100, 0);
		BattleEnemy thunder = CombatRig.Enemy(3, AttributeType.Thunder, 5000, 100, 0);
		if (lockThunder)
			UICamera.Click(thunder.gameObject, Vector2.zero);
		CombatRig.Merge(BlockType.Water, 3);
		Assert.Equal(new Dictionary<int, int> { { target, damage } }, Damage());
	}

	// The combo adds 10% a merge after the first, each chain 20%; past 20 the limited mode (a floor's rule) lets each further combo
	// count less, and from the sixth merge of one brick type in a round each merge 10% less.
	[Theory]
	[InlineData(1, 1, 0, false, 100)]
	[InlineData(1, 5, 0, false, 140)]
	[InlineData(1, 1, 3, false, 160)]
	[InlineData(1, 25, 0, false, 340)]
	[InlineData(1, 25, 0, true, 333)]
	[InlineData(6, 1, 0, false, 600)]
	[InlineData(6, 1, 0, true, 590)]
	public void ComboAndChainMultiplyTheMergeAttack(int merges, int combo, int chain, bool limited, int damage)
	{
		Team();
		// It is set after Start, which always turns the limited mode off.
		GlobalStatus.IS_LIMITED_COMBO_ATTACK_RATIO = limited;
		CombatRig.Enemy(2, AttributeType.Water, 5000, 100, 0);
		for (int i = 0; i < merges; i++)
			CombatRig.Merge(BlockType.Water, 3);
		// The counts are set after the merges, just before Damage reads the round. Combo 5 is 4
		// combos after the first: 100 * 1.4 = 140. Chain 3 gives 100 * (1 + 3 * 0.2) = 160. Six
		// merges of 100 sum to 600; under the limit the sixth counts 90, for 590.
		AddressProtectedManager.GetInstance().GetData().ComboCount = combo;
		AddressProtectedManager.GetInstance().GetData().MaxComboChainCount = chain;
		Assert.Equal(damage, Damage()[2]);
	}

	// Heal: the round's heal (here an eliminate skill's, from the team's recovery) restores hp at the end of the attack, up to the team's maximum.
	[Theory]
	[InlineData(1000, 1100)]
	[InlineData(1950, 2000)]
	public void TheRoundsHealRestoresHpUpToTheMaximum(int hp, int restored)
	{
		Team();
		// The team's maximum is 2000 (1000 for each of the two members). A ratio of 1 on their
		// recovery of 50 each heals 100: 1000 becomes 1100, and 1950 stops at 2000.
		TeamController.GetInstance().Hp = hp;
		AttackController.GetInstance().AssignHealByRecover(1f);
		AttackController.GetInstance().RestoreHpProcess();
		TestEngine.Frames(5);
		Assert.Equal(restored, TeamController.GetInstance().Hp);
	}

	// In the enemy round an enemy whose cooldown runs out hits the team for its attack (a multi-hit enemy, skill category 45,
	// as often as its skill says) and starts its cooldown again; the others count down.
	[Theory]
	[InlineData("7|1|1|0|0", 300)]
	[InlineData("7|1|1|45|3", 900)]
	public void AnEnemyWhoseCooldownRunsOutHitsTheTeam(string skill, int damage)
	{
		Team(skill);
		// The enemy at place 1 has cooldown 1 and skill 7, so it attacks this round: 300 once, or
		// 3 * 300 = 900 with category 45 and parameter 3. The one at place 3 counts down from 3 to
		// 2.
		BattleEnemy ready = CombatRig.Enemy(1, AttributeType.Fire, 5000, 300, 0, 1, 7);
		BattleEnemy waiting = CombatRig.Enemy(3, AttributeType.Fire, 5000, 300, 0, 3);
		EnemyAttackController.GetInstance().StartEnemyRound();
		TestEngine.Frames(5);
		Assert.Equal(2000 - damage, TeamController.GetInstance().Hp);
		Assert.Equal(1, ready.currentCd);
		Assert.Equal(2, waiting.currentCd);
	}

	// Enemy skills: the server's enemy skill data (id|icon|type|category|params) gives the enemy its skill: shields against
	// the water attack, a percentage shield of its hp, or a weakening of the team from the round's start.
	[Theory]
	[InlineData("7|1|1|0|0", 100)]
	[InlineData("7|1|1|10|0#0.5", 50)]
	[InlineData("7|1|1|43|0", 1)]
	[InlineData("7|1|1|47|0.02", 100)]
	[InlineData("7|1|1|47|0.01", 50)]
	[InlineData("7|1|1|5|0.5#1#1#0", 50)]
	public void AnEnemysSkillComesFromItsDataCategory(string skill, int damage)
	{
		Team(skill);
		CombatRig.Enemy(2, AttributeType.Water, 5000, 100, 0, 3, 7);
		// The round starts before the merge, so a skill that applies from the round's start
		// already changes this attack.
		EnemySkillManager.GetInstance().StartRound();
		CombatRig.Merge(BlockType.Water, 3);
		Assert.Equal(damage, Damage()[2]);
	}
}

using System;
using System.Linq;
using FSTower;
using UnityEngine;
using Xunit;

// Active and leader skills and the buffs they leave, from the skills' server data (CombatRig). A cast saves the battle
// (BattleController.SaveGameData) from its second frame on, with the tower's bricks, which CombatRig does not build: the tests read
// the cast's effect at once.
public class SkillTests : IDisposable
{
	const int CASTER = 1, OTHER = 2;

	// A water caster with one active skill (cooldown 2) and leader skill, and a fire helper; attack 100, hp 1000, recovery 50 each.
	static void Team(string activeSkill = null, string leaderSkill = null)
	{
		CombatRig.Start(new[] { CombatRig.Monster(CASTER, AttributeType.Water, RacialType.Human, 1000, 100, 50, leaderSkill == null ? 0 : 9, activeSkill == null ? "0" : "9", 0, "2"),
			CombatRig.Monster(OTHER, AttributeType.Fire, RacialType.Dragon, 1000, 100, 50) }, new[] { CASTER, OTHER },
			activeSkill == null ? null : new[] { "9|1|1|5|2|2|" + activeSkill }, leaderSkill == null ? null : new[] { "9|1|1|" + leaderSkill });
	}

	// The end of a round: the cooldowns move on if the team merged (BattleController._UpdateBattleStatus).
	static void EndRound(bool merged)
	{
		TeamController.GetInstance().HasMerge = merged;
		TeamController.GetInstance().UpdateTeammateSkill();
		TestEngine.Frames(2);
	}

	static bool SkillReady()
	{
		return Battle2DGui.GetInstance().charIcon[0].goSkillReady.activeSelf;
	}

	// A merge of three water bricks against the water enemy at position 2.
	static int WaterMergeDamage()
	{
		CombatRig.Merge(BlockType.Water, 3);
		int hits;
		return AttackController.GetInstance().AttackOrder(out hits)[0][0].realDamage;
	}

	public void Dispose()
	{
		CombatRig.Stop();
	}

	// The cooldown: the skill is ready once the team has merged in as many rounds as its cooldown; casting it heals and
	// starts the cooldown over.
	[Fact]
	public void AHealIsReadyAfterItsCooldownAndHealsTheTeam()
	{
		Team("5|0#1#600");
		TeamController.GetInstance().Hp = 1000;
		EndRound(true);
		EndRound(false);
		Assert.False(SkillReady());
		EndRound(true);
		Assert.True(SkillReady());
		Assert.True(TeamController.GetInstance().CanUseTeammateSkill(0, 0));
		TeamController.GetInstance().UseTeammateSkill(0, 0);
		Assert.Equal(1600, TeamController.GetInstance().Hp);
		Assert.False(SkillReady());
		Assert.Equal(0, CombatRig.Teammate(0).CurrentSkillCD);
	}

	// A heal is refused at full hp; a ratio heal counts the caster's recovery.
	[Theory]
	[InlineData("5|0#0#2", 1000, true, 1100)]
	[InlineData("5|0#1#600", 2000, false, 2000)]
	public void AHealFollowsItsDataAndTheTeamsHp(string skill, int hp, bool castable, int healed)
	{
		Team(skill);
		TeamController.GetInstance().Hp = hp;
		Assert.Equal(castable, TeamController.GetInstance().CanUseTeammateSkill(0, 0));
		if (castable)
			TeamController.GetInstance().UseTeammateSkill(0, 0);
		Assert.Equal(healed, TeamController.GetInstance().Hp);
	}

	// A defence buff (an active skill's) halves the enemies' hits while it lasts and is gone once its rounds have ended.
	[Fact]
	public void ADefenceBuffHalvesTheEnemysHitsUntilItsRoundsEnd()
	{
		Team("4|0#0.5#1#0");
		CombatRig.Enemy(1, AttributeType.Fire, 5000, 300, 0, 1);
		TeamController.GetInstance().UseTeammateSkill(0, 0);
		EnemyAttackController.GetInstance().StartEnemyRound();
		Assert.Equal(2000 - 150, TeamController.GetInstance().Hp);
		PlayerBuffManager.GetInstance().EndRound();
		EnemyAttackController.GetInstance().StartEnemyRound();
		Assert.Equal(2000 - 150 - 300, TeamController.GetInstance().Hp);
	}

	// A resurrection buff: a hit that would end the team leaves it 1 hp, if its hp was at least the buff's share of the maximum.
	[Theory]
	[InlineData(2000, 1)]
	[InlineData(900, 0)]
	public void AResurrectionBuffSurvivesAKillingHit(int hp, int left)
	{
		Team("33|0#0.5#1#0");
		TeamController.GetInstance().Hp = hp;
		CombatRig.Enemy(1, AttributeType.Fire, 5000, 5000, 0, 1);
		TeamController.GetInstance().UseTeammateSkill(0, 0);
		EnemyAttackController.GetInstance().StartEnemyRound();
		Assert.Equal(left, TeamController.GetInstance().Hp);
	}

	// Buffs in the damage model: an attack enhance for the team's attribute (or its race), a caster's self enhance, a guard
	// break halving the enemies' defence (with a fixed self boost of the caster's attack); an enhance for another attribute does nothing.
	[Theory]
	[InlineData("14|0#0#null#2#1#0", 0, 200)]
	[InlineData("14|0#null#1#2#1#0", 0, 200)]
	[InlineData("14|0#1#null#2#1#0", 0, 100)]
	[InlineData("32|0#3#1#0", 0, 300)]
	[InlineData("18|0#0.5#1#0", 50, 75)]
	[InlineData("18|0#0.5#1#0#-1#0#1#1#500#2", 50, 575)]
	public void BuffsReachTheMergeAttack(string skill, int def, int damage)
	{
		Team(skill);
		CombatRig.Enemy(2, AttributeType.Water, 5000, 100, def);
		TeamController.GetInstance().UseTeammateSkill(0, 0);
		Assert.Equal(damage, WaterMergeDamage());
	}

	// A self boost of the caster's parameters (boost type 4) raises its hp: a fixed one by its amount, a ratio one by its factor.
	[Theory]
	[InlineData("18|0#0.5#1#0#-1#0#1#4#500#2", 2500)]
	[InlineData("18|0#0.5#1#0#-1#0#1#4#2#0", 3000)]
	public void AParameterSelfBoostRaisesTheCastersHp(string skill, int maxHp)
	{
		Team(skill);
		TeamController.GetInstance().UseTeammateSkill(0, 0);
		Assert.Equal(maxHp, TeamController.GetInstance().TeamMaxHp);
	}

	// On a floor with an attack buff, a skill's attack enhance is kept beside the floor's, and both count.
	[Fact]
	public void AnAttackEnhanceCountsBesideAFloorsAttackBuff()
	{
		Team("14|0#0#null#2#1#0");
		PlayerBuffManager.GetInstance().AddFloorBuff(50, FloorBufferCat.Attribute, FloorBufferType.Attack, new System.Collections.Generic.List<object>());
		CombatRig.Enemy(2, AttributeType.Water, 5000, 100, 0);
		TeamController.GetInstance().UseTeammateSkill(0, 0);
		Assert.Equal(300, WaterMergeDamage());
	}

	// Bonus time: the buff lengthens the drag time of the rounds it lasts.
	[Fact]
	public void ABonusTimeBuffLengthensTheDragTimeForItsRounds()
	{
		Team();
		float basic = RoundTimeController.GetInstance().CurrentDragTime;
		PlayerBuffManager.GetInstance().AddActiveSkillBuff(0, 0, BuffState.BonusDragTime, BuffType.BonusDragTime, 2f, 1, BuffTime.Round, string.Empty);
		Assert.Equal(basic + 2f, RoundTimeController.GetInstance().CurrentDragTime);
		PlayerBuffManager.GetInstance().EndRound();
		Assert.Equal(basic, RoundTimeController.GetInstance().CurrentDragTime);
	}

	// The leader skill's category (server data) picks its boost: hp at once, attack from the first drag; a card without one changes nothing.
	[Theory]
	[InlineData("0|0", 2000, 100)]
	[InlineData("3|0#1.5#2#1", 2500, 200)]
	[InlineData("1|1#2#3#1", 3000, 300)]
	[InlineData("1|2#2#3#1", 3000, 100)]
	[InlineData("2|1#0.5", 2000, 150)]
	[InlineData("23|2#0.5", 2000, 200)]
	[InlineData("24|0#2#0#2", 2000, 200)]
	public void TheLeaderSkillBoostsTheTeam(string skill, int maxHp, int damage)
	{
		Team(null, skill);
		Assert.Equal(maxHp, TeamController.GetInstance().TeamMaxHp);
		BattleController.GetInstance().state = BattleState.Dragging;
		CombatRig.Enemy(2, AttributeType.Water, 5000, 100, 0);
		Assert.Equal(damage, WaterMergeDamage());
	}

	// Rows of the server stand-in's master data (gamedata.json), as login sends them.
	static string[] ServerRows(string key)
	{
		return GameServer.GameData.Load()[key].Select(t => (string)t).ToArray();
	}

	// On the server stand-in's data, the aqua knight leads (its leader skill doubles the water members' attack)
	// and the guardian angel helps (her heal gives the team half her recovery).
	[Fact]
	public void TheServersSkillDataGiveWorkingSkills()
	{
		CombatRig.Start(ServerRows("monsters"), new[] { 3, 138 }, ServerRows("activeSkills"), ServerRows("leaderSkills"), ServerRows("eliminateSkills"));
		BattleController.GetInstance().state = BattleState.Dragging;
		CombatRig.Enemy(2, AttributeType.Water, 5000, 100, 0);
		Assert.Equal(100 * 2, WaterMergeDamage());
		TeamController.GetInstance().Hp = 100;
		Assert.True(TeamController.GetInstance().CanUseTeammateSkill(5, 0));
		TeamController.GetInstance().UseTeammateSkill(5, 0);
		Assert.Equal(100 + 200 / 2, TeamController.GetInstance().Hp);
	}
}

// Skills in the battle the game runs (BattleRig: the server stand-in's floor 2, its two enemies and the player's team, leader
// card 140 and helper 138), played through the tower and the icons.
[Collection("GameServer")]
public class SkillBattleTests : IDisposable
{
	public SkillBattleTests()
	{
		BattleRig.Start();
	}

	public void Dispose()
	{
		BattleRig.Stop();
	}

	static int EnemiesHp()
	{
		int hp = 0;
		foreach (BattleEnemy enemy in BattleEnemyController.GetInstance().waveEnemyDic.Values)
			hp += enemy.Hp;
		return hp;
	}

	// A tap on a ready teammate casts its skill (the player skips the confirm dialog): the leader's skill, here a fixed
	// 150 water strike (server data as login stores it), takes 1.5 x 150 from a nihility slime; the cooldown starts over and the
	// battle waits for the drag again.
	[Fact]
	public void TappingAReadyTeammateCastsItsAttackSkill()
	{
		BattleRig.ToFirstDrag(2, BlockType.Water, BlockType.Fire, BlockType.Wind, BlockType.Thunder, BlockType.Water, BlockType.Fire, BlockType.Wind, BlockType.Thunder, BlockType.Water, BlockType.Fire);
		JSONData.ActiveSkillData strike = new JSONData.ActiveSkillData();
		strike.ParseCustomArray("9|1|1|5|2|2|2|0#1#150#0#0");
		APIReturnProcessHelper.ActiveSkillsData(new[] { strike });
		TeammateData leader = TeamController.GetInstance().GetTeammate(0);
		leader.Card.monster.activeSkillList[0] = MonsterDB.activeSkills[9];
		leader.CurrentSkillCD = leader.LongestSkillCD;
		YPData.setting.isSkillConfirm = false;
		GameObject icon = Battle2DGui.GetInstance().charIcon[0].gameObject;
		int hp = EnemiesHp();
		Battle2DGui.GetInstance().ActivateCharSkill(icon);
		Assert.True(TestEngine.RunUntil(() => EnemiesHp() < hp, 300));
		Assert.Equal(hp - 225, EnemiesHp());
		Assert.Equal(0, leader.CurrentSkillCD);
		Assert.True(TestEngine.RunUntil(() => BattleRig.Battle.state == BattleState.WaitDrag && BattleRig.Tower.state == TowerState.WaitDrag, 600));
	}

	// A bronze brick dragged out to the right starts the helper's eliminate skill (server data: a heal of 20% of the team's
	// recovery for every merge while it lasts); the bricks that fall together merge, and the team heals by
	// as many shares at the end of the attack.
	[Fact]
	public void ABronzeBrickDraggedOutStartsTheHelpersEliminateSkill()
	{
		BattleRig.ToFirstDrag(2, BlockType.Water, BlockType.Bronze, BlockType.Water, BlockType.Water, BlockType.Fire, BlockType.Wind, BlockType.Thunder, BlockType.Fire, BlockType.Wind, BlockType.Thunder,
			BlockType.Wind, BlockType.Water, BlockType.Fire);
		TeamController.GetInstance().Hp = 100;
		int heal = GameMaths.RoundUp(TeamController.GetInstance().RecoverValue * 0.2f);
		BattleRig.DragOut(BattleRig.Tower.towerBlocks[1]);
		Assert.True(TestEngine.RunUntil(() => EliminateSkillManager.GetInstance().IsEliminateSkillActive(), 60));
		Assert.True(TestEngine.RunUntil(() => TeamController.GetInstance().Hp > 100, 1500));
		Assert.Equal(0, (TeamController.GetInstance().Hp - 100) % heal);
	}
}

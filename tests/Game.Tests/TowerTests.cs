using System;
using System.Linq;
using FSTower;
using UnityEngine;
using Xunit;

// The tower of the battle in the battle the game runs, played with touches; the bricks from the bottom up, then
// the ones that drop in.
[Collection("GameServer")]
public class TowerTests : IDisposable
{
	/// <summary>
	/// One-letter names keep each tower layout readable on one line.
	/// </summary>
	static readonly BlockType W = BlockType.Water, F = BlockType.Fire, N = BlockType.Wind, T = BlockType.Thunder;

	/// <summary>
	/// xUnit makes a new instance per test, so every test starts and stops its own battle.
	/// </summary>
	public TowerTests()
	{
		BattleRig.Start();
	}

	public void Dispose()
	{
		BattleRig.Stop();
	}

	static FSTowerBlock Brick(int index)
	{
		return BattleRig.Tower.towerBlocks[index];
	}

	// A brick dragged out of the tower leaves it, the round's drag starts, the bricks above fall and a new one drops in.
	[Fact]
	public void ABrickDraggedOutLeavesTheTowerAndANewOneDropsIn()
	{
		BattleRig.ToFirstDrag(2, W, F, N, T, W, F, N, T, W, F);
		BattleRig.DragOut(Brick(1));
		Assert.True(TestEngine.RunUntil(() => BattleRig.Battle.state == BattleState.Dragging, 60));
		Assert.Equal(new[] { W, N, T, W, F, N, T, W, F }, BattleRig.Tower.towerBlocks.Take(9).Select(b => b.property.type));
		Assert.True(TestEngine.RunUntil(() => BattleRig.Tower.towerBlocks.Count == 10, 120));
		// the brick that stood third (its middle at 2.5 bricks' height) falls into the second place
		Assert.True(TestEngine.RunUntil(() => Brick(1).Position2D.y < 2f * FSTowerSettings.BLOCK_HEIGHT, 60));
	}

	// Three bricks of one colour that come to touch merge: they leave the tower as one upgraded brick and the combo counts.
	[Fact]
	public void ThreeTouchingBricksOfOneColourMergeIntoAnUpgradedBrick()
	{
		// Dragging out the fire brick at 1 lets the water at 0 touch the waters at 2 and 3.
		BattleRig.ToFirstDrag(2, W, F, W, W, F, N, T, N, T, F, N, T, W);
		BattleRig.DragOut(Brick(1));
		BlockType[] merged = { BlockType.Bronze, F, N, T, N, T, F };
		// The three waters become one bronze at the bottom, and the six bricks above them shift
		// down under it.
		Assert.True(TestEngine.RunUntil(() => BattleRig.Tower.towerBlocks.Count >= 7 && BattleRig.Tower.towerBlocks.Take(7).Select(b => b.property.type).SequenceEqual(merged), 150));
		Assert.Equal(1, BattleRig.Tower.stat.comboCount);
	}

	// Which bricks merge with which, and how many make a merge.
	[Theory]
	[InlineData(BlockType.Water, BlockType.Water, true, true)]
	[InlineData(BlockType.Water, BlockType.Fire, false, false)]
	[InlineData(BlockType.Fire, BlockType.Universal, true, true)]
	[InlineData(BlockType.Wind, BlockType.Gold, false, true)]
	[InlineData(BlockType.Diamond, BlockType.Stone, false, false)]
	[InlineData(BlockType.Stone, BlockType.Bomb, true, true)]
	[InlineData(BlockType.Heal, BlockType.Thunder, false, true)]
	public void MergeRulesSayWhichBricksEatAndConnect(BlockType a, BlockType b, bool eats, bool connects)
	{
		// Called only for its effect, before the static queries.
		MergeRule.GetInstance();
		Assert.Equal(eats, MergeRule.canTypesEat(a, b));
		Assert.Equal(connects, MergeRule.canTypesConnect(a, b));
	}

	[Theory]
	[InlineData(BlockType.Thunder, 3)]
	[InlineData(BlockType.Silver, 3)]
	[InlineData(BlockType.Heal, 2)]
	[InlineData(BlockType.Universal, 0)]
	public void MergeRulesSayHowManyBricksMerge(BlockType type, int count)
	{
		MergeRule.GetInstance();
		Assert.Equal(count, MergeRule.MergeNumberOf(type));
	}

	// A bomb brick counts down while the player drags and then explodes: it leaves the tower and costs the team 2000 hp.
	[Fact]
	public void ABombExplodesWhileThePlayerDragsAndHurtsTheTeam()
	{
		// The bomb stands at 4; dragging brick 9 starts the drag that makes it count down.
		BattleRig.ToFirstDrag(2, W, F, N, T, BlockType.Bomb, W, F, N, T, W, N, W);
		int hp = TeamController.GetInstance().Hp;
		BattleRig.DragOut(Brick(9));
		Assert.True(TestEngine.RunUntil(() => !BattleRig.Tower.towerBlocks.Exists(b => b.property.type == BlockType.Bomb), 150));
		// Measured from the hp read before the drag: exactly 2000 less.
		Assert.Equal(hp - 2000, TeamController.GetInstance().Hp);
	}

	// Two heal bricks that touch merge, once they have settled, into one heal brick with their energy; dragged out, it
	// gives the team its recovery back once (the team's 850) at the end of the round.
	[Fact]
	public void TwoTouchingHealBricksMergeIntoOneThatHealsTheTeam()
	{
		BattleRig.ToFirstDrag(2, W, F, BlockType.Heal, T, BlockType.Heal, W, F, N, T, W, F, N, T);
		// Half hp leaves room, so the 850 is not cut off at the maximum.
		TeamController.GetInstance().Hp = TeamController.GetInstance().TeamMaxHp / 2;
		int hp = TeamController.GetInstance().Hp;
		// Taking the thunder at 3 brings the heals at 2 and 4 together; the water from 5 then
		// stands at 3.
		BattleRig.DragOut(Brick(3));
		Assert.True(TestEngine.RunUntil(() => Brick(2).property.type == BlockType.Heal && Brick(3).property.type == W && Brick(2).IsDragable(), 120));
		Assert.Equal(1, Brick(2).healEnergy);
		BattleRig.DragOut(Brick(2));
		Assert.True(TestEngine.RunUntil(() => BattleRig.Battle.state == BattleState.Dragging, 60));
		// The heal lands only when the round ends and the battle waits for the next drag.
		Assert.True(TestEngine.RunUntil(() => BattleRig.Battle.state == BattleState.WaitDrag, 600));
		Assert.Equal(hp + 850, TeamController.GetInstance().Hp);
	}

	// The first diamond merge of a wave starts the fever round; when it is over the drag goes on, the wave has had its fever and
	// the floor's fever skill acts (floor 3's skill 1 boosts the team by half: its hp and its maximum).
	[Fact]
	public void ADiamondMergeStartsTheFeverRound()
	{
		// Diamonds at 1, 3 and 4; dragging the fire at 2 lets the three touch.
		BattleRig.ToFirstDrag(3, W, BlockType.Diamond, F, BlockType.Diamond, BlockType.Diamond, N, T, W, F, N);
		int hp = TeamController.GetInstance().TeamMaxHp;
		BattleRig.DragOut(Brick(2));
		Assert.True(TestEngine.RunUntil(() => BattleRig.Battle.state == BattleState.Fever && BattleRig.Tower.state == TowerState.Fever, 120));
		Assert.True(TestEngine.RunUntil(() => BattleRig.Tower.state == TowerState.Dragging, 900));
		Assert.Equal(BattleState.Dragging, BattleRig.Battle.state);
		Assert.Equal(1, TowerFeverController.waveFeverCount);
		// The floor's skill acts a few frames after the fever ends.
		Assert.True(TestEngine.RunUntil(() => TeamController.GetInstance().TeamMaxHp != hp, 30));
		// Integer maths, so a maximum of 1001 becomes 1501.
		Assert.Equal(hp * 3 / 2, TeamController.GetInstance().TeamMaxHp);
		Assert.Equal(hp * 3 / 2, TeamController.GetInstance().Hp);
	}
}

/*
 * Calls Init on one AddressProtectedManager over and over, collecting the runtime type of the data
 * that GetInstance().GetData() returns, until ten different types have turned up. For each one it
 * writes every counter and timer, plus one drop-rate slot, and reads them back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests in the same xUnit collection never run in parallel with each other.
/// </summary>
[Collection("CheatDetector")]
public class AddressProtectedTests
{
	[Fact]
	public void EveryChosenLayoutKeepsTheBattleCounters()
	{
		AddressProtectedManager manager = new GameObject("AddressProtectedManager").AddComponent<AddressProtectedManager>();
		var layouts = new HashSet<Type>();
		while (layouts.Count < 10)
		{
			manager.Init();
			AddressProtected data = AddressProtectedManager.GetInstance().GetData();
			layouts.Add(data.GetType());

			// Every field gets a different value, so two fields that share storage would make the
			// comparison fail.
			data.CurrentHp = 1200;
			data.ComboCount = 7;
			data.CurrentComboChain = 3;
			data.ComboChainCount = 11;
			data.MaxComboChainCount = 4;
			data.CurrentDragTime = 1.5f;
			data.CurrentMergeTime = 2.5f;
			data.CurrentSkillTime = 3.5f;
			data.CurrentFeverTime = 4.5f;
			data.CurrentSkillDuration = 5.5f;
			data.BasicDragTime = 6.5f;
			data.MaxMergeTime = 7.5f;
			data.MaxSkillTime = 8.5f;
			data.MaxDiamondTime = 9.5f;
			data.DiamondExtendDuration = 10.5f;
			data.CurrentDiamondTime = 11.5f;
			data.blockDropRate[1] = 24f;

			Assert.Equal(new[] { 1200, 7, 3, 11, 4 },
				new[] { data.CurrentHp, data.ComboCount, data.CurrentComboChain, data.ComboChainCount, data.MaxComboChainCount });
			Assert.Equal(new[] { 1.5f, 2.5f, 3.5f, 4.5f, 5.5f, 6.5f, 7.5f, 8.5f, 9.5f, 10.5f, 11.5f, 24f },
				new[] { data.CurrentDragTime, data.CurrentMergeTime, data.CurrentSkillTime, data.CurrentFeverTime, data.CurrentSkillDuration,
					data.BasicDragTime, data.MaxMergeTime, data.MaxSkillTime, data.MaxDiamondTime, data.DiamondExtendDuration, data.CurrentDiamondTime,
					data.blockDropRate[1] });
		}
	}
}

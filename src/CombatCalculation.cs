/*
 * Computes attack, combo, chain and heal multipliers for merged blocks. When
 * GlobalStatus.IS_LIMITED_COMBO_ATTACK_RATIO is true, combo and chain values past 20 grow with a
 * tapering step instead of linearly. The Get*Percentage methods follow the float ratios scaled by
 * 100, for display. Team bonuses come from the TeamController singleton when it exists, and are
 * zero otherwise.
 */
using UnityEngine;
using System.Collections.Generic;

public class CombatCalculation
{
	public static float CalculateAttackRatio(int mergingBlockCount)
	{
		// The slope is 0.25 per block, with a jump at three blocks: 2 blocks give 0.5, 3 give 1.0
		// and 5 give 1.5.
		if(mergingBlockCount < 3)
			return mergingBlockCount * 0.25f;
		else
			return 1 + (mergingBlockCount - 3) * 0.25f;
	}

	public static float CalculateAttackRatioAdjustment(int count)
	{
		if(GlobalStatus.IS_LIMITED_COMBO_ATTACK_RATIO == false)
			return 1;
		
		// Pieces join up at their ends: 6 gives 0.9, 14 gives 0.1, 15 gives 0.09, and 23 onward
		// gives 0.01.
		if(count < 6)
			return 1;
		else if(count < 15)
			return 1 - (count - 5 ) * 0.1f;
		else if(count < 24)
			return 0.1f - (count - 14) * 0.01f;
		else
			return 0.01f;
	}

	public static float CalculateComboRatio(int combo)
	{
		if(combo > 20 && GlobalStatus.IS_LIMITED_COMBO_ATTACK_RATIO == true){
			int count = 21;
			float multiplier = 0.95f;
			float ratio = 1.9f; // 1 + 0.1 * 9
			// Each combo from 21 adds 0.1 times a multiplier that starts at 0.95 and drops 0.05
			// per step. Once count passes 38 the multiplier is held at 0.1, so it never reaches
			// zero. For example, combo 21 gives 1.9 + 0.095 = 1.995.
			while(count <= combo){
				ratio += 0.1f * multiplier;
				count++;
				multiplier -= 0.05f;
				if(count > 38){
					multiplier= 0.1f;
				}
			}
			return ratio;
		} else {
			// Linear branch: combo 5 gives 0.4. Max keeps combo 0 at 0 instead of -0.1.
			return Mathf.Max (0, 0.1f * (combo - 1));	
		}
	}
	
	public static float CalculateComboChainRatio(int comboChain)
	{
		float bonusChain = 0;
		if(BaseSingleton<TeamController>.GetInstance() != null)
		{
			bonusChain = BaseSingleton<TeamController>.GetInstance().ChainBonus;
		}
		
		if(comboChain > 20 && GlobalStatus.IS_LIMITED_COMBO_ATTACK_RATIO == true){
			int count = 21;
			float multiplier = 0.95f;
			// Starts from the linear value at chain 20, so the tapered steps continue from where
			// the linear formula stops.
			float ratio = 20 * (0.2f + bonusChain);
			while(count <= comboChain){
				ratio += (0.2f + bonusChain) * multiplier;
				count++;
				multiplier -= 0.05f;
				if(count > 38){
					multiplier= 0.1f;
				}
			}
			return ratio;
		} else {
            return (0.2f + bonusChain) * comboChain;
		}
	}

	public static float CalculateComboAndChainRatio(int combo, int comboChain)
	{
		return CalculateComboRatio(combo) + CalculateComboChainRatio(comboChain);
	}
	
	public static int GetComboPercentage(int count)
	{
		if(count > 20 && GlobalStatus.IS_LIMITED_COMBO_ATTACK_RATIO == true){
			int iterCount = 21;
			float multiplier = 0.95f;
			// 190 is the linear percentage at count 20, matching the 1.9 in CalculateComboRatio.
			float ratio = 190;
			while(iterCount <= count){
				ratio += 10 * multiplier;
				iterCount++;
				multiplier -= 0.05f;
				if(iterCount > 38){
					multiplier= 0.1f;
				}
			}
			return GameMaths.RoundUp(ratio);
		} else {
			return Mathf.Max(count - 1, 0)*10;
		}
	}
	
	public static int GetComboChainPercentage(int count)
	{
		int bonusChain = 0;
		if(BaseSingleton<TeamController>.GetInstance() != null)
		{
			// The fractional ChainBonus is turned into a whole percent here, so 0.05 becomes 5.
			bonusChain = GameMaths.RoundUp(BaseSingleton<TeamController>.GetInstance().ChainBonus * 100);
		}
		
		if(count > 20 && GlobalStatus.IS_LIMITED_COMBO_ATTACK_RATIO == true){
			int iterCount = 21;
			float multiplier = 0.95f;
			float ratio = 20 * (20 + bonusChain);
			while(iterCount <= count){
				ratio += (20 + bonusChain) * multiplier;
				iterCount++;
				multiplier -= 0.05f;
				if(iterCount > 38){
					multiplier= 0.1f;
				}
			}
			return GameMaths.RoundUp(ratio);
		} else {
            return Mathf.Max(count, 0) * (20 + bonusChain);
        }
	}
	
	public static float GetLeaderSkillComboBonus()
	{
		if(BaseSingleton<TeamController>.GetInstance() != null)
			return (float)BaseSingleton<TeamController>.GetInstance().ComboBonus / 100;
		
		return 0;
	}
	
	public static int GetLeaderSkillComboPercentage()
	{
		if(BaseSingleton<TeamController>.GetInstance() != null)
			return BaseSingleton<TeamController>.GetInstance().ComboBonus;
		
		return 0;
	}

	public static float GetTotalHealLevel(List<TowerBlockProperty> mergingblocks)
	{
		float healLevelResult = 0;
		float healLevel = 0;
		if(mergingblocks != null)
		{
			// Merges of fewer than three blocks contribute no healing at all.
			if(mergingblocks.Count >= 3)
			{
				for(int i = 0; i < mergingblocks.Count; i++)
				{
					List<AttributeRatio> attributeTypeFound = GameUtils.BlockTypeToAttributeType(mergingblocks[i].type, true);
					for(int j = 0; j < attributeTypeFound.Count; j++)
					{
						if(attributeTypeFound[j].attributeType == AttributeType.Heal)
						{
							// There is no default case, so a healLevel outside 1–3 reuses the
							// previous block's value, which is 0 before any match.
							switch(mergingblocks[i].healLevel)
							{
								case 1:
								healLevel = 1;
									break;
								case 2:
								healLevel = 2;
									break;
								case 3:
								healLevel = 3;
									break;
							}
							healLevelResult += healLevel * attributeTypeFound[j].ratio;
						}
					}
				}
			}
		}
		return healLevelResult;
	}


	/// <summary>
	/// Same weighted heal sum as GetTotalHealLevel, but without the three-block minimum. A null
	/// list gives 0.
	/// </summary>
	public static float CalculateRecoverRatio(List<TowerBlockProperty> mergingblocks)
	{
		float healLevel = 0;
		float healLevelResult = 0;
		if(mergingblocks != null)
		{
			for(int i = 0; i < mergingblocks.Count; i++)
			{
				List<AttributeRatio> attributeTypeFound = GameUtils.BlockTypeToAttributeType(mergingblocks[i].type, true);
				for(int j = 0; j < attributeTypeFound.Count; j++)
				{
					if(attributeTypeFound[j].attributeType == AttributeType.Heal)
					{
						switch(mergingblocks[i].healLevel)
						{
							case 1:
								healLevel = 1;
								break;
							case 2:
								healLevel = 2;
								break;
							case 3:
								healLevel = 3;
							break;
						}

						healLevelResult += healLevel * attributeTypeFound[j].ratio;
					}
				}
			}
			return healLevelResult;
		}
		else
		{
			return 0;
		}
	}
}

/*
 * Self-boost skill that turns a random number of tower blocks into _toType. Candidates are basic
 * or bad blocks not already of _toType, and _GetHealAmount caps the rolled amount at their count.
 * OnSuccess splits the candidates into blocks whose PowerFactor with _toType is below 1 and the
 * rest. It picks from the first group before the second, then sends the picks to ChangeBlock with
 * matching type and heal-level arrays.
 */
using System.Collections.Generic;
using AntiCheatTools;
using ProtectedTypes = AntiCheatTools.ProtectedTypes;
using FSTower;
using UnityEngine;

public class AS_BrickChangeByAmount : AS_SelfBoost
{
	private BlockType _toType;
	private ProtectedTypes.intProtected _amount;
	private ProtectedTypes.intProtected _healLevel;

	public AS_BrickChangeByAmount(BlockType toType, int randomLowerLimit, int randomUpperLimit, int healLevel = 0, int duration = 0, int boostType = 0, float boostRatio = 0, int skillMagnitudeType = -1) : base(duration, boostType, boostRatio, skillMagnitudeType)
	{
		this._toType = toType;
		// The amount is rolled once, in the constructor, on the SKILL stream, so every cast of
		// this instance uses the same count.
		this._amount = (ProtectedTypes.intProtected)Rand.Range(randomLowerLimit, randomUpperLimit, Rand.SKILL);
		this._healLevel = (ProtectedTypes.intProtected)healLevel;
	}

	private int _GetHealAmount()
	{
		int num = 0;
		int num2 = 0;
		for (int i = 0; i < BaseSingleton<FSTowerController>.GetInstance().towerBlocks.Count; i++)
		{
			if (FSTowerSettings.IsBasicBlock(BaseSingleton<FSTowerController>.GetInstance().towerBlocks[i]) || FSTowerSettings.IsBadBlock(BaseSingleton<FSTowerController>.GetInstance().towerBlocks[i]))
			{
				if (!FSTowerSettings.IsBlockType(BaseSingleton<FSTowerController>.GetInstance().towerBlocks[i], this._toType))
				{
					num2++;
				}
			}
		}
		// A roll of 5 with 3 candidates gives 3; with no candidates the result is 0.
		num = Mathf.Min((int)this._amount, num2);
		return num;
	}

	protected override void OnSuccess()
	{
		List<FSTowerBlock> list = new List<FSTowerBlock>();
		for (int i = 0; i < BaseSingleton<FSTowerController>.GetInstance().towerBlocks.Count; i++)
		{
			if (FSTowerSettings.IsBasicBlock(BaseSingleton<FSTowerController>.GetInstance().towerBlocks[i]) || FSTowerSettings.IsBadBlock(BaseSingleton<FSTowerController>.GetInstance().towerBlocks[i]))
			{
				if (!FSTowerSettings.IsBlockType(BaseSingleton<FSTowerController>.GetInstance().towerBlocks[i], this._toType))
				{
					list.Add(BaseSingleton<FSTowerController>.GetInstance().towerBlocks[i]);
				}
			}
		}
		int num = this._GetHealAmount();
		List<FSTowerBlock> list2 = new List<FSTowerBlock>();
		List<FSTowerBlock> list3 = new List<FSTowerBlock>();
		int num2 = list.Count;
		// Walks backwards so RemoveAt does not shift entries still to be checked.
		for (int i = num2 - 1; i >= 0; i--)
		{
			if (GameUtils.PowerFactor((int)this._toType, (int)list[i].property.type) < 1f)
			{
				list3.Add(list[i]);
				list.RemoveAt(i);
			}
		}
		// list4 mirrors list3 and then list. Index k below list3.Count is list3[k]; index k at or
		// above it is list[k - list3.Count]. Picked entries are overwritten with _toType to mark
		// them.
		List<BlockType> list4 = new List<BlockType>();
		for (int j = 0; j < list3.Count; j++)
		{
			list4.Add(list3[j].property.type);
		}
		for (int j = 0; j < list.Count; j++)
		{
			list4.Add(list[j].property.type);
		}
		int num3 = Mathf.Min(list3.Count, num);
		int num4;
		// Random picks retry until they land on an unpicked index. With num 4 and 2 low-factor
		// blocks, both are taken here and 2 more come from the rest below.
		for (int j = 0; j < num3; j++)
		{
			do
			{
				num4 = Rand.Range(0, list3.Count, Rand.SKILL);
			}
			while (list4[num4] == this._toType);
			list4[num4] = this._toType;
			list2.Add(list3[num4]);
		}
		// Runs num - list3.Count times, so it does nothing when the first group already covered
		// num.
		for (int j = 0; j < num - list3.Count; j++)
		{
			do
			{
				num4 = Rand.Range(0, list.Count, Rand.SKILL);
			}
			while (list3.Count + num4 < list4.Count && list4[list3.Count + num4] == this._toType);
			list4[list3.Count + num4] = this._toType;
			list2.Add(list[num4]);
		}
		// list2 always ends with exactly num blocks, so both arrays line up with it entry for
		// entry.
		BlockType[] array = new BlockType[num];
		for (int j = 0; j < array.Length; j++)
		{
			array[j] = this._toType;
		}
		int[] array2 = new int[num];
		for (int j = 0; j < array2.Length; j++)
		{
			array2[j] = (int)this._healLevel;
		}
		// The third argument is null and the final flag false, passed as-is.
		BaseSingleton<FSTowerController>.GetInstance().blockOpHelper.ChangeBlock(list2.ToArray(), array, null, array2, false);
		base.OnSuccess();
	}
}

/*
 * Self-boost skill that turns tower blocks into _toType in runs of consecutive candidate entries.
 * Candidates are basic or bad blocks not already of _toType. The target count is groups times
 * group size, capped at the candidate count. Each group starts at a random candidate and removes
 * entries in list order, stepping back from the end when needed, until the group is full or the
 * target is reached. The picks go to ChangeBlock with matching type and heal-level arrays.
 */
using System.Collections.Generic;
using AntiCheatTools;
using ProtectedTypes = AntiCheatTools.ProtectedTypes;
using FSTower;
using UnityEngine;

public class AS_BrickChangeByGroup : AS_SelfBoost
{
	private BlockType _toType;
	private ProtectedTypes.intProtected _numOfGroup;
	private ProtectedTypes.intProtected _amountPerGroup;
	private ProtectedTypes.intProtected _healLevel;

	public AS_BrickChangeByGroup(BlockType toType, int numOfGroup, int amountPerGroup, int healLevel = 0, int duration = 0, int boostType = 0, float boostRatio = 0, int skillMagnitudeType = -1) : base(duration, boostType, boostRatio, skillMagnitudeType)
	{
		this._toType = toType;
		this._numOfGroup = (ProtectedTypes.intProtected)numOfGroup;
		this._amountPerGroup = (ProtectedTypes.intProtected)amountPerGroup;
		this._healLevel = (ProtectedTypes.intProtected)healLevel;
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
		List<BlockType> list2 = new List<BlockType>();
		for (int i = 0; i < list.Count; i++)
		{
			list2.Add(list[i].property.type);
		}
		List<FSTowerBlock> list3 = new List<FSTowerBlock>();
		// 3 groups of 4 with 10 candidates gives 10; with 20 candidates it gives 12.
		int num = Mathf.Min((int)this._numOfGroup * (int)this._amountPerGroup, list.Count);
		int num2 = 0;
		for (int i = 0; i < num; i++)
		{
			int num3 = Rand.Range(0, list.Count, Rand.SKILL);
			for (int j = 0; j < (int)this._amountPerGroup; j++)
			{
				list2[num3] = this._toType;
				list3.Add(list[num3]);
				// After RemoveAt, the same index names the next candidate, so the group continues
				// in list order.
				list.RemoveAt(num3);
				num2++;
				if (num2 >= num)
				{
					break;
				}
				// If the removal left num3 past the end, the group continues from the new last
				// entry. An emptied list ends the group.
				if (num3 > list.Count - 1)
				{
					num3--;
					if (num3 < 0)
					{
						break;
					}
				}
			}
			if (num2 >= num)
			{
				break;
			}
		}
		// Picking stops exactly at num, so list3 holds num blocks and matches both arrays.
		BlockType[] array = new BlockType[num];
		for (int i = 0; i < array.Length; i++)
		{
			array[i] = this._toType;
		}
		int[] array2 = new int[num];
		for (int i = 0; i < array2.Length; i++)
		{
			array2[i] = (int)this._healLevel;
		}
		BaseSingleton<FSTowerController>.GetInstance().blockOpHelper.ChangeBlock(list3.ToArray(), array, null, array2, false);
		base.OnSuccess();
	}
}

/*
 * Self-boost skill that passes its target block list to _ConvertBlocks to change the tower's
 * blocks, then runs the AS_SelfBoost success logic with the boost settings given to its
 * constructor.
 */
using System.Collections.Generic;

/// <summary>
/// 몬스터의 타입을 제외한 모든 몬스터를 X로 치환
/// </summary>
public class AS_BrickChangeAll : AS_SelfBoost
{
	private List<BlockType> _toBlock;

	public AS_BrickChangeAll(List<BlockType> toBlock, int duration = 0, int boostType = 0, float boostRatio = 0, int skillMagnitudeType = -1) : base(duration, boostType, boostRatio, skillMagnitudeType)
	{
		this._toBlock = toBlock;
	}

	protected override void OnSuccess()
	{
		this._ConvertBlocks(this._toBlock);
		base.OnSuccess();
	}
}

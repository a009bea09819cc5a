/*
 * Self-boost skill that can spend blocks from a list of types and then calls _ConvertBlocks to
 * turn the source types into _toBlock. A null cost list makes it free, and -1 consumes every block
 * of the listed types. A fixed cost converts only if _ContainsBlocks still reports enough at
 * success time. When the cost is short, nothing is converted, though base.OnSuccess still runs.
 */
using System.Collections.Generic;
using AntiCheatTools;
using ProtectedTypes = AntiCheatTools.ProtectedTypes;

/// <summary>
/// 몬스터 X, Y를 몬스터 Z로 치환
/// </summary>
public class AS_BrickChangeByType : AS_SelfBoost
{
	private List<BlockType> _fromBlock;
	private BlockType _toBlock;
	private List<BlockType> _consumeBrickType;
	private ProtectedTypes.intProtected _consumeAmount;

	public AS_BrickChangeByType(List<BlockType> fromBlock, BlockType toBlock, int duration = 0, int boostType = 0, float boostRatio = 0, int skillMagnitudeType = -1, List<BlockType> consumeBrickType = null, int consumeAmount = 0) : base(duration, boostType, boostRatio, skillMagnitudeType)
	{
		this._fromBlock = fromBlock;
		this._toBlock = toBlock;
		this._consumeBrickType = consumeBrickType;
		this._consumeAmount = (ProtectedTypes.intProtected)consumeAmount;
	}

	protected override void OnSuccess()
	{
		if (this._consumeBrickType != null)
		{
			if ((int)this._consumeAmount == -1)
			{
				this._ConsumeAllBlocks(this._consumeBrickType, false);
				this._Convert();
			}
			else if (this._ContainsBlocks(this._consumeBrickType, (int)this._consumeAmount))
			{
				this._ConsumeBlocks(this._consumeBrickType, (int)this._consumeAmount, false);
				this._Convert();
			}
		}
		else
		{
			this._Convert();
		}
		base.OnSuccess();
	}

	/// <summary>
	/// Shared by all three paths, so the conversion arguments live in one place.
	/// </summary>
	private void _Convert()
	{
		this._ConvertBlocks(this._fromBlock, this._toBlock);
	}
}

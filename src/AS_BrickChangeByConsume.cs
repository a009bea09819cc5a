/// <summary>
/// Self-boost skill that counts the blocks of the consume type, removes all of them, and inserts
/// that many blocks of the target type, capped at _maxAmount (99 by default). For example, 120
/// consumed blocks yield 99 new ones, and 0 yields none. The count is read before the consume call,
/// and base.OnSuccess runs after the inserts.
/// </summary>
public class AS_BrickChangeByConsume : AS_SelfBoost
{
	private BlockType _toBlock;
	private BlockType _consumeBrickType;
	private int _maxAmount;

	public AS_BrickChangeByConsume(BlockType toBrick, BlockType consumeBrickType, int duration = 0, int boostType = 0, float boostRatio = 0, int skillMagnitudeType = -1, int maxAmount = 99) : base(duration, boostType, boostRatio, skillMagnitudeType)
	{
		this._toBlock = toBrick;
		this._consumeBrickType = consumeBrickType;
		this._maxAmount = maxAmount;
	}

	protected override void OnSuccess()
	{
		int num = this._GetNumberOfBlockType(this._consumeBrickType);
		if (num > this._maxAmount)
		{
			num = this._maxAmount;
		}
		this._ConsumeAllBlocks(this._consumeBrickType, false);
		for (int i = 0; i < num; i++)
		{
			this._InsertBrick(this._toBlock, true);
		}
		base.OnSuccess();
	}
}

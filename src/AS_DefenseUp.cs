/*
 * Active skill that can spend blocks of one type and then registers a DefenseUp buff with the
 * factor, duration and time unit. It uses the cost rule of the other single-type block-cost
 * skills. BlockType.None is free, and -1 spends every block of the type, needing one to cast. A
 * fixed cost still unmet in OnSuccess adds no buff.
 */
using AntiCheatTools;
using ProtectedTypes = AntiCheatTools.ProtectedTypes;

/// <summary>
/// 일정 팀 공격에 대한 고정 수치
/// </summary>
public class AS_DefenseUp : BaseActiveSkill
{
	private ProtectedTypes.floatProtected _factor;
	private BuffTime _type;
	private ProtectedTypes.intProtected _duration;
	private BlockType _consumeBrickType;
	private ProtectedTypes.intProtected _consumeAmount;

	public AS_DefenseUp(float factor, int duration, BuffTime type, BlockType consumeBrickType = BlockType.None, int consumeAmount = 0)
	{
		this._factor = (ProtectedTypes.floatProtected)factor;
		this._type = type;
		this._duration = (ProtectedTypes.intProtected)duration;
		this._consumeBrickType = consumeBrickType;
		this._consumeAmount = (ProtectedTypes.intProtected)consumeAmount;
	}

	public override bool CanCast()
	{
		if (this._consumeBrickType != BlockType.None)
		{
			if ((int)this._consumeAmount == -1)
			{
				// Under consume-all, one block of the type is enough to cast.
				return this._ContainsBlocks(this._consumeBrickType, 1);
			}
			return this._ContainsBlocks(this._consumeBrickType, (int)this._consumeAmount);
		}
		return true;
	}

	protected override void OnSuccess()
	{
		if (this._consumeBrickType != BlockType.None)
		{
			if ((int)this._consumeAmount == -1)
			{
				this._ConsumeAllBlocks(this._consumeBrickType, false);
				this._AddBuff();
			}
			else if (this._ContainsBlocks(this._consumeBrickType, (int)this._consumeAmount))
			{
				this._ConsumeBlocks(this._consumeBrickType, (int)this._consumeAmount, false);
				this._AddBuff();
			}
		}
		else
		{
			this._AddBuff();
		}
		// Runs whether or not the buff was added.
		base.OnSuccess();
	}

	private void _AddBuff()
	{
		// No extra list is passed; the buff gets only the factor, duration and time unit.
		BaseSingleton<PlayerBuffManager>.GetInstance().AddActiveSkillBuff(-1, this.iconId, BuffState.DefenseUp, BuffType.DefenseUp, (float)this._factor, (int)this._duration, this._type, this.description, null, false);
	}
}

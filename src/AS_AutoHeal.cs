/*
 * Active skill that can spend blocks and then registers an AutoHeal buff whose amount is a
 * fraction of the team's maximum HP, fixed at cast time. It uses the same cost rule as the other
 * single-type block-cost skills. BlockType.None means free, and -1 means all blocks of the type,
 * with one needed to cast. A fixed cost no longer met in OnSuccess skips the buff, while
 * base.OnSuccess still runs.
 */
using AntiCheatTools;
using ProtectedTypes = AntiCheatTools.ProtectedTypes;

/// <summary>
/// 일정 팀 HP에 대한 수치 값, 자동 회복(HP)
/// </summary>
public class AS_AutoHeal : BaseActiveSkill
{
	/// <summary>
	/// Fraction of TeamMaxHp used to compute the buff amount.
	/// </summary>
	private ProtectedTypes.floatProtected _factor;
	private ProtectedTypes.intProtected _duration;
	private BuffTime _type;
	private BlockType _consumeBrickType;
	private ProtectedTypes.intProtected _consumeAmount;

	public AS_AutoHeal(float factor, int duration, BuffTime type, BlockType consumeBrickType = BlockType.None, int consumeAmount = 0)
	{
		this._factor = (ProtectedTypes.floatProtected)factor;
		this._duration = (ProtectedTypes.intProtected)duration;
		this._type = type;
		this._consumeBrickType = consumeBrickType;
		this._consumeAmount = (ProtectedTypes.intProtected)consumeAmount;
	}

	public override bool CanCast()
	{
		if (this._consumeBrickType != BlockType.None)
		{
			if ((int)this._consumeAmount == -1)
			{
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
				// Consume-all removes whatever count is present before the buff is added.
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
		base.OnSuccess();
	}

	private void _AddBuff()
	{
		// Computed once at cast time: TeamMaxHp 1200 at factor 0.05 rounds up to 60. Later changes
		// to max HP do not change the value passed.
		int maxHp = GameMaths.RoundUp(BaseSingleton<TeamController>.GetInstance().TeamMaxHp * (float)this._factor);
		// The rounded int is the buff value; no extra parameter list is passed.
		BaseSingleton<PlayerBuffManager>.GetInstance().AddActiveSkillBuff(-1, this.iconId, BuffState.AutoHeal, BuffType.AutoHeal, maxHp, (int)this._duration, this._type, this.description, null, false);
	}
}

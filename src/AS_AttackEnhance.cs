/*
 * Active skill that can spend blocks of one type and then registers an AttackEnhance buff with the
 * player buff manager. The buff gets the factor, duration, time unit and the attribute and race
 * filters. CanCast and OnSuccess use the same cost rule. A consume type of BlockType.None means
 * the skill is free, and a consume amount of -1 means every block of that type, with one block
 * enough to cast. If a fixed cost is not met when OnSuccess runs, no buff is added, but
 * base.OnSuccess still runs.
 */
using System.Collections.Generic;
using AntiCheatTools;
using ProtectedTypes = AntiCheatTools.ProtectedTypes;

/// <summary>
/// 일정 턴 간, 일정 속성/종족 몬스터에 대한 공격력 N배 증폭
/// </summary>
public class AS_AttackEnhance : BaseActiveSkill
{
	private List<AttributeType> _attribute;
	private List<RacialType> _race;
	private ProtectedTypes.floatProtected _factor;
	private ProtectedTypes.intProtected _duration;
	private BuffTime _timeType;
	private BlockType _consumeBrickType;
	/// <summary>
	/// Block cost. -1 stands for all blocks of _consumeBrickType; any other value is an exact count
	/// checked with _ContainsBlocks.
	/// </summary>
	private ProtectedTypes.intProtected _consumeAmount;

	public AS_AttackEnhance(List<AttributeType> attribute, List<RacialType> race, float factor, int duration, BuffTime timeType, BlockType consumeBrickType = BlockType.None, int consumeAmount = 0)
	{
		this._attribute = attribute;
		this._race = race;
		this._factor = (ProtectedTypes.floatProtected)factor;
		this._duration = (ProtectedTypes.intProtected)duration;
		this._timeType = timeType;
		this._consumeBrickType = consumeBrickType;
		this._consumeAmount = (ProtectedTypes.intProtected)consumeAmount;
	}

	public override bool CanCast()
	{
		if (this._consumeBrickType != BlockType.None)
		{
			// Under the consume-all rule, a single block of the type is enough to cast.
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
				this._ConsumeAllBlocks(this._consumeBrickType, false);
				this._AddBuff();
			}
			else if (this._ContainsBlocks(this._consumeBrickType, (int)this._consumeAmount))
			{
				// The count is checked again at success time. When it is short, both the consume
				// and the buff are skipped.
				this._ConsumeBlocks(this._consumeBrickType, (int)this._consumeAmount, false);
				this._AddBuff();
			}
		}
		else
		{
			this._AddBuff();
		}
		// Runs on every path, including the one where the buff was skipped.
		base.OnSuccess();
	}

	private void _AddBuff()
	{
		// Attributes go into one untyped list first, then races. A null list adds nothing, so
		// either filter can be left out.
		List<object> list = new List<object>();
		if (this._attribute != null)
		{
			for (int i = 0; i < this._attribute.Count; i++)
			{
				list.Add(this._attribute[i]);
			}
		}
		if (this._race != null)
		{
			for (int j = 0; j < this._race.Count; j++)
			{
				list.Add(this._race[j]);
			}
		}
		// The factor is unwrapped from its protected float. The source id -1 and the final false
		// are passed as-is.
		BaseSingleton<PlayerBuffManager>.GetInstance().AddActiveSkillBuff(-1, this.iconId, BuffState.AttackEnhance, BuffType.AttackEnhance, (float)this._factor, (int)this._duration, this._timeType, this.description, list, false);
	}
}

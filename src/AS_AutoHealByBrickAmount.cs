/*
 * Active skill that can spend blocks from a list of types and then registers an AutoHeal buff in
 * the AutoHealByBrickAmount state, leaving the heal amount to the buff. Its three factors and the
 * tracked block types are packed into one list in a fixed order. Unlike the single-type skills,
 * the cost here is a list of block types, and a null list makes the skill free. The -1 consume-all
 * rule and the recheck in OnSuccess work as in the other block-cost skills.
 */
using System.Collections.Generic;
using AntiCheatTools;
using ProtectedTypes = AntiCheatTools.ProtectedTypes;

public class AS_AutoHealByBrickAmount : BaseActiveSkill
{
	/// <summary>
	/// Must not be null: _AddBuff walks it without a check.
	/// </summary>
	private List<BlockType> _brickType;
	/// <summary>
	/// The three factors reach the buff by position: remove, then merge, then max.
	/// </summary>
	private ProtectedTypes.floatProtected _removeFactor;
	private ProtectedTypes.floatProtected _mergeFactor;
	private ProtectedTypes.floatProtected _maxFactor;
	private ProtectedTypes.intProtected _duration;
	private BuffTime _type;
	private List<BlockType> _consumeBrickType;
	private ProtectedTypes.intProtected _consumeAmount;

	public AS_AutoHealByBrickAmount(List<BlockType> brick, float removeFactor, float mergeFactor, float maxFactor, int duration, BuffTime type, List<BlockType> consumeBrickType = null, int consumeAmount = 0)
	{
		this._brickType = brick;
		this._removeFactor = (ProtectedTypes.floatProtected)removeFactor;
		this._mergeFactor = (ProtectedTypes.floatProtected)mergeFactor;
		this._maxFactor = (ProtectedTypes.floatProtected)maxFactor;
		this._duration = (ProtectedTypes.intProtected)duration;
		this._type = type;
		this._consumeBrickType = consumeBrickType;
		this._consumeAmount = (ProtectedTypes.intProtected)consumeAmount;
	}

	public override bool CanCast()
	{
		if (this._consumeBrickType != null)
		{
			if ((int)this._consumeAmount == -1)
			{
				// With -1, _ContainsBlocks is asked for a single block of the listed types.
				return this._ContainsBlocks(this._consumeBrickType, 1);
			}
			return this._ContainsBlocks(this._consumeBrickType, (int)this._consumeAmount);
		}
		return true;
	}

	protected override void OnSuccess()
	{
		if (this._consumeBrickType != null)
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
		base.OnSuccess();
	}

	private void _AddBuff()
	{
		// Layout read by position: indices 0 to 2 are the factors as plain floats, then one entry
		// per block type in _brickType order.
		List<object> list = new List<object>();
		list.Add((float)this._removeFactor);
		list.Add((float)this._mergeFactor);
		list.Add((float)this._maxFactor);
		for (int i = 0; i < this._brickType.Count; i++)
		{
			list.Add(this._brickType[i]);
		}
		// The buff value is 0 because the amount comes from the packed factors. BuffType is plain
		// AutoHeal, while the state selects the brick-amount form.
		BaseSingleton<PlayerBuffManager>.GetInstance().AddActiveSkillBuff(-1, this.iconId, BuffState.AutoHealByBrickAmount, BuffType.AutoHeal, 0f, (int)this._duration, this._type, this.description, list, false);
	}
}

/*
 * Self-boost skill that registers a ComboChainInsert buff carrying the chain count, time, time
 * unit and block type. It then sets the drop cap on the returned buff object and runs the
 * AS_SelfBoost success logic.
 */
using System.Collections.Generic;
using AntiCheatTools;
using ProtectedTypes = AntiCheatTools.ProtectedTypes;

public class AS_ComboChainInsert : AS_SelfBoost
{
	private BlockType _blockType;
	private ProtectedTypes.intProtected _chain;
	private ProtectedTypes.floatProtected _time;
	private BuffTime _timeType;
	private int _maxDropAmount;

	public AS_ComboChainInsert(BlockType blockType, int chain, float time, BuffTime timeType, int duration = 0, int boostType = 0, float boostRatio = 0, int skillMagnitudeType = -1, int maxDropAmount = 99) : base(duration, boostType, boostRatio, skillMagnitudeType)
	{
		this._blockType = blockType;
		this._chain = (ProtectedTypes.intProtected)chain;
		this._time = (ProtectedTypes.floatProtected)time;
		this._timeType = timeType;
		this._maxDropAmount = maxDropAmount;
	}

	protected override void OnSuccess()
	{
		// The result is cast to Buff_ComboChainInsert. A returned object of any other type makes
		// this cast throw.
		Buff_ComboChainInsert buff_ComboChainInsert = (Buff_ComboChainInsert)BaseSingleton<PlayerBuffManager>.GetInstance().AddActiveSkillBuff(-1, this.iconId, BuffState.ComboChainInsert, BuffType.ComboChainInsert, (int)this._chain, (float)this._time, this._timeType, this.description, new List<object>
		{
			this._blockType
		}, false);
		// The cap is set after creation because it is not an AddActiveSkillBuff parameter; it
		// defaults to 99.
		buff_ComboChainInsert.maxDropAmount = this._maxDropAmount;
		base.OnSuccess();
	}
}

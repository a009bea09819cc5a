/*
 * Self-boost skill that registers a ComboInsert buff with the combo count as its value, an integer
 * time and the block type as the single extra entry. It then runs the AS_SelfBoost success logic.
 */
using System.Collections.Generic;
using AntiCheatTools;
using ProtectedTypes = AntiCheatTools.ProtectedTypes;

public class AS_ComboInsert : AS_SelfBoost
{
	private BlockType _block;
	private ProtectedTypes.intProtected _combo;
	/// <summary>
	/// Passed in the duration slot of AddActiveSkillBuff; its unit comes from _timeType.
	/// </summary>
	private ProtectedTypes.intProtected _time;
	private BuffTime _timeType;

	public AS_ComboInsert(BlockType block, int combo, int time, BuffTime timeType, int duration = 0, int boostType = 0, float boostRatio = 0, int skillMagnitudeType = -1) : base(duration, boostType, boostRatio, skillMagnitudeType)
	{
		this._block = block;
		this._combo = (ProtectedTypes.intProtected)combo;
		this._time = (ProtectedTypes.intProtected)time;
		this._timeType = timeType;
	}

	protected override void OnSuccess()
	{
		BaseSingleton<PlayerBuffManager>.GetInstance().AddActiveSkillBuff(-1, this.iconId, BuffState.ComboInsert, BuffType.ComboInsert, (int)this._combo, (int)this._time, this._timeType, this.description, new List<object>
		{
			this._block
		}, false);
		base.OnSuccess();
	}
}
